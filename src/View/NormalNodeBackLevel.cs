/*
 * Draws a mind-map node's background and handles mouse input on it. OnSizeChanged rebuilds the
 * fill path, border paths and edge strips from the current size, and OnPaint strokes them
 * according to the click and hover flags. A left press on an edge strip starts a width resize, any
 * other left press starts a node drag, and any other button rebuilds the context menu. MouseDown
 * chooses the gesture and records baselines, MouseMove applies it from the screen offset, and
 * MouseUp commits it and clears the flags. The three handlers share this state, so the flags must
 * be cleared on every path through MouseUp.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Diagnostics;

using PririRo.Inner;

namespace PririRo.View
{
    /// <summary>
    /// 思维导图节点层级控件
    /// </summary>
    class NormalNodeBackLevel : MMBaseNodeBackLevel
    {
        #region NodeBackLevel

        /// <summary>
        /// 构造
        /// </summary>
        internal NormalNodeBackLevel()
        {
            // Double buffering keeps the repeated fill-and-stroke in OnPaint from flickering,
            // since hover and click changes invalidate the control often.
            this.DoubleBuffered = true;

            CanRedraw = true;

            // The list starts empty so the edge-strip tests return false until the first
            // OnSizeChanged builds the strips.
            _sideRects = new List<Rectangle>();
            
            MouseHoverBorderWidth = 2;
            MouseHoverBorderRadius = 4;
            // TopCtrlBorderWidth also sets how far getFillPath insets the fill from the control's
            // edge.
            TopCtrlBorderWidth = 1;
            TopCtrlBorderRadius = 4;

            // All three handlers share the gesture flags: MouseDown sets one, MouseMove acts on
            // it, MouseUp commits and resets it.
            this.MouseDown += new MouseEventHandler(BackControl_MouseDown);
            this.MouseMove += new MouseEventHandler(BackControl_MouseMove);
            this.MouseUp += new MouseEventHandler(BackControl_MouseUp);

            this.MouseDoubleClick += new MouseEventHandler(TextBoxBackLevel_MouseDoubleClick);
        }

        /// <summary>
        /// Only a left double click starts editing, with all text selected so typing replaces it.
        /// </summary>
        private void TextBoxBackLevel_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                this.TargetNode.Editing = true;
                this.TargetNode.TextBox.SelectAll();
                this.TargetNode.TextBox.Focus();
            }
        }


        #endregion

        #region EventHandler

        /// <summary>
        /// Every cached path depends on Width and Height, so all are rebuilt after each resize
        /// rather than on each paint.
        /// </summary>
        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);

           
            //填充区域
            _backGroundpath = getFillPath();

            //鼠标按下的边框
            NormalBorderPath = GetBorderPath();

            // The same focus path is stroked for both the hover and the click border.
            MouseHoverBorderPath = GetFocuBorderPath();

            reflushSideRects();
        }

        /// <summary>
        /// Strokes are drawn in order: fill, click border, normal border, then hover border. The
        /// hover stroke therefore lies over the normal one. Paths still null are skipped.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
           e. Graphics.SmoothingMode = SmoothingMode.AntiAlias;

            try
            {
                //填充盒子背景
                SolidBrush brush = new SolidBrush(NormalBackgroundColor);

                if (_backGroundpath != null)
                {
                    e.Graphics.FillPath(brush, _backGroundpath);
                }
                brush.Dispose();

                // The click border uses the hover path and width but MouseClickBorderColor.
                if (IsMouseClick)
                {
                    if (MouseHoverBorderPath != null)
                    {
                        Pen mouseClickPen = new Pen(MouseClickBorderColor, this.MouseHoverBorderWidth);
                        mouseClickPen.LineJoin = LineJoin.Round;
                        mouseClickPen.StartCap = LineCap.Round;

                        e.Graphics.DrawPath(mouseClickPen, MouseHoverBorderPath);
                        mouseClickPen.Dispose();
                    }
                }

                //正常状态边框
                if (NormalBorderPath != null)
                {
                    Pen normalPen = new Pen(NormalBorderColor, this.TopCtrlBorderWidth);
                    normalPen.LineJoin = LineJoin.Round;
                    normalPen.StartCap = LineCap.Round;

                    e.Graphics.DrawPath(normalPen, NormalBorderPath);
                    normalPen.Dispose();
                }

                //鼠标放上类边框
                if (IsMouseHover)
                {
                    if (MouseHoverBorderPath != null)
                    {
                        Pen choicePen = new Pen(MouseHoverBorderColor, this.MouseHoverBorderWidth);
                        choicePen.LineJoin = LineJoin.Round;
                        choicePen.StartCap = LineCap.Round;

                        e.Graphics.DrawPath(choicePen, MouseHoverBorderPath);
                        choicePen.Dispose();
                    }
                }

            }
            catch (System.Exception)
            {
            }
            return;
        }

        #region NodeBackLevel Event Handler
        private void BackControl_MouseUp(object sender, MouseEventArgs e)
        {
            // These three calls run on every release, whichever gesture was active, so the node is
            // visible again and the move helpers are gone.
            TargetNode.Show();
            TargetNode.ParentPage.HideNodeMoveHelper();
            TargetNode.ParentPage.HideNodeMoveTipLable();

            // The resize is checked first. The label's maximum width is stored as the custom width
            // for the current layout name, then the page and model are saved.
            if (_isMouseBorderSizeDown)
            {
                TargetNode.NodeModel.AddCustomContentWidth(TargetNode.ParentPage.GetLayoutName(), TargetNode.ContentLabel.MaximumSize.Width);
                TargetNode.ParentPage.ReflushPageCtrlOrgInfo();
                TargetNode.NodeModel.SaveToDataBase();

                _isMouseBorderSizeDown = false;
                _isDownInLeftSideRegion = false;
                _isDownInRightSideRegion = false;

                // Auto-sizing was disabled at each resize step in MouseMove; it is turned back on
                // before ContentLabel_SizeChanged is called by hand to resync the text box.
                TargetNode.TextBoxSizeChangEnable = true;
                TargetNode.ContentLabel_SizeChanged(null, null);

                // Clears the connect-path image that MouseMove set during the resize, before the
                // full relayout redraws the lines.
                TargetNode.ParentPage.ClearDrawConnectPathImage();

                TargetNode.ParentPage.ReflushLayout();
            }
            else if (_isMouseDown)
            {
                _isMouseDown = false;
                TargetNode.ParentPage.IsOnMoveNode = false;
                TargetNode.IsOnMove = false;
                // Children hidden on the first drag step are shown again, unless the node is
                // folded.
                if (!TargetNode.IsFold)
                {
                    TargetNode.SetChildNodesVisible(true);
                }

                // Reparenting needs a drop target that is not a Label or Image node. The target's
                // saved border color is restored and the node moves from its parent, found by Id,
                // to the target. The target is then unfolded.
                if (_currMoveTargetNode != null && _currMoveTargetNode.Type != MMNodeType.Label && _currMoveTargetNode.Type != MMNodeType.Image)
                {
                    _currMoveTargetNode.BackCtrl.SetBorderColor(_currMoveNodeBorderColor);
                    TargetNode.ParentNode.RemoveChildNode(TargetNode.Id);
                    _currMoveTargetNode.AddChildNode(TargetNode);
                    TargetNode.ParentPage.ReflushLayout();
                    _currMoveTargetNode.IsFold = false;
                }

                if (_perMoveTargetNode != null)
                {
                    _perMoveTargetNode.BackCtrl.SetBorderColor(_perMoveNodeBorderColor);
                }

                // Both targets are cleared so the next drag starts with none.
                _currMoveTargetNode = null;
                _perMoveTargetNode = null;

                // A reorder within the same parent is persisted through the parent's model. The
                // flag is then reset for the next drag.
                if (TargetNode.HasChangeIndex) 
                    TargetNode.ParentNode.NodeModel.SaveToDataBase();//兼容会导致标签位置改变的放生移动)
                TargetNode.HasChangeIndex = false;

                TargetNode.ParentPage.PictureBox.Refresh();
            }
        }

        private void BackControl_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                // The press position is taken in screen coordinates because a left-edge resize
                // moves this control, which would shift control-relative coordinates between
                // steps.
                TargetNode.ShowMouseClickBorder();
                _mouseDownPos = Cursor.Position;

                // A press on an edge strip starts a width drag. Location and text box size are kept
                // as the baseline for every move.
                if (isMouseInSideRegion(e.Location))
                {
                    _targetNodeorPosition = TargetNode.Location;
                    _textBoxorSize = TargetNode.TextBox.Size;

                    _isMouseBorderSizeDown = true;
                    Cursor.Current = Cursors.SizeWE;

                    // The right strip is tested first, so on a control narrower than two strips (6
                    // px) where they overlap, the right edge wins.
                    if (isMouseInRightSideRegion(e.Location))
                    {
                        _isDownInRightSideRegion = true;
                    }
                    else if (isMouseInLeftSideRegion(e.Location))
                    {
                        _isDownInLeftSideRegion = true;
                    }
                }
                else
                {
                    // Any other left press starts a node move. _isFirstMove makes the first real
                    // drag step collapse the children once.
                    _isMouseDown = true;
                    _isFirstMove = true;

                    // The root (Level 0) gets no move helper, and MouseMove returns early for it,
                    // so the root cannot be dragged.
                    if (TargetNode.Level != 0)
                    {
                        TargetNode.ParentPage.InitNodeMoveHelper(TargetNode);
                    }

                    // This offset inside the control is later added to the helper's position to
                    // form the hit-test point.
                    _mouseDownPosInBack = e.Location;

                    // The helper's start position is the baseline; each move places it at baseline
                    // plus screen delta.
                    _movePictureBoxOrPos = TargetNode.ParentPage.MoveHelper.Location;

                    // This position is passed to the insert-index calculation and replaced after
                    // each reorder.
                    _nodeSourcePosition = TargetNode.Location;

                    _orgFold = TargetNode.IsFold;

          
                }
            }
            else
            {
                // For any other button, the context menu is rebuilt on each press and the old one
                // disposed.
                this.ContextMenu?.Dispose();
                this.ContextMenu = TargetNode.CreateMenu();
            }

        }

        /// <summary>
        /// 1.按下鼠标在移动过程中的处理 
        /// 2.设置右边框范围内鼠标形状
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BackControl_MouseMove(object sender, MouseEventArgs e)
        {
            try
            {
                // The screen position is refreshed on every move, pressed or not.
                _currMouseScreenPos = Cursor.Position;

                TargetNode.ShowAddNodeHelper();


                // The resize cursor is shown whenever the pointer is over a strip, even with no
                // button down.
                if (isMouseInSideRegion(e.Location)) Cursor.Current = Cursors.SizeWE;

                if (_isMouseBorderSizeDown)
                {
                    // During a resize the picture box redraw is turned off and a connect-path
                    // image is set on each step; MouseUp clears the image and relayouts.
                    TargetNode.BringToFront();
                    TargetNode.ParentPage.PictureBox.CanReDraw = false;
                    TargetNode.ParentPage.SetDrawConnectPathImage();

                    // Horizontal screen offset from the press. For example, with a 100 px box and
                    // a drag 20 px left, offsetX is -20, the left-edge width is 120, and the node
                    // moves 20 px left so its right edge stays put.
                    int offsetX = (_currMouseScreenPos.X - _mouseDownPos.X);
                    int newWidth = 0;
                    if (_isDownInLeftSideRegion)
                    {
                        // Past the minimum width the node stops moving, so its right edge stays put.
                        offsetX = Math.Min(offsetX, _textBoxorSize.Width - TargetNode.TextBoxMinWidth);
                        newWidth = _textBoxorSize.Width - offsetX;
                        TargetNode.Location = new Point(_targetNodeorPosition.X + offsetX, _targetNodeorPosition.Y);
                    }
                    else if (_isDownInRightSideRegion)
                    {
                        // A right-edge drag only widens, leaving the location alone: 100 px
                        // dragged 20 px right gives 120.
                        newWidth = _textBoxorSize.Width + offsetX;
                    }

                    //调整文本控件的尺寸
                    TargetNode.TextBoxSizeChangEnable = false;
                    // The width is clamped to TextBoxMinWidth: newWidth = 30 with a minimum of 50
                    // gives textBoxWidth = 50 and a label max width of 53. A height of 0 in
                    // MaximumSize leaves the height unlimited.
                    int textBoxWidth = newWidth < TargetNode.TextBoxMinWidth ? TargetNode.TextBoxMinWidth : newWidth;

                    TargetNode.ContentLabel.MaximumSize = new Size(textBoxWidth + 3, 0);
                    // The text box takes the label's current height with the new clamped width.
                    TargetNode.TextBox.Size = new Size(textBoxWidth, TargetNode.ContentLabel.Height);

                }
                else if (_isMouseDown)
                {
                    if (TargetNode.Level == 0) return;

                    int deltaX = (_currMouseScreenPos.X - _mouseDownPos.X);
                    int deltaY = (_currMouseScreenPos.Y - _mouseDownPos.Y);

                    // The helper follows the cursor from its baseline whether or not the drag
                    // threshold has been passed.
                    TargetNode.ParentPage.MoveHelper.Location = new Point(_movePictureBoxOrPos.X + deltaX, _movePictureBoxOrPos.Y + deltaY);

                    TargetNode.ParentPage.MoveHelper.BringToFront();

                    // Moves up to 5 px on both axes count as a click and do not hide the node: a
                    // delta of (3,4) stays put, (6,0) starts the drag.
                    if (Math.Abs(deltaX) > 5 || Math.Abs(deltaY) > 5)
                    {
                        Cursor.Current = Cursors.SizeAll;

                        TargetNode.Hide();

                        TargetNode.ParentPage.MoveHelper.Show();

                        TargetNode.IsOnMove = true;
                        TargetNode.ParentPage.IsOnMoveNode = true;

                        // Only the first step past the threshold hides the children, relayouts and
                        // redraws the connect paths; MouseUp shows them again.
                        if (_isFirstMove)
                        {
                            TargetNode.SetChildNodesVisible(false);
                            TargetNode.ParentPage.ReflushLayout();
                            TargetNode.ParentPage.DrawConnectPaths();
                            _isFirstMove = false;
                        }
                    }

                    // The hit-test point is where the press point sits on the helper: helper at
                    // (200,150) and press at (10,8) give (210,158).
                    Point hitTestPoint = new Point(TargetNode.ParentPage.MoveHelper.Location.X + _mouseDownPosInBack.X,
                        TargetNode.ParentPage.MoveHelper.Location.Y + _mouseDownPosInBack.Y);
                    //显示鼠标移动过程中的目标节点
                   _currMoveTargetNode = TargetNode.SelectMoveTargetNode(hitTestPoint);
                    // The target's border color is saved so MouseUp can restore it. The tip
                    // appears only for the same node types MouseUp accepts as new parents.
                    if (_currMoveTargetNode != null)
                    {
                        _currMoveNodeBorderColor = _currMoveTargetNode.BackCtrl.NormalBorderColor;
                        if (_currMoveTargetNode.Type != MMNodeType.Label && _currMoveTargetNode.Type != MMNodeType.Image)
                            TargetNode.ParentPage.ShowNodeMoveTipLable(_currMoveTargetNode);
                    }
                    else TargetNode.ParentPage.HideNodeMoveTipLable();

                    try
                    {
                        //插入子节点改变顺序
                        int leftIndex = -1;
                        int rightIndex = -1;

                        // leftIndex and rightIndex are the hovered target's positions among the
                        // parent's left and right children, or -1 when it is absent or null. They
                        // are combined with the dragged node's index in Childs.
                        if (TargetNode.ParentNode.LeftChilds != null && TargetNode.ParentNode.LeftChilds.Contains(_currMoveTargetNode))
                        {
                            leftIndex = TargetNode.ParentNode.LeftChilds.IndexOf(_currMoveTargetNode);
                        }


                        if (TargetNode.ParentNode.RightChilds != null && TargetNode.ParentNode.RightChilds.Contains(_currMoveTargetNode))
                        {
                            rightIndex = TargetNode.ParentNode.RightChilds.IndexOf(_currMoveTargetNode);
                        }

                        MMNodeIndex orgIndex = new MMNodeIndex(leftIndex, rightIndex, TargetNode.ParentNode.Childs.IndexOf(TargetNode));

                        // A null index from the layout helper ends this step without reordering.
                        MMNodeIndex currNodeIndex = TargetNode.ParentPage.LayoutHelper.GetNodeInsertIndexWithMousePosition(TargetNode, hitTestPoint, _nodeSourcePosition);
                        if (currNodeIndex == null)
                            return;

                        //先判断垂直布局后的坐标
                        if (currNodeIndex.TotalIndex >= 0 && !(currNodeIndex.TotalIndex == orgIndex.TotalIndex 
                            && currNodeIndex.LeftIndex == orgIndex.LeftIndex 
                            && currNodeIndex.RightIndex == orgIndex.RightIndex ))
                        {
                            // Invoke runs the delegate synchronously on the control's thread. The
                            // node is moved within its parent, the parent is relaid out, and the
                            // new location becomes the baseline for the next comparison.
                            this.Invoke(new EventHandler((a, b) =>
                            {
                                //确定子节点在父节点的索引

                                TargetNode.MoveToParentNode(TargetNode.ParentNode, currNodeIndex);

                                //刷新布局
                                TargetNode.ParentPage.ReflushPartLayout(TargetNode.ParentNode);

                                //保存当前坐标
                                _nodeSourcePosition = TargetNode.Location;
                                TargetNode.ParentPage.PictureBox.Refresh();
                            }));

                        }

                    }
                    catch (System.Exception)
                    {
                        Debug.WriteLine("");
                    }
                }
            }
            catch (System.Exception)
            {
                Debug.WriteLine("");
            }
        }
        #endregion

        #endregion

        #region Methods

        /// <summary>
        /// 鼠标是否在节点左边框范围内
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        private bool isMouseInLeftSideRegion(Point p)
        {
            // These tests rely on reflushSideRects adding the right strip at index 0 and the left
            // at index 1, and return false until both exist.
            if (_sideRects.Count != 2) return false;
            return _sideRects[1].Contains(p);
        }

        /// <summary>
        /// 鼠标是否在节点右边框范围内
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        private bool isMouseInRightSideRegion(Point p)
        {
            if (_sideRects.Count != 2) return false;
            return _sideRects[0].Contains(p);
        }

        /// <summary>
        /// 鼠标是否在节点边框范围内
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        private bool isMouseInSideRegion(Point p)
        {
            foreach (var item in _sideRects)
            {
                if (item.Contains(p)) 
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// 鼠标点击边框高亮显示
        /// </summary>
        /// <param name="value"></param>
        internal override void ShowMouseClickBorder(bool value)
        {
            // The click border is repainted on every call, even when the value does not change.
            IsMouseClick = value;
            this.Invalidate();
        }

        /// <summary>
        ///  鼠标放上后边框高亮显示
        /// </summary>
        /// <param name="value"></param>
        internal override void ShowMouseHoverBorder(bool value)
        {
            // Nothing happens when the value is unchanged, so repeated hover reports do not cause
            // repeated repaints. The normal region is chosen only when neither hover nor click is
            // set.
            if (IsMouseHover != value)
            {
                IsMouseHover = value;
                if (!value && !IsMouseClick)
                {
                    SetNodeNormalRegion();
                }
                else
                {
                    SetNodeFocusRegion();
                }

                this.Invalidate();
            }
        }

        /// <summary>
        /// 截图节点的背景
        /// </summary>
        /// <returns></returns>
        internal override GraphicsPath GetMovePictureClipPath()
        {
            // The clip covers the whole control, with a radius one larger than the fill path's.
            int x = 0;
            int y = 0;
            int width = this.Width;
            int height = this.Height;

            return PririRo.Inner.Util.GetRoundRectanglePath(new Rectangle(x, y, width, height), this.GetRadius() + 1);
        }

        /// <summary>
        /// 设置背景范围
        /// </summary>
        internal void SetRegion()
        {
            // Setting a rounded Region clips both painting and mouse hit-testing to the rounded
            // client rectangle.
            Rectangle rect = ClientRectangle;

            GraphicsPath path = Util.GetRoundRectanglePath(rect, this.GetRadius());
            this.Region = new Region(path);
        }

        /// <summary>
        /// 重置填充区域
        /// </summary>
        /// <returns></returns>
        private GraphicsPath getFillPath()
        {
            // The fill is inset by twice the border width on each side, with one more pixel off
            // the size: a 100x40 control with a 1 px border gives (2,2,95,35).
            int x = 2 * TopCtrlBorderWidth;
            int y = 2 * TopCtrlBorderWidth;
            int width = this.Width - TopCtrlBorderWidth * 4 - 1;
            int height = this.Height - TopCtrlBorderWidth * 4 - 1;

            return PririRo.Inner.Util.GetRoundRectanglePath(new Rectangle(x, y, width, height), this.GetRadius());
        }

        internal void SetNodeNormalRegion()
        {
        }

        internal void SetNodeFocusRegion()
        {
        }

        /// <summary>
        /// Builds full-height strips of defSideWidth px, right then left: on a 100 px control, x 97
        /// to 99 and x 0 to 2. The order is what the left and right tests depend on.
        /// </summary>
        private void reflushSideRects()
        {
            _sideRects = new List<Rectangle>();
            Rectangle rightRect = new Rectangle(this.Width - defSideWidth, 0 , defSideWidth, this.Height);
            Rectangle leftRect = new Rectangle(0, 0 , defSideWidth, this.Height);

            _sideRects.Add(rightRect);
            _sideRects.Add(leftRect);

        }


        #endregion

        #region Data Member

        private GraphicsPath _backGroundpath;
        private bool _isDownInLeftSideRegion = false;
        private bool _isDownInRightSideRegion = false;
        /// <summary>
        /// At most one of the resize and drag flags is set per press; MouseUp checks the resize
        /// first.
        /// </summary>
        private bool _isMouseBorderSizeDown = false;
        private bool _isMouseDown = false;
        private List<Rectangle> _sideRects = null;
        /// <summary>
        /// Screen coordinates, compared with _currMouseScreenPos to get the drag offset.
        /// </summary>
        private Point _mouseDownPos;
        private Point _currMouseScreenPos;
        /// <summary>
        /// Baselines captured when a resize starts; every step computes from them rather than from
        /// the previous step.
        /// </summary>
        private Point _targetNodeorPosition;
        private Point _movePictureBoxOrPos;
        private Point _nodeSourcePosition;
        private Point _mouseDownPosInBack;
        private bool _orgFold;
        private Size _textBoxorSize;
        /// <summary>
        /// Re-hit-tested on every drag step; null when nothing lies under the hit-test point.
        /// </summary>
        private MMBaseNode _currMoveTargetNode;
        private Color _currMoveNodeBorderColor;
        private MMNormalNode _perMoveTargetNode;
        private Color _perMoveNodeBorderColor;
        private bool _isFirstMove;//第一次发生鼠标移动时调用
        /// <summary>
        /// Static, so every node shares the same edge-strip width.
        /// </summary>
        private static int defSideWidth = 3;
        #endregion
    }
}
