/*
 * Builds a text node from an MMNodeModel, with a background control at the back, a wrapping label
 * that shows the text and a hidden multiline TextBox that takes over while editing. The label's
 * size sets the TextBox size and asks the page to refresh its layout, except while Zoom turns
 * TextBoxSizeChangEnable off. Mouse events on the label are re-raised on the background control
 * through reflection, so dragging and double-click still reach it. The content width is stored per
 * layout name, scaled by the page zoom and recorded under "MaxWidth" so Zoom can rescale it.
 * Folding flips IsFold, hides descendants, saves in the background and refreshes the layout.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Reflection;
using System.Windows.Forms;
using PririRo.Inner;

namespace PririRo.View
{
    /// <summary>
    /// 文本节点：NormalNodeBackLevel 为背景，ContentLabel 显示文字，TextBox 编辑文字
    /// </summary>
    internal class MMNormalNode : MMBaseNode
    {
        internal MMNormalNode(MMNodeModel nodeModel, MindNetPage parentPage, MMBaseNode parentNode)
            : base(nodeModel, parentPage, parentNode)
        {
            // Child controls are built before the mouse-down notice is created; DestoryNotice
            // releases that notice when the node is deleted.
            initInnerControl();
            _mouseDownNotice = new MouseDownNotice(this);
        }

        #region 成员属性

        internal string Id { get { return NodeModel.identifier; } }
        internal TextBox TextBox { get; set; }
        internal Label ContentLabel { get; set; }
        internal PictureBox AddNormalNodeBtn { get; set; }
        internal PictureBox AddNoteNodeBtn { get; set; }
        internal PictureBox ExpendButton { get; set; }
        internal PictureBox ChildMapReturnBtn { get; set; }
        internal PictureBox ChildMapSign { get; set; }

        //子导图的根节点显示返回父导图按钮
        internal bool HasChildMapReturnBtn
        {
            // True only for level 0 of a map whose MapModel has a sourceNodeModel.
            get { return Level == 0 && ParentPage.MapModel.sourceNodeModel != null; }
        }

        internal bool HasChildNode
        {
            get { return NodeModel.subNodeModels.Count > 0; }
        }

        private bool _containsChildMap;
        internal bool ContainsChildMap
        {
            get { return _containsChildMap; }
            // The setter also shows or hides ChildMapSign, so the sign must exist before the first
            // assignment.
            set { _containsChildMap = value; ChildMapSign.Visible = value; }
        }

        private bool _editing;
        internal bool Editing
        {
            get { return _editing; }
            set
            {
                _editing = value;
                // Entering edit copies the label text into the TextBox and puts it on top; leaving
                // edit writes the TextBox text to NodeModel.nodeString and the label.
                if (value)
                {
                    TextBox.Text = ContentLabel.Text;
                    TextBox.Show();
                    TextBox.BringToFront();
                    ContentLabel.Hide();
                }
                else
                {
                    NodeModel.nodeString = TextBox.Text;
                    ContentLabel.Text = TextBox.Text;
                    TextBox.Hide();
                    ContentLabel.Show();
                }
            }
        }

        /// <summary>
        /// While false, ContentLabel_SizeChanged returns at once, so the label can resize without
        /// touching the TextBox or the layout.
        /// </summary>
        internal bool TextBoxSizeChangEnable { get; set; }
        internal int TextBoxMinWidth { get; set; }

        private MouseDownNotice _mouseDownNotice;

        internal static string CtrlName_TextBox = "TextBox";
        internal static string CtrlName_ContentLabel = "ContentLabel";
        private static int defContentMaxWidth = 200;

        #endregion

        #region 初始化

        private void initInnerControl()
        {
            BackCtrl = new NormalNodeBackLevel();
            BackCtrl.Name = CtrlName_BackCtrl;
            BackCtrl.TargetNode = this;
            Controls.Add(BackCtrl);

            // A font on the model wins; otherwise a fixed family at the page's normal size. The
            // TextBox and the label share the same Font object.
            Font font = NodeModel.font ?? new Font("微软雅黑", ParentPage.LayoutHelper.NormalFontSize);
            // Left and Right map directly, and any other value becomes Center.
            HorizontalAlignment align = NodeModel.alignment == MMTextAlignment.Left ? HorizontalAlignment.Left
                : NodeModel.alignment == MMTextAlignment.Right ? HorizontalAlignment.Right : HorizontalAlignment.Center;

            TextBox = new TextBox { Name = CtrlName_TextBox, Multiline = true, BorderStyle = BorderStyle.None, Font = font, TextAlign = align, Visible = false };
            // The label follows each keystroke, so its SizeChanged keeps resizing the TextBox
            // while the user types.
            TextBox.TextChanged += (s, e) => ContentLabel.Text = TextBox.Text;
            ContentLabel = new WrapLabel { Name = CtrlName_ContentLabel, AutoSize = true, Font = font, Text = NodeModel.nodeString };
            // Runs only after ContentLabel exists, because it sets the label's MaximumSize.
            ApplyContentWidth();
            ContentLabel.SizeChanged += ContentLabel_SizeChanged;
            forwardMouseEvents(ContentLabel, BackCtrl);

            int btnSize = ParentPage.LayoutHelper.AddBtnSize;
            AddNormalNodeBtn = new PictureBox { Size = new Size(btnSize, btnSize), Visible = false };
            AddNoteNodeBtn = new PictureBox { Size = new Size(btnSize, btnSize), Visible = false };
            ExpendButton = new PictureBox { Size = new Size(btnSize, btnSize), Cursor = Cursors.Hand };
            ExpendButton.Paint += ExpendButton_Paint;
            ExpendButton.Click += ExpendButton_Click;
            MouseClick += MMNormalNode_MouseClick;

            int backBtnSize = ParentPage.LayoutHelper.BackBtnSize;
            ChildMapReturnBtn = new PictureBox { Size = new Size(backBtnSize * 2, backBtnSize), BackColor = Color.SteelBlue, Cursor = Cursors.Hand, Visible = false };
            Util.AddToolTip(ChildMapReturnBtn, "返回父导图");
            // Opens the map that owns the source node; this depends on sourceNodeModel being
            // non-null, the same condition HasChildMapReturnBtn checks.
            ChildMapReturnBtn.Click += (s, e) => ParentPage.Target.OpenMap(ParentPage.MapModel.sourceNodeModel.mapModel.identifier);
            ChildMapSign = new PictureBox { Size = new Size(backBtnSize, backBtnSize), BackColor = Color.Orange, Cursor = Cursors.Hand };
            Util.AddToolTip(ChildMapSign, "打开子导图");
            // Only the first child map is opened.
            ChildMapSign.Click += (s, e) => ParentPage.Target.OpenMap(NodeModel.contentMapModels[0].identifier);
            // Goes through the property, so the sign is hidden when contentMapModels is null or
            // empty.
            ContainsChildMap = NodeModel.contentMapModels != null && NodeModel.contentMapModels.Count > 0;

            // 文字控件与按钮盖在背景控件上，位置相对于节点
            Controls.AddRange(new Control[] { AddNormalNodeBtn, AddNoteNodeBtn, ExpendButton, ChildMapReturnBtn, ChildMapSign, ContentLabel, TextBox });
            // The background moves to the back of the z-order, so the label, the TextBox and the
            // buttons draw over it.
            BackCtrl.SendToBack();

            TextBoxMinWidth = 20;
            TextBoxSizeChangEnable = true;
            // Called directly to give the TextBox its first size from the label; the layout
            // refresh inside is skipped while the page has no RootNode.
            ContentLabel_SizeChanged(null, null);
        }

        /// <summary>
        /// 文字标签盖在背景上，鼠标事件转给背景控件处理（拖动、双击编辑、右键菜单）
        /// </summary>
        private static void forwardMouseEvents(Control from, Control to)
        {
            foreach (string name in new[] { "MouseDown", "MouseMove", "MouseUp", "MouseDoubleClick" })
            {
                // OnMouseDown and the other handlers are protected, so they are fetched by
                // reflection to be raised on another control.
                MethodInfo raise = typeof(Control).GetMethod("On" + name, BindingFlags.NonPublic | BindingFlags.Instance);
                MouseEventHandler handler = (s, e) =>
                {
                    // The point is moved from label space to target space: with the label at
                    // (30,10), the target at (0,0) and a click at (5,5), the target gets (35,15).
                    // The target's ContextMenu is copied so that a right-click on the label shows
                    // the same menu.
                    raise.Invoke(to, new object[] { new MouseEventArgs(e.Button, e.Clicks, e.X + from.Left - to.Left, e.Y + from.Top - to.Top, e.Delta) });
                    from.ContextMenu = to.ContextMenu;
                };
                // One handler is attached per event name, and each lambda captures its own raise
                // method.
                typeof(Control).GetEvent(name).AddEventHandler(from, handler);
            }
        }

        /// <summary>
        /// 文字超过 MaximumSize 的宽度时换行并增高（Mono 的自动大小只截断宽度，不换行）
        /// </summary>
        private class WrapLabel : Label
        {
            public override Size GetPreferredSize(Size proposedSize)
            {
                // When a maximum width is set and the proposal is unbounded or wider, the text is
                // measured at that width so it wraps and grows taller; with MaximumSize.Width 200
                // and a proposal of 0, it is measured at 200.
                if (MaximumSize.Width > 0 && (proposedSize.Width <= 0 || proposedSize.Width > MaximumSize.Width))
                {
                    proposedSize.Width = MaximumSize.Width;
                }
                return base.GetPreferredSize(proposedSize);
            }
        }

        #endregion

        #region 事件处理

        internal void ContentLabel_SizeChanged(object sender, EventArgs e)
        {
            if (!TextBoxSizeChangEnable) return;
            // The TextBox is never narrower than TextBoxMinWidth: a label 12 wide gives a TextBox
            // 20 wide, and the height follows the label.
            TextBox.Size = new Size(Math.Max(ContentLabel.Width, TextBoxMinWidth), ContentLabel.Height);
            if (ParentPage.RootNode != null) ParentPage.ReflushLayout();
        }

        /// <summary>
        /// 添加节点按钮在节点之后，上部被节点下方的按钮行盖住；点在那里时照按钮添加节点
        /// </summary>
        private void MMNormalNode_MouseClick(object sender, MouseEventArgs e)
        {
            AddNodeHelper helper = ParentPage.AddNodeHelper;
            // The click is converted from node coordinates to helper coordinates through screen
            // coordinates.
            Point p = helper.PointToClient(PointToScreen(e.Location));
            // Acts only when the helper is visible, belongs to this node and has a child control
            // under the point.
            if (!helper.Visible || helper.TatgetNode != this || helper.GetChildAtPoint(p) == null) return;
            // The left half of the helper adds a Label node and the right half adds a Normal node.
            CreateNewChildNode(p.X < helper.Width / 2 ? MMNodeType.Label : MMNodeType.Normal);
        }

        private void ExpendButton_Click(object sender, EventArgs e)
        {
            // Children are hidden or shown from the new IsFold, the button repaints its sign, the
            // model is saved off the UI thread and the page lays out again.
            IsFold = !IsFold;
            SetChildNodesVisible(!IsFold);
            ExpendButton.Invalidate();
            NodeModel.RunActionInBackgroundThread(() => NodeModel.SaveToDataBase());
            ParentPage.ReflushLayout();
        }

        private void ExpendButton_Paint(object sender, PaintEventArgs e)
        {
            // 折叠时显示 +，展开时显示 -
            Graphics g = e.Graphics;
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            // One pixel is taken off the width so the outline fits inside the control; a width of
            // 17 gives size 16 and mid 8, and the bar runs from 3 to 13.
            int size = ExpendButton.Width - 1, mid = size / 2;
            using (Pen pen = new Pen(Color.Gray))
            {
                g.FillEllipse(Brushes.White, 0, 0, size, size);
                g.DrawEllipse(pen, 0, 0, size, size);
                g.DrawLine(pen, 3, mid, size - 3, mid);
                // The vertical bar is drawn only when folded, turning the minus into a plus.
                if (IsFold) g.DrawLine(pen, mid, 3, mid, size - 3);
            }
        }

        #endregion

        #region 成员方法

        /// <summary>
        /// 文字宽度按布局分别保存，取当前布局的宽度（按当前缩放比例）
        /// </summary>
        internal void ApplyContentWidth()
        {
            int width;
            // Falls back to defContentMaxWidth (200) when there is no dictionary or no entry for
            // the current layout name.
            if (NodeModel.customContentWidth == null || !NodeModel.customContentWidth.TryGetValue(ParentPage.GetLayoutName(), out width))
            {
                width = defContentMaxWidth;
            }
            // Scaled by the zoom, so 200 at ZoomRatio 1.5 gives 300; a height of 0 leaves the
            // height unlimited.
            ContentLabel.MaximumSize = new Size((int)(width * ParentPage.ZoomRatio), 0);
            // Stores the unzoomed width as the first of five comma-separated fields, which Zoom
            // parses back.
            CtrlOrgInfo["MaxWidth"] = width + ",0,0,0,0";
        }

        internal void SetContentLablePos(HorizontalAlignment alignment)
        {
            // Centred in the TextBox by default: a left of 10, a TextBox width of 100 and a label
            // width of 60 give x = 30.
            int x = TextBox.Left + (TextBox.Width - ContentLabel.Width) / 2;
            if (alignment == HorizontalAlignment.Left) x = TextBox.Left;
            else if (alignment == HorizontalAlignment.Right) x = TextBox.Right - ContentLabel.Width;
            ContentLabel.Location = new Point(x, TextBox.Top);
        }

        internal void CreateNewChildNode(MMNodeType nodeType)
        {
            // 根节点的子节点为主题节点
            if (nodeType == MMNodeType.Normal && Level == 0) nodeType = MMNodeType.Main;
            MMNodeModel model = new MMNodeModel { nodeType = nodeType };
            model.InitTitleAndFont(ParentPage.LayoutHelper);
            AddSubNode(model, null);
            if (nodeType == MMNodeType.Label) MMTrackManager.RecordLabelNode();
            else MMTrackManager.RecordNormalNode();
        }

        internal string GetContent()
        {
            return TextBox.Text;
        }

        internal void SetNodeDefContent()
        {
            // A fresh model of the same type supplies the default title, and only its text is
            // copied.
            MMNodeModel model = new MMNodeModel { nodeType = NodeModel.nodeType };
            model.InitTitleAndFont(ParentPage.LayoutHelper);
            NodeModel.nodeString = model.nodeString;
            TextBox.Text = model.nodeString;
            ContentLabel.Text = model.nodeString;
            // 根节点的文字即导图名
            if (Level == 0) ParentPage.UpdateMapModelName(model.nodeString);
        }

        internal void SetChildNodesVisible(bool visible)
        {
            foreach (MMBaseNode sub in Childs)
            {
                sub.Visible = visible;
                MMNormalNode normal = sub as MMNormalNode;
                // A folded child passes false down, so its descendants stay hidden even when this
                // node shows its children.
                if (normal != null) normal.SetChildNodesVisible(visible && !normal.IsFold);
            }
        }

        internal void ShowAddNodeHelper()
        {
            ParentPage.ShowAddNodeHelper(this);
        }

        //拖动时显示的节点图像：背景加文字
        internal override Bitmap GetImage()
        {
            Bitmap img = BackCtrl.GetImage();
            // The label is drawn into the background bitmap at its offset from BackCtrl.
            ContentLabel.DrawToBitmap(img, new Rectangle(ContentLabel.Left - BackCtrl.Left, ContentLabel.Top - BackCtrl.Top, ContentLabel.Width, ContentLabel.Height));
            return img;
        }

        internal override Dictionary<string, string> RecordOrgCtrlInfo()
        {
            base.RecordOrgCtrlInfo();
            AddCtrlInfo(TextBox.Name, Util.GetCtrlInfoStr(TextBox));
            AddCtrlInfo(ContentLabel.Name, Util.GetCtrlInfoStr(ContentLabel));
            // Records the label's current MaximumSize width, which already includes any zoom
            // applied so far.
            AddCtrlInfo("MaxWidth", ContentLabel.MaximumSize.Width + ",0,0,0,0");
            return CtrlOrgInfo;
        }

        internal override void Zoom(double ratio)
        {
            // Switched off so that resizing during scaling starts no TextBox resizes or layout
            // refreshes; it is switched on again after base.Zoom.
            TextBoxSizeChangEnable = false;
            string maxWidth;
            if (CtrlOrgInfo.TryGetValue("MaxWidth", out maxWidth))
            {
                // The first field is parsed with invariant culture and scaled, so "200,0,0,0,0" at
                // ratio 0.5 gives a maximum width of 100.
                ContentLabel.MaximumSize = new Size((int)(double.Parse(maxWidth.Split(',')[0], CultureInfo.InvariantCulture) * ratio), 0);
            }
            base.Zoom(ratio);
            TextBoxSizeChangEnable = true;
        }

        /// <summary>
        /// 删除节点时注销鼠标按下通知
        /// </summary>
        internal void DestoryNotice()
        {
            _mouseDownNotice.Destory();
        }

        #endregion
    }
}
