/*
 * Mind-map node that shows a picture: a background panel holds a PictureBox inset by a fixed
 * border, and the node is sized to that panel. Loading clones the image, caps its width while
 * keeping the aspect ratio (or reuses a stored size), then sizes the controls outward. Mouse
 * handlers on the picture drive dragging: the press records positions, the move steers a helper
 * image on the page and reorders among siblings as it goes, and the release either reparents onto
 * a hovered node or commits the reorder, each registered with the page's undo manager.
 * Double-click opens a preview, and a print document prints the full image.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Diagnostics;
using PririRo.Inner;
using System.Drawing.Printing;
using System.Windows.Forms.VisualStyles;

namespace PririRo.View
{
    internal class MMImageNode : MMBaseNode
    {
        /// <summary>
        /// 图片节点类型
        /// </summary>
        /// <param name="nodeModel"></param>
        internal MMImageNode(MMNodeModel nodeModel, MindNetPage parentPage, MMBaseNode parentNode)
            : base(nodeModel, parentPage, parentNode)
        {
            // initInnerControl must run before LoadImage, which writes to ImageCtrl and BackCtrl,
            // and _imageMaxWidth must be set before it because the size adjustment reads it.
            // contentImage is assigned a Bitmap elsewhere, so this call resolves to the Image
            // overload.
            this.initInnerControl();
            _imageMaxWidth = defImageMaxWidth;
            LoadImage(nodeModel.contentImage);
            this.DoubleBuffered = true;
            _printDoc = new PrintDocument(); _printDoc.PrintPage += _printDoc_PrintPage;
        }

        #region 成员属性
        internal PictureBox ImageCtrl;   //该控件是backCtrlImageLevel的子控件，用于显示节点内容

        internal static string CtrlName_ImageCtrl = "ImageCtrl";

        private Size _imageOrgSize;
        internal Size ImageOrgSize
        {
            get { return _imageOrgSize; }
            set { _imageOrgSize = value; }
        }

        private int _imageMaxWidth; //此变量用于标记，当节点开启自动调整大小的时候，节点容器的最大尺寸

        internal static int DefBorderSpace = 3;
        private void initInnerControl()
        {
            // BackCtrl starts at the node's origin; ImageCtrl is a child of BackCtrl, not of the
            // node, so its Location is relative to BackCtrl.
            BackCtrl = new ImageNodeBackLevel();
            BackCtrl.Location = new Point(0, 0);
            BackCtrl.Parent = this;
            Util.AddToolTip(BackCtrl, "鼠标左键按住拖动");
            this.Controls.Add(BackCtrl); //添加背景控件

            ImageCtrl = new PictureBox();//新建PictureBox图片控件
            ImageCtrl.BackgroundImageLayout = ImageLayout.Stretch;
            ImageCtrl.Parent = BackCtrl; //将图片控件添加到显示控件上
            Util.AddToolTip(ImageCtrl, "鼠标左键双击预览图片");

            //添加图片事件
            ImageCtrl.MouseMove += new MouseEventHandler(ImageCtrl_MouseMove);
            // The handlers below share the drag fields declared after them.
            ImageCtrl.MouseDown += new MouseEventHandler(ImageCtrl_MouseDown);
            ImageCtrl.MouseUp += new MouseEventHandler(ImageCtrl_MouseUp);
            ImageCtrl.MouseDoubleClick += new MouseEventHandler(ImageCtrl_MouseDoubleClick);

            this.BackCtrl.Controls.Add(ImageCtrl);

            // Names are assigned after both controls exist because RecordOrgCtrlInfo keys its
            // saved bounds by Name.
            setCtrlName();
        }

        private void setCtrlName()
        {
            if (this.BackCtrl != null) BackCtrl.Name = CtrlName_BackCtrl;
            if (this.ImageCtrl != null) ImageCtrl.Name = CtrlName_ImageCtrl;
            this.Name = MMBaseNode.CtrlName_Node;
        }


        void ImageCtrl_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            this.ToPreView();
        }

        /// <summary>
        /// Drag state shared by the three mouse handlers. The screen positions come from
        /// Cursor.Position, so they stay valid while the node itself is hidden and moved;
        /// _nodeOrPos is the node's location after the last reorder, and _srcNodeIndex is its index
        /// at the press.
        /// </summary>
        private bool _isMouseDown = false;
        private Point _moveHelperorPosition = new Point(0, 0);
        private Point _mouseDownScreenPos = new Point(0, 0);
        private Point _currMouseScreenPos;
        private Point _mouseDownPosInImageCtrl = new Point(0);
        private Point _nodeOrPos;
        MMNodeIndex _srcNodeIndex;

        void ImageCtrl_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)//如果当前按键为鼠标左键
            {
                // The root node cannot be dragged, so it gets no move helper; the positions below
                // are still recorded, and MouseMove returns early for it anyway.
                if (this.Level != 0) //如果当前节点不是根节点
                {
                    ParentPage.InitNodeMoveHelper(this); //初始化节点移动辅助控件，将要移动的图像拷贝到这个控件上面
                }
                _mouseDownPosInImageCtrl = e.Location; //鼠标按下的时候，记录下鼠标的位置
                _moveHelperorPosition = this.ParentPage.MoveHelper.Location;
                _isMouseDown = true;  //记录下左键已经按下
                _mouseDownScreenPos = Cursor.Position; //记录下鼠标刚按下时的位置
                _nodeOrPos = this.Location;

                _srcNodeIndex = GetNodeIndex();

                ShowMouseClickBorder();
            }
            else
            {
                // Any other button replaces the picture's context menu with a fresh one from
                // CreateMenu, disposing the previous menu first; the null-conditional covers the
                // first press.
                ImageCtrl.ContextMenu?.Dispose();
                ImageCtrl.ContextMenu = CreateMenu();
            }
        }

        MMBaseNode _currMoveTargetNode;
        void ImageCtrl_MouseMove(object sender, MouseEventArgs e)
        {
            try
            {
                // The hover border is shown on every move, root included, before the root check.
                this.BackCtrl.ShowMouseHoverBorder(true); //图片控件鼠标移动的时候显示鼠标经过图片的效果

                if (this.Level == 0) return; //如果当前节点是根节点，那么就退出方法执行

                _currMouseScreenPos = Cursor.Position;//获取当前屏幕的鼠标坐标
                if (this._isMouseDown)//如果鼠标左键被按下
                {
                    // The offset is measured from the press in screen pixels and added to the
                    // helper's start location, so the helper tracks the cursor even before the
                    // threshold below.
                    int offsetX = _currMouseScreenPos.X - _mouseDownScreenPos.X;
                    int offsetY = _currMouseScreenPos.Y - _mouseDownScreenPos.Y;
                    this.ParentPage.MoveHelper.Location = new Point(this._moveHelperorPosition.X + offsetX, this._moveHelperorPosition.Y + offsetY);
                    this.ParentPage.MoveHelper.BringToFront();//让移动辅助控件显示在最前端

                    // A drag only becomes visible after the cursor travels more than 5 pixels on
                    // either axis, so a plain click or double-click does not hide the node. An
                    // offset of (3, 4) moves the hidden helper but keeps the node shown.
                    if (Math.Abs(offsetX) > 5 || Math.Abs(offsetY) > 5)
                    {
                        Cursor.Current = Cursors.SizeAll;
                        this.Hide();
                        this.ParentPage.MoveHelper.Show();

                        this.IsOnMove = true;//标记当前节点已经进入了拖动模式
                        this.ParentPage.IsOnMoveNode = true;//标记当前节点正在进行节点的移动操作
                    }
                    //获取节点的插入位置
                    Point hitTestPoint = new Point(this.ParentPage.MoveHelper.Location.X + ImageCtrl.Location.X + _mouseDownPosInImageCtrl.X
                            , this.ParentPage.MoveHelper.Location.Y + ImageCtrl.Location.Y + _mouseDownPosInImageCtrl.Y);
                    // The hit point is the page point under the grab spot: helper location plus
                    // ImageCtrl's offset plus the press position within ImageCtrl. Label and Image
                    // nodes can be hovered but never get the move tip, matching MouseUp, which
                    // refuses them as new parents.
                    this._currMoveTargetNode = SelectMoveTargetNode(hitTestPoint);
                    if (this._currMoveTargetNode != null)
                    {
                        if (_currMoveTargetNode.Type != MMNodeType.Label && _currMoveTargetNode.Type != MMNodeType.Image)
                            this.ParentPage.ShowNodeMoveTipLable(this._currMoveTargetNode);
                    }
                    else this.ParentPage.HideNodeMoveTipLable();
                    MMNodeIndex oldIndex = GetNodeIndex();

                    MMNodeIndex crtIndex = this.ParentPage.LayoutHelper.GetNodeInsertIndexWithMousePosition(this, hitTestPoint, _nodeOrPos);

                    // A reorder happens only when the layout helper returns an index with at least
                    // one part non-negative that differs from the current one: a changed right
                    // index always counts; otherwise the total or left index must differ. The node
                    // then moves within its current parent, not the hovered one.
                    if (crtIndex != null && (crtIndex.TotalIndex >= 0 || crtIndex.LeftIndex >= 0 || crtIndex.RightIndex >= 0) &&
                        (!(crtIndex.TotalIndex == oldIndex.TotalIndex && crtIndex.LeftIndex == oldIndex.LeftIndex) || crtIndex.RightIndex != oldIndex.RightIndex))
                    {
                        MoveToParentNode(this.ParentNode, crtIndex);
                        this.ParentPage.ReflushPartLayout(this.ParentNode); //重绘父节点的布局

                        //更新节点的现在的位置，并加以标记
                        _nodeOrPos = this.Location;
                        // The page picture is repainted after each reorder; _nodeOrPos was
                        // refreshed just above so the next index query starts from the new slot.
                        this.ParentPage.PictureBox.Refresh();
                    }
                }
            }
            catch (Exception)
            {
                // Any exception during a move is swallowed, leaving the drag flags as they were.
                System.Diagnostics.Debug.WriteLine("");
            }
        }

        void ImageCtrl_MouseUp(object sender, MouseEventArgs e)
        {
            try
            {
                //隐藏节点移动提示lable
                this.ParentPage.HideNodeMoveTipLable();
                // Everything below runs only for a non-root node that saw a left press; a release
                // without a press does nothing more.
                if (this.Level != 0) //如果不是根节点，那么就可以进行布局操作了
                {
                    if (this._isMouseDown)
                    {
                        // Drag mode ends first: the node reappears, the helper goes away and both
                        // move flags are cleared, whether or not a drop follows.
                        this.Show();
                        this.ParentPage.HideNodeMoveHelper();
                        this._isMouseDown = false;
                        this.ParentPage.IsOnMoveNode = false; //标记当前节点没有进行节点的移动操作
                        this.IsOnMove = false;//标记当前节点已经退出了拖动模式
                        // A drop counts only on a hovered node that is neither a Label nor an
                        // Image and for which IsPaternity returns false for this node; that target
                        // is then unfolded.
                        if (this._currMoveTargetNode != null && _currMoveTargetNode.Type != MMNodeType.Label && _currMoveTargetNode.Type != MMNodeType.Image)
                        {
                            if (!this._currMoveTargetNode.IsPaternity(this))
                            {
                                // The old parent and the index at the press are captured before the
                                // action runs so undo restores the spot from before the drag. Redo
                                // passes a null index and leaves placement to ChangeParent.
                                var oldParentNode = this.ParentNode;
                                var oldNodeIndex = _srcNodeIndex;
                                var newParentNode = _currMoveTargetNode;
                                ParentPage.UndoMG.RunAndRegisterUndoAction(
                                    () => ChangeParent(newParentNode, null),
                                    () => ChangeParent(oldParentNode, oldNodeIndex));
                                _currMoveTargetNode.IsFold = false;
                                // Undoing the new parent also undoes a reorder made during the drag.
                                _srcNodeIndex = GetNodeIndex();
                            }
                        }

                        // The target is cleared so the next drag starts without one.
                        _currMoveTargetNode = null;

                        var crtNodeIndex = GetNodeIndex();
                        // Both indexes are copied into locals so the undo closures keep these
                        // values even if _srcNodeIndex changes on a later drag.
                        var srcNodeIndex = _srcNodeIndex;
                        if (!crtNodeIndex.EqualsTo(_srcNodeIndex))
                        {
                            // Redo moves back to crtNodeIndex only if the node has left it and
                            // always saves the parent's model; undo returns to srcNodeIndex and
                            // saves only if it had to move. Both act on whatever ParentNode is
                            // when they run.
                            this.ParentPage.UndoMG.RunAndRegisterUndoAction(delegate() { 
                            var nodeIndex = GetNodeIndex();
                            if (!nodeIndex.EqualsTo(crtNodeIndex))
                            {
                                MoveToParentNode(this.ParentNode, crtNodeIndex);
                                this.ParentPage.ReflushLayout();
                            }
                            this.ParentNode.NodeModel.SaveToDataBase();
                            
                            }, delegate() {
                            var nodeIndex = GetNodeIndex();
                            if (!nodeIndex.EqualsTo(srcNodeIndex))
                            {
                                MoveToParentNode(this.ParentNode, srcNodeIndex);
                                this.ParentPage.ReflushLayout();
                                this.ParentNode.NodeModel.SaveToDataBase();
                            }
                            });
                        }
                        HasChangeIndex = false;
                        this.ParentPage.PictureBox.Refresh();
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        #endregion

        internal void LoadImage(string filePath)
        {
            try
            {
                // A null or empty path is ignored; any load failure shows a message and throws a
                // new, plain Exception, so the caller learns the file was rejected.
                if (string.IsNullOrEmpty(filePath)) return;

                 Bitmap tmpImg = new Bitmap(filePath);
                 this.LoadImage(tmpImg);
                 // The bitmap becomes the model's content image after the display has taken its
                 // own clone of it.
                 NodeModel.contentImage = tmpImg;
            }
            catch (Exception)
            {
                MessageBox.Show("图片资源文件出错，请重新选择文件！");

                throw new Exception();
            }
         
        }

        internal void LoadImage(Image img)
        {
            try
            {
                // The input is cloned and the display gets a clone of that clone before the first
                // is disposed, so ImageCtrl never shares an image with the caller or the model.
                // Any exception, such as from a null img, is swallowed and stops the load
                // silently.
                Image tmpImg = (Image)img.Clone();
                if (tmpImg == null) return;

                // _imageOrgSize holds the real pixel size, the source of the aspect ratio used by
                // the size adjustment.
                this._imageOrgSize = tmpImg.Size;
                ImageCtrl.BackgroundImage = (Image)tmpImg.Clone();
                tmpImg.Dispose();

                this.AdjustImageCtrlSizeWithSameXYRatio(_imageMaxWidth);// 如果是固定节点大小模式，那么就先调整图片的大小，然后实现图片的自动压缩

                // The panel is the picture plus DefBorderSpace on every side: a 600×400 picture
                // gives a 606×406 BackCtrl with the picture at (3, 3). The four-side anchor then
                // makes the picture follow later resizes of BackCtrl.
                this.BackCtrl.Width = ImageCtrl.Width + 2 * DefBorderSpace;
                this.BackCtrl.Height = ImageCtrl.Height + 2 * DefBorderSpace;
                ImageCtrl.Location = new Point(DefBorderSpace, DefBorderSpace);
                ImageCtrl.Anchor = (((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left) | AnchorStyles.Right);

                this.Size = this.BackCtrl.Size;
            }
            catch (Exception)
            {
            }
        }

        private bool _isReLoadImage; //标记节点的大小不是一开始就计算得到的，而是计算后的缩放的结果
        internal bool IsReLoadImage
        {
            get { return _isReLoadImage; }
            set { _isReLoadImage = value; }
        }

        //调整图片控件的大小，使其 xy轴方向的比例不变
        internal void AdjustImageCtrlSizeWithSameXYRatio(int maxWidth)
        {
            // A saved imageSize wins unless IsReLoadImage asks for a fresh computation; otherwise
            // the width is capped at maxWidth and the height follows the original ratio. A
            // 1200×800 image with the 600 cap gives ratio 0.667 and 600×400; images narrower than
            // the cap keep their size.
            if (NodeModel.imageSize != Size.Empty && !IsReLoadImage)
            {
                ImageCtrl.Size = NodeModel.imageSize;
            }
            else
            {
                int w = ImageCtrl.BackgroundImage.Width;
                int h = ImageCtrl.BackgroundImage.Height;
                double yDivXRatio = (double)ImageOrgSize.Height / ImageOrgSize.Width;
                if (w > maxWidth)
                {
                    w = maxWidth;
                    h = (int)(w * yDivXRatio);
                }
                ImageCtrl.Size = new Size(w, h);
            }
        }

        internal void ToPreView()
        {
            // Each double-click opens a new modeless preview window showing the picture control's
            // own copy of the image.
            ImagePreViewForm imgPreViewFrom = new ImagePreViewForm();
            imgPreViewFrom.SetPreImage(this.ImageCtrl.BackgroundImage);
            imgPreViewFrom.Show();
        }

        //以位图形式返回当前节点上的子图像
        internal override Bitmap GetImage()
        {
            try
            {
                // The result composes BackCtrl's rendering with a separate rendering of ImageCtrl
                // drawn at its offset inside BackCtrl; both temporary bitmaps are disposed, the
                // returned one belongs to the caller, and any failure returns null.
                Bitmap bkImage = new Bitmap(BackCtrl.Width, BackCtrl.Height);
                Bitmap backCtrlImg = BackCtrl.GetImage();
                Bitmap imgCtrlImg = new Bitmap(ImageCtrl.Width, ImageCtrl.Height);
                ImageCtrl.DrawToBitmap(imgCtrlImg, ImageCtrl.ClientRectangle);

                using (Graphics g = Graphics.FromImage(bkImage))
                {
                    int targetLeft = ImageCtrl.Left;
                    int targetTop = ImageCtrl.Top;
                    g.DrawImage(backCtrlImg, new Point(0, 0));
                    g.DrawImage(imgCtrlImg, new Point(targetLeft, targetTop));
                }
                backCtrlImg.Dispose();
                imgCtrlImg.Dispose();

                return bkImage;
            }
            catch (Exception)
            {
                return null;
            }
        }

        internal override Dictionary<string, string> RecordOrgCtrlInfo()
        {
            // The dictionary is rebuilt on each call and keyed by the Name values from
            // setCtrlName; the node's own bounds are recorded last.
            this.CtrlOrgInfo = new Dictionary<string, string>();

            // Zoom sets the bounds in this order. ImageCtrl is anchored in BackCtrl, so it comes
            // after BackCtrl, or BackCtrl's resize would stretch it once more.
            if (BackCtrl != null)
                AddCtrlInfo(BackCtrl.Name, Util.GetCtrlInfoStr(BackCtrl));
            if (ImageCtrl != null)
                AddCtrlInfo(ImageCtrl.Name, Util.GetCtrlInfoStr(ImageCtrl));

            AddCtrlInfo(this.Name, Util.GetCtrlInfoStr(this));

            return CtrlOrgInfo;
        }

        /// <summary>
        /// Default cap on the displayed picture width, in pixels, copied into _imageMaxWidth by the
        /// constructor.
        /// </summary>
        private static int defImageMaxWidth = 600;

        /// <summary>
        /// Its PrintPage handler is attached in the constructor; nothing here starts printing.
        /// </summary>
        internal PrintDocument _printDoc;

        private void _printDoc_PrintPage(object sender, PrintPageEventArgs e)
        {
            // Prints the full stored image, not the shrunk control, from the page origin;
            // HasMorePages is left false, so one page is printed.
            e.Graphics.DrawImage(this.ImageCtrl.BackgroundImage, new Point(0, 0));
        }
    }
}
