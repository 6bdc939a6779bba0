/*
 * Adds a resize layer over an image node: eight 6-pixel strips around its border pick a resize
 * cursor on hover, and a left-button drag resizes both this layer and its parent node. The resize
 * keeps the height-to-width ratio measured at mouse-down. MouseDown records the screen cursor, the
 * parent's location and size, and that ratio. Each MouseMove while the button is pressed turns the
 * cursor offset into a new size through controlSizeMove and has the parent page redraw its
 * connection image. MouseUp has the page refresh its positions, layout and connection paths, then
 * saves the image control's size to the node model.
 */
using PririRo.Inner;
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace PririRo.View
{
    class ImageNodeBackLevel : MMBaseNodeBackLevel
    {
        /// <summary>
        /// The hit strips, clockwise from the top-left: 0 top-left, 1 top, 2 top-right, 3 right, 4
        /// bottom-right, 5 bottom, 6 bottom-left, 7 left. They are rebuilt on every size change.
        /// </summary>
        private Rectangle[] _bounds;
        /// <summary>
        /// The last strip the cursor was over while no button was pressed. It keeps its value when
        /// the cursor leaves every strip, so a drag started in the interior resizes from the strip
        /// touched last.
        /// </summary>
        private MousePosOnCtrl _mouseShapeType;

        private bool _mouseDown;                            //判断鼠标是否被按下
        private Point _nodeOrgPos;                          //结点原始位置信息
        /// <summary>
        /// This and _currMousePos are screen coordinates from Cursor.Position, so the offset stays
        /// right while the parent moves under the mouse during a drag.
        /// </summary>
        private Point _mouseDownPos;                        //按下的初始位置
        private Point _currMousePos;                        //当前鼠标的位置
        private Size _nodeOrgSize;                          //结点原始状态大小

        /// <summary>
        /// Height divided by width of this layer at mouse-down. For example, 200 by 100 gives 0.5.
        /// </summary>
        private double _xyRatio;                            //上下图片比 默认是1:1

        /// <summary>
        /// Lower clamps, in pixels, for the dragged dimension in controlSizeMove.
        /// </summary>
        private static int MinWidth = 60;
        private static int MinHeight = 60;

        internal ImageNodeBackLevel()
        {
            MouseHoverBorderWidth = 2;
            MouseHoverBorderRadius = 0;
            TopCtrlBorderWidth = 1;
            TopCtrlBorderRadius = 0;
            _bounds = new Rectangle[8];
            MouseMove += ImageNodeBackLevel_MouseMove;
            MouseDown += ImageNodeBackLevel_MouseDown;
            MouseUp += ImageNodeBackLevel_MouseUp;
            setBounds();
        }

        private void ImageNodeBackLevel_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                setCursorShape();
                _mouseDownPos = Cursor.Position;
                _mouseDown = true;
                _nodeOrgPos = Parent.Location;
                _nodeOrgSize = Parent.Size;
                // The cast to double avoids integer division; otherwise 100 / 200 would give 0
                // instead of 0.5.
                _xyRatio = (double)Height / Width;
            }
        }

        private void ImageNodeBackLevel_MouseMove(object sender, MouseEventArgs e)
        {
            //如果鼠标没有被按下
            if (!_mouseDown)
            {
                // Hover tracking runs only while no button is pressed, so the drag direction stays
                // fixed even if the cursor crosses into another strip.
                setCursorShapeType(e.Location);
                setCursorShape();
            }
            //如果鼠标被按下
            if (_mouseDown)
            {
                _currMousePos = Cursor.Position;
                ShowMouseClickBorder(false);
                controlSizeMove();
                // Assumes the parent is an MMImageNode; the cast result is used without a check.
                MMImageNode imgNode = Parent as MMImageNode;
                imgNode.ParentPage.SetDrawConnectPathImage();
            }
        }

        private void ImageNodeBackLevel_MouseUp(object sender, MouseEventArgs e)
        {
            // This runs on any button release, so the page refresh and the database save happen
            // even when no drag took place.
            _mouseDown = false;
            MMImageNode imgNode = Parent as MMImageNode;
            imgNode.ParentPage.ReflushPageCtrlOrgInfo();
            imgNode.ParentPage.ReflushLayout();
            imgNode.ParentPage.DrawConnectPaths();
            imgNode.ParentPage.ClearDrawConnectPathImage();
            // The saved size is that of ImageCtrl, not of this layer.
            imgNode.NodeModel.imageSize = imgNode.ImageCtrl.Size;
            imgNode.NodeModel.SaveToDataBase();
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            // Both border paths and the hit strips follow the new size; this also fires during a
            // drag, because controlSizeMove sets Width and Height.
            NormalBorderPath = GetBorderPath();
            MouseHoverBorderPath = GetFocuBorderPath();
            setBounds();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            try
            {
                base.OnPaint(e);
                e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
                // The click border takes precedence over the hover border. Both use the same pen
                // settings and path, and both need a non-null MouseHoverBorderPath.
                if (IsMouseClick && MouseHoverBorderPath != null)
                {
                    Pen pen = new Pen(MouseHoverBorderColor, MouseHoverBorderWidth);
                    pen.LineJoin = LineJoin.Round;
                    pen.StartCap = LineCap.Round;
                    e.Graphics.DrawPath(pen, MouseHoverBorderPath);
                    pen.Dispose();
                }
                else if (IsMouseHover && MouseHoverBorderPath != null)
                {
                    Pen pen = new Pen(MouseHoverBorderColor, MouseHoverBorderWidth);
                    pen.LineJoin = LineJoin.Round;
                    pen.StartCap = LineCap.Round;
                    e.Graphics.DrawPath(pen, MouseHoverBorderPath);
                    pen.Dispose();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Sets the click state and forces a repaint even when the value is unchanged.
        /// </summary>
        internal override void ShowMouseClickBorder(bool value)
        {
            IsMouseClick = value;
            Invalidate();
        }

        internal override GraphicsPath GetMovePictureClipPath()
        {
            int originL = 0;
            int originT = 0;
            int width = Width;
            int height = Height;
            // The clip covers the whole client area, with a corner radius one larger than
            // GetRadius.
            return Util.GetRoundRectanglePath(new Rectangle(originL, originT, width, height), GetRadius() + 1);
        }

        internal override void ShowMouseHoverBorder(bool value)
        {
            // Returning early on an unchanged value avoids a repaint for every hover event.
            if (IsMouseHover == value) return;
            IsMouseHover = value;
            Invalidate();
        }

        private void setBounds()
        {
            // Example for 100 by 80: iw is 88 and ih is 68. Top-left is (0,0,6,6), top is
            // (6,0,88,6), top-right is (94,0,6,6), right is (94,6,6,68), bottom is (6,74,88,6) and
            // left is (0,6,6,68). No two strips overlap, so the order of the tests does not
            // matter.
            int boundW = 6;
            int iw = Width - boundW * 2;
            int ih = Height - boundW * 2;
            Rectangle topL = new Rectangle(0, 0, boundW, boundW);
            _bounds[0] = topL;
            Rectangle top = new Rectangle(boundW, 0, iw, boundW);
            _bounds[1] = top;
            Rectangle topR = new Rectangle(Width - boundW, 0, boundW, boundW);
            _bounds[2] = topR;
            Rectangle right = new Rectangle(Width - boundW, boundW, boundW, ih);
            _bounds[3] = right;
            Rectangle bottomR = new Rectangle(Width - boundW, Height - boundW, boundW, boundW);
            _bounds[4] = bottomR;
            Rectangle bottom = new Rectangle(boundW, Height - boundW, iw, boundW);
            _bounds[5] = bottom;
            Rectangle bottomL = new Rectangle(0, Height - boundW, boundW, boundW);
            _bounds[6] = bottomL;
            Rectangle left = new Rectangle(0, boundW, boundW, ih);
            _bounds[7] = left;

        }

        //判断鼠标移动到那个框上面了 然后设置鼠标的形状
        private void setCursorShapeType(Point p)
        {
            // Skips hit testing unless all eight strips exist.
            if (_bounds == null || _bounds.Length != 8) return;
            //左上角
            if (_bounds[0].Contains(p))
            {
                _mouseShapeType = MousePosOnCtrl.TOPLEFT;

                return;
            }
            //上边
            if (_bounds[1].Contains(p))
            {
                _mouseShapeType = MousePosOnCtrl.TOP;

                return;
            }
            //右上角
            if (_bounds[2].Contains(p))
            {
                _mouseShapeType = MousePosOnCtrl.TOPRIGHT;

                return;
            }
            //右边
            if (_bounds[3].Contains(p))
            {
                _mouseShapeType = MousePosOnCtrl.RIGHT;

                return;
            }
            //右下角
            if (_bounds[4].Contains(p))
            {
                _mouseShapeType = MousePosOnCtrl.BOTTOMRIGHT;

                return;
            }
            //底下
            if (_bounds[5].Contains(p))
            {
                _mouseShapeType = MousePosOnCtrl.BOTTOM;

                return;
            }
            //左下角
            if (_bounds[6].Contains(p))
            {
                _mouseShapeType = MousePosOnCtrl.BOTTOMLEFT;
                return;
            }
            //左边
            if (_bounds[7].Contains(p))
            {
                _mouseShapeType = MousePosOnCtrl.LEFT;

                return;
            }
        }

        //设置鼠标外观情况
        private void setCursorShape()
        {
            // Opposite corners share a diagonal cursor, and opposite edges share a straight one.
            switch (_mouseShapeType)
            {
                case MousePosOnCtrl.TOPLEFT:
                    Cursor.Current = Cursors.SizeNWSE;
                    break;
                case MousePosOnCtrl.TOP:
                    Cursor.Current = Cursors.SizeNS;
                    break;
                case MousePosOnCtrl.TOPRIGHT:
                    Cursor.Current = Cursors.SizeNESW;
                    break;
                case MousePosOnCtrl.RIGHT:
                    Cursor.Current = Cursors.SizeWE;
                    break;
                case MousePosOnCtrl.BOTTOMRIGHT:
                    Cursor.Current = Cursors.SizeNWSE;
                    break;
                case MousePosOnCtrl.BOTTOM:
                    Cursor.Current = Cursors.SizeNS;
                    break;
                case MousePosOnCtrl.BOTTOMLEFT:
                    Cursor.Current = Cursors.SizeNESW;
                    break;
                case MousePosOnCtrl.LEFT:
                    Cursor.Current = Cursors.SizeWE;
                    break;
                default:
                    break;
            }
        }

        //控制大小移动 根据按下的方向只改变一个方向的值
        private void controlSizeMove()
        {
            // Brings the node in front of its siblings so the growing node draws above them.
            Parent.BringToFront();

            //获取x y轴移动的大小 默认是正数， 负数的话就是反方向移动
            int xMove = _currMousePos.X - _mouseDownPos.X;
            int yMove = _currMousePos.Y - _mouseDownPos.Y;

            //根据长宽比放大
            switch (_mouseShapeType)
            {
                case MousePosOnCtrl.TOPLEFT:
                    #region 左上角

                    // Example: an original size of 200 by 100 at (50,50), a ratio of 0.5 and an
                    // xMove of -20 give a width of 220 and a Height of 110, with Left at 30 and
                    // Top at 50 + 100 - 110 = 40.
                    int width = _nodeOrgSize.Width - xMove;
                    int height = _nodeOrgSize.Height - yMove;

                    // Height is truncated toward zero, so a width of 201 at a ratio of 0.5 gives
                    // 100.
                    Width = width > MinWidth ? width : MinWidth;
                    Height = (int)(Width * _xyRatio);
                    // Left moves only while the width is above the minimum; once clamped, Left
                    // keeps the last value it was set to.
                    if (width > MinWidth)
                    {
                        Parent.Left = _nodeOrgPos.X + xMove;
                    }
                    // The top moves so the bottom edge stays where it was.
                    Parent.Top = _nodeOrgPos.Y + _nodeOrgSize.Height - Height;
                    Parent.Width = Width;
                    Parent.Height = Height;
                    break;
                #endregion

                case MousePosOnCtrl.TOP:
                    #region 上

                    // Here height drives width. Example: an original height of 100, a ratio of 0.5
                    // and a yMove of -20 give a Height of 120, a Width of 240 and a Top moved up
                    // by 20.
                    height = _nodeOrgSize.Height - yMove;

                    if (height > MinHeight)
                    {
                        Parent.Top = _nodeOrgPos.Y + yMove;
                    }
                    Height = height > MinHeight ? height : MinHeight;
                    Width = (int)(Height / _xyRatio);
                    Parent.Width = Width;
                    Parent.Height = Height;
                    break;
                #endregion

                // Width drives the size. The top moves so the bottom edge stays where it was.
                case MousePosOnCtrl.TOPRIGHT:
                    #region 右上角

                    // Example: an original size of 200 by 100 at y 50, ratio 0.5, and an xMove of
                    // 40 give 240 by 120 and a Top of 30.
                    width = _nodeOrgSize.Width + xMove;
                    Width = width > MinWidth ? width : MinWidth;
                    Height = (int)(Width * _xyRatio);
                    Parent.Top = _nodeOrgPos.Y + _nodeOrgSize.Height - Height;
                    Parent.Width = Width;
                    Parent.Height = Height;
                    break;
                #endregion

                case MousePosOnCtrl.RIGHT:
                    #region 右

                    // The left and top edges stay fixed; the height follows the width through the
                    // ratio.
                    width = _nodeOrgSize.Width + xMove;
                    Width = width > MinWidth ? width : MinWidth;
                    Height = (int)(Width * _xyRatio);
                    Parent.Width = Width;
                    Parent.Height = Height;
                    break;
                #endregion

                case MousePosOnCtrl.BOTTOMRIGHT:
                    #region 右下角

                    // Only the horizontal offset affects the result, because the height is derived
                    // from the width.
                    width = _nodeOrgSize.Width + xMove;
                    height = _nodeOrgSize.Height + yMove;

                    Width = width > MinWidth ? width : MinWidth;
                    Height = (int)(Width * _xyRatio);

                    Parent.Width = Width;
                    Parent.Height = Height;
                    break;
                #endregion

                case MousePosOnCtrl.BOTTOM:
                    #region 下

                    // The origin stays fixed and the width is derived from the new height, so the
                    // node grows to the right as well as down.
                    height = _nodeOrgSize.Height + yMove;

                    Height = height > MinHeight ? height : MinHeight;
                    Width = (int)(Height / _xyRatio);

                    Parent.Width = Width;
                    Parent.Height = Height;
                    break;
                #endregion

                case MousePosOnCtrl.BOTTOMLEFT:
                    #region 左下角

                    // The top edge stays fixed and the height follows the width, so the node grows
                    // downward as it widens to the left.
                    width = _nodeOrgSize.Width - xMove;
                    height = _nodeOrgSize.Height + yMove;

                    Width = width > MinWidth ? width : MinWidth;
                    Height = (int)(Width * _xyRatio);

                    // As on the left edge, the node grows to the left.
                    if (width > MinWidth)
                    {
                        Parent.Left = _nodeOrgPos.X + xMove;
                    }
                    Parent.Width = Width;
                    Parent.Height = Height;

                    break;
                #endregion

                case MousePosOnCtrl.LEFT:
                    #region 左

                    // The top edge stays fixed. The right edge stays put only while the width is
                    // above the minimum, since Left then moves by exactly xMove.
                    width = _nodeOrgSize.Width - xMove;
                    Width = width > MinWidth ? width : MinWidth;
                    Height = (int)(Width * _xyRatio);

                    if (width > MinWidth)
                    {
                        Parent.Left = _nodeOrgPos.X + xMove;
                    }
                    Parent.Width = Width;
                    Parent.Height = Height;
                    break;
                    #endregion
            }
        }
    }
}
