/*
 * Abstract, double-buffered background panel behind a mind-map node, holding the colours, widths,
 * radii and border paths used to draw its normal, hover and click states. GetBorderPath and
 * GetFocuBorderPath build rounded rectangles inset from the panel edges, and both take their
 * corner radius from GetRadius, which scales with the owning page's zoom ratio. SetBackgroundColor
 * and SetBorderColor store a colour and repaint only while CanRedraw is true; the background
 * colour is also pushed to the node's text box and label. Subclasses decide how hover and click
 * borders are shown and which clip path a moved picture uses.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using PririRo.Inner;

namespace PririRo.View
{
    internal abstract class MMBaseNodeBackLevel : Panel
    {
        internal MMBaseNodeBackLevel()
        {
            this.DoubleBuffered = true;
            // The static defaults are copied in at construction, so changing
            // DefouseHoverBorderColor or DefMouseClickBorderColor later affects only panels
            // created afterwards. All width and radius fields start at zero until set.
            _mouseHoverBorderColor = DefouseHoverBorderColor;
            this.MouseClickBorderColor = DefMouseClickBorderColor;
        }

        #region 成员属性

        private int _mouseHoverBorderWidth; //鼠标移动到节点上时，节点边框的宽度；
        internal int MouseHoverBorderWidth
        {
            get { return _mouseHoverBorderWidth; }
            set { _mouseHoverBorderWidth = value; }
        }

        private Color _mouseHoverBorderColor;
        internal Color MouseHoverBorderColor
        {
            get { return _mouseHoverBorderColor; }
            set { _mouseHoverBorderColor = value; }
        }//鼠标移动到节点上时，节点边框的颜色；
      
        private int _mouseHoverBorderRadius;
        internal int MouseHoverBorderRadius
        {
            get { return _mouseHoverBorderRadius; }
            set { _mouseHoverBorderRadius = value; }
        }//鼠标移动到节点上时，节点边框的弧度；
       
        private int _topCtrlBorderWidth;
        internal int TopCtrlBorderWidth
        {
            get { return _topCtrlBorderWidth; }
            set { _topCtrlBorderWidth = value; }
        }//节点最上层控件边框的宽度

        private int _topCtrlBorderRadius;
        internal int TopCtrlBorderRadius
        {
            get { return _topCtrlBorderRadius; }
            set { _topCtrlBorderRadius = value; }
        }//节点最上层控件边框的弧度

        private Color _normalBackgroundColor;//节点处于普通状态时的背景颜色
        internal Color NormalBackgroundColor
        {
            get { return _normalBackgroundColor; }
            set { _normalBackgroundColor = value; }
        }

        private Color _normalBorderColor;//节点处于普通状态下的边框的颜色
        internal Color NormalBorderColor
        {
            get { return _normalBorderColor; }
            set { _normalBorderColor = value; }
        }
        private GraphicsPath _normalBorderPath;//节点处于普通状态下的边框的路径

        internal GraphicsPath NormalBorderPath
        {
            get { return _normalBorderPath; }
            set { _normalBorderPath = value; }
        }

        private GraphicsPath _mouseHoverBorderPath;//节点鼠标划过的情况下，边框的路径
        internal GraphicsPath MouseHoverBorderPath
        {
            get { return _mouseHoverBorderPath; }
            set { _mouseHoverBorderPath = value; }
        }

        private bool _isMouseClick;//标记节点是否被鼠标左键点击
        internal bool IsMouseClick
        {
            get { return _isMouseClick; }
            set { _isMouseClick = value; }
        }

        private bool _isMouseHover;//标记鼠标是否划过节点
        internal bool IsMouseHover
        {
            get { return _isMouseHover; }
            set { _isMouseHover = value; }
        }

        private Color _mouseClickBorderColor; //鼠标单击节点时，边框的颜色
        internal Color MouseClickBorderColor
        {
            get { return _mouseClickBorderColor; }
            set { _mouseClickBorderColor = value; }
        }
        #endregion
      
        #region 成员方法

        internal GraphicsPath GetBorderPath()
        {
            // The inner border is inset twice the top-control border width on each side and shrunk
            // by one more pixel so the right and bottom edges stay inside the client area. A
            // 100×60 panel with a width of 2 gives the rectangle (4, 4, 91, 51).
            int x = 2 * TopCtrlBorderWidth;
            int y = 2 * TopCtrlBorderWidth;
            int width = this.Width - TopCtrlBorderWidth * 4 - 1;
            int height = this.Height - TopCtrlBorderWidth * 4 - 1;
            return Util.GetRoundRectanglePath(new Rectangle(x, y, width, height), GetRadius());
        }

        internal GraphicsPath GetFocuBorderPath()
        {
            // The hover border sits half its width inside the edges, and its size drops by the
            // full width plus one. A 100×60 panel with hover width 3 gives (1, 1, 96, 56); integer
            // division drops the odd half pixel.
            int x = this.MouseHoverBorderWidth / 2;
            int y = this.MouseHoverBorderWidth / 2;
            int width = this.Width - MouseHoverBorderWidth - 1;
            int height = this.Height - MouseHoverBorderWidth - 1;
            return Util.GetRoundRectanglePath(new Rectangle(x, y, width, height), GetRadius());
        }

        /// <summary>
        /// Each subclass supplies how the click and hover borders are shown and the path used to
        /// clip a moved node's picture.
        /// </summary>
        internal abstract void ShowMouseClickBorder(bool value);

        internal abstract GraphicsPath GetMovePictureClipPath();

        internal abstract void ShowMouseHoverBorder(bool value);//显示鼠标经过框

        /// <summary>
        /// 设置节点的背景颜色
        /// </summary>
        /// <param name="c">颜色</param>
        internal void SetBackgroundColor(Color c)
        {
            // A colour that is not fully opaque becomes opaque with the same RGB, because a TextBox
            // does not accept a transparent BackColor.
            if (c.A < 255)
            {
                c = Color.FromArgb(c.R, c.G, c.B);
            }
            // TargetNode must be set first; its text box and label get the same colour so the node
            // reads as one surface.
            this.NormalBackgroundColor = c;
            this.TargetNode.TextBox.BackColor = c;
            this.TargetNode.ContentLabel.BackColor = c;
            // CanRedraw starts false, so until an owner turns it on the colour is stored but
            // nothing is repainted here.
            if (CanRedraw)
            {
                this.Invalidate();
            }
        }

        /// <summary>
        /// 设置节点背景边框颜色
        /// </summary>
        /// <param name="c">颜色</param>
        internal void SetBorderColor(Color c)
        {
            // Unlike the background, the border colour keeps any alpha and touches no child
            // control.
            this.NormalBorderColor = c;
            if (CanRedraw)
            {
                this.Invalidate();
            }
        }

        internal Color GetBorderColor()
        {
            return this.NormalBorderColor;
        }

        internal Color GetBackgroundColor()
        {
            return this.NormalBackgroundColor;
        }

        internal Bitmap GetImage()
        {
            // Renders the panel and its children at their current size into a new bitmap that the
            // caller owns and must dispose.
            Bitmap img = new Bitmap(this.Width, this.Height);
            this.DrawToBitmap(img, new Rectangle(0, 0, this.Width, this.Height));
            return img;
        }

        //获取圆角弧度，此值根据工作页的缩放比率改变
        internal int GetRadius()
        {
            // Without a node there is no page zoom to read, so the unscaled default of 4 is used.
            if (this._targetNode == null)
                return 4;
            else
            {
                int defRadius = 4;
                // Scaled by ParentPage.ZoomRatio, truncated, then floored at 1. Example: a ratio
                // of 1.5 gives 6, and a ratio of 0.2 gives 0, which is raised to 1.
                int crtRadius = (int)(defRadius * _targetNode.ParentPage.ZoomRatio);
                crtRadius = crtRadius < 1 ? 1 : crtRadius;
                return crtRadius;
            }
        }

        #endregion

        #region 成员字段

        internal static Color DefouseHoverBorderColor = Color.FromArgb(48, 190, 255);//鼠标移动到节点上时，节点边框的颜色；
        internal static Color DefMouseClickBorderColor = Color.FromArgb(134, 95, 197);//鼠标点击节点时，节点边框的颜色；

        /// <summary>
        /// SetBackgroundColor uses this node without a check, and GetRadius reads its ParentPage's
        /// ZoomRatio, so it should be assigned before those run.
        /// </summary>
        private MMNormalNode _targetNode; //背景面板在节点的顶部，那么这个BackCtrlLevel的目标节点属性是它的挂接节点

        internal MMNormalNode TargetNode
        {
            get { return _targetNode; }
            set { _targetNode = value; }
        }
        private bool _canRedraw; //如果节点上的控件重叠在BackCtrl上，那么，需要关闭 BackCtrl的重绘功能，将图像重绘放到覆盖BackCtrl的控件上去绘制

        internal bool CanRedraw
        {
            get { return _canRedraw; }
            set { _canRedraw = value; }
        } 
        #endregion

    }
}
