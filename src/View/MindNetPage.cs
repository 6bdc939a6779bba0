/*
 * Shows one map as a scrolling Panel holding one MMPictureBox canvas, on which node controls are
 * placed and connection lines are drawn. The constructor builds the node control tree from the
 * map's root node model, lays it out and records each node's unzoomed control info for later
 * zooming. The LayoutHelper and skin come from the map through loadSkin, and ApplySkin reloads
 * them after a style change. ReflushLayout is the common endpoint: inserting, deleting, unfolding,
 * zooming and resizing all end there, where the canvas is resized and invalidated so lines are
 * redrawn. While nodes are dragged, the lines are frozen into a bitmap until
 * ClearDrawConnectPathImage.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using PririRo.Common;
using PririRo.Inner;

namespace PririRo.View
{
    /// <summary>
    /// 导图页面：画布 PictureBox 上放置节点控件并绘制连线
    /// </summary>
    internal class MindNetPage : Panel
    {
        /// <summary>
        /// Creation order matters. The canvas and helpers must exist before loadSkin colours the
        /// canvas and before ReflushLayout reads AddNodeHelper. Original control info is recorded
        /// last, after the first layout at ratio 1.
        /// </summary>
        internal MindNetPage(MindNet target, MMMapModel mapModel)
        {
            Target = target;
            MapModel = mapModel;
            AutoScroll = true;
            ZoomRatio = 1;
            UndoMG = new MMUndoManager();

            PictureBox = new MMPictureBox();
            PictureBox.TargetPage = this;
            PictureBox.Location = new Point(0, 0);
            // A mouse press on the canvas notifies nodes through SendMouseDownNotice. Mouse
            // movement over the canvas hides the add-node button.
            PictureBox.MouseDown += (s, e) => SendMouseDownNotice();
            PictureBox.MouseMove += (s, e) => HideAddNodeHelper();
            Controls.Add(PictureBox);

            MoveHelper = new NodeMoveHelpControl(PictureBox);
            _moveTipLable = new NodeMoveTipLable(PictureBox);
            AddNodeHelper = new AddNodeHelper(PictureBox);
            _mouseDownNotifier = new Notifier(this);

            loadSkin();
            RootNode = CreateNodeCtrl(mapModel.rootNodeModel, null);
            ReflushLayout();
            ReflushPageCtrlOrgInfo();
        }

        #region 成员属性

        internal static int defLeftMargin = 0;
        internal MMMapModel MapModel { get; private set; }
        internal MMPictureBox PictureBox { get; set; }
        /// <summary>
        /// Set by ReflushLayout to the canvas width before nodes are placed.
        /// </summary>
        internal int MainPageWidth { get; set; }
        internal MindNet Target { get; set; }
        internal MindNetPage ParentPage { get; set; }
        internal MMBaseNode RootNode { get; set; }
        internal LayoutHelper LayoutHelper { get; set; }
        internal NodeMoveHelpControl MoveHelper { get; set; }
        internal AddNodeHelper AddNodeHelper { get; set; }
        internal MMUndoManager UndoMG { get; set; }
        internal bool IsOnMoveNode { get; set; }
        /// <summary>
        /// Starts at 1; Zoom stores the absolute ratio, not a step.
        /// </summary>
        internal double ZoomRatio { get; set; }

        private MMSkinModel _skin;
        private NodeMoveTipLable _moveTipLable;
        private Notifier _mouseDownNotifier;
        /// <summary>
        /// Holds the frozen line image during a drag; null otherwise.
        /// </summary>
        private Bitmap _connectPathImage;

        //鼠标点击选中的节点
        private MMBaseNode _selectedNode;
        internal MMBaseNode SelectedNode
        {
            get { return _selectedNode; }
            set
            {
                // Clears the old node's click border unless it is the same node or already
                // disposed. Setting null only clears the border.
                if (_selectedNode != null && _selectedNode != value && !_selectedNode.IsDisposed)
                    _selectedNode.BackCtrl.ShowMouseClickBorder(false);
                _selectedNode = value;
                if (value != null) value.BackCtrl.ShowMouseClickBorder(true);
            }
        }

        #endregion

        #region 节点

        /// <summary>
        /// 按节点模型创建节点控件及其子节点控件
        /// </summary>
        internal MMBaseNode CreateNodeCtrl(MMNodeModel model, MMBaseNode parentNode)
        {
            MMBaseNode node;
            // Image nodes get no skin colours, while normal nodes are coloured at creation.
            // Children are created recursively with this node as their parent.
            if (model.nodeType == MMNodeType.Image)
            {
                node = new MMImageNode(model, this, parentNode);
            }
            else
            {
                node = new MMNormalNode(model, this, parentNode);
                applyNodeSkin((MMNormalNode)node);
            }
            foreach (MMNodeModel sub in model.subNodeModels)
            {
                CreateNodeCtrl(sub, node);
            }
            return node;
        }

        internal List<MMBaseNode> GetAllNodes()
        {
            List<MMBaseNode> list = new List<MMBaseNode>();
            // Preorder list starting at the root node; empty when RootNode is null.
            addNodes(RootNode, list);
            return list;
        }

        private static void addNodes(MMBaseNode node, List<MMBaseNode> list)
        {
            if (node == null) return;
            list.Add(node);
            foreach (MMBaseNode sub in node.Childs) addNodes(sub, list);
        }

        internal void SetNodeVisible(MMBaseNode node)
        {
            MMNormalNode normal = node as MMNormalNode;
            // Children show only when this node is unfolded and no folded ancestor hides it.
            // Non-normal nodes are ignored.
            if (normal != null) normal.SetChildNodesVisible(!node.IsFold && !node.IsHiddenByFold());
        }

        /// <summary>
        /// 添加子节点模型（保存）并显示
        /// </summary>
        internal void InsertNodeModel(MMNodeModel parentModel, MMNodeModel model, MMNodeIndex nodeIndex)
        {
            // The model is added first, because the new control is created from it under the
            // parent model's NodeControl.
            parentModel.AddSubModel(model, nodeIndex);
            MMBaseNode parentNode = parentModel.NodeControl;
            // 新节点按原始大小创建并记录，再缩放到当前比例；其他节点的记录不变
            double ratio = ZoomRatio;
            // Example at ratio 1.5: the new nodes are created and laid out at ratio 1, their
            // original info is recorded at that size, and then they are zoomed to 1.5. The
            // recorded info of existing nodes is left as it was.
            ZoomRatio = 1;
            List<MMBaseNode> added = new List<MMBaseNode>();
            addNodes(CreateNodeCtrl(model, parentNode), added);
            // Unfolds the parent so the new child is visible.
            parentNode.IsFold = false;
            SetNodeVisible(parentNode);
            ReflushLayout();
            foreach (MMBaseNode node in added) node.RecordOrgCtrlInfo();
            ZoomRatio = ratio;
            // At ratio 1 the second layout is skipped because nothing was rescaled.
            if (ratio != 1)
            {
                foreach (MMBaseNode node in added) node.Zoom(ratio);
                ReflushLayout();
            }
        }

        /// <summary>
        /// 删除节点模型及其子导图，并移除控件
        /// </summary>
        internal void DeleteNodeModel(MMNodeModel model)
        {
            // Child maps are collected before the model is deleted. RemoveMaps closes their pages
            // and drops them from the workspace.
            List<MMBaseMapModel> maps = model.GetAllChildMapModels();
            if (maps.Count > 0) Target.RemoveMaps(maps);
            // 等待后台的保存完成，避免删除后又被写回
            MMBaseNodeModel.WaitBackgroundActions();
            MMNodeModel.Delete((MMNodeModel)model.parentNodeModel, model);
            // Controls are removed after the model is deleted, using the model's NodeControl
            // reference.
            removeNodeCtrl(model.NodeControl);
            ReflushLayout();
        }

        private void removeNodeCtrl(MMBaseNode node)
        {
            // Removes children first. Selection and the add-node target are cleared when they
            // point at a removed node, and NodeControl is nulled so the model no longer refers to
            // a disposed control.
            foreach (MMNodeModel sub in node.NodeModel.subNodeModels)
            {
                if (sub.NodeControl != null) removeNodeCtrl(sub.NodeControl);
            }
            if (node is MMNormalNode) ((MMNormalNode)node).DestoryNotice();
            if (_selectedNode == node) _selectedNode = null;
            if (AddNodeHelper.TatgetNode == node) HideAddNodeHelper();
            node.NodeModel.NodeControl = null;
            PictureBox.Controls.Remove(node);
            node.Dispose();
        }

        internal void SelectNode(string nodeIdentifier)
        {
            // An unknown id changes nothing. Folded ancestors are opened and laid out before
            // scrolling, so the node has its final position.
            MMBaseNode node = GetAllNodes().FirstOrDefault(n => n.NodeModel.identifier == nodeIdentifier);
            if (node == null) return;
            for (MMBaseNode p = node.ParentNode; p != null; p = p.ParentNode)
            {
                if (p.IsFold)
                {
                    p.IsFold = false;
                    SetNodeVisible(p);
                }
            }
            ReflushLayout();
            ScrollControlIntoView(node);
            SelectedNode = node;
        }

        #endregion

        #region 布局与皮肤

        /// <summary>
        /// 导图的布局或皮肤改变后，换用对应的 LayoutHelper 和皮肤并重新布局
        /// </summary>
        internal void ApplySkin()
        {
            loadSkin();
            // Content widths are reapplied before the nodes are recoloured and laid out again.
            foreach (MMNormalNode node in GetAllNodes().OfType<MMNormalNode>()) node.ApplyContentWidth();
            ReflushNodeSkins();
        }

        private void loadSkin()
        {
            LayoutHelper = MMMapModel.GetLayoutHelper(MapModel.layoutType);
            _skin = MMSkinManager.GetSkinModel(MapModel);
            BackColor = _skin.pageBackColor;
            PictureBox.BackColor = _skin.pageBackColor;
        }

        /// <summary>
        /// 按节点现在的类型重新着色并布局（节点换了父节点之后）
        /// </summary>
        internal void ReflushNodeSkins()
        {
            foreach (MMNormalNode node in GetAllNodes().OfType<MMNormalNode>()) applyNodeSkin(node);
            ReflushLayout();
        }

        //节点自己的颜色优先于皮肤颜色
        private void applyNodeSkin(MMNormalNode node)
        {
            MMNodeModel model = node.NodeModel;
            // Root and Main nodes use their own skin colours; any other type uses the normal
            // colours. A colour set on the model wins unless it is Color.Empty.
            Color content = node.Type == MMNodeType.Root ? _skin.rootContentColor : node.Type == MMNodeType.Main ? _skin.mainContentColor : _skin.normalContentColor;
            Color border = node.Type == MMNodeType.Root ? _skin.rootBorderColor : node.Type == MMNodeType.Main ? _skin.mainBorderColor : _skin.normalBorderColor;
            Color text = node.Type == MMNodeType.Root ? _skin.rootTextColor : node.Type == MMNodeType.Main ? _skin.mainTextColor : _skin.normalTextColor;
            node.BackCtrl.SetBackgroundColor(model.contentColor != Color.Empty ? model.contentColor : content);
            node.BackCtrl.SetBorderColor(model.borderColor != Color.Empty ? model.borderColor : border);
            node.TextBox.ForeColor = node.ContentLabel.ForeColor = model.textColor != Color.Empty ? model.textColor : text;
        }

        internal void ReflushLayout()
        {
            // Does nothing until the root control exists.
            if (RootNode == null) return;
            foreach (MMBaseNode node in GetAllNodes())
            {
                MMNormalNode normal = node as MMNormalNode;
                if (normal != null)
                {
                    // Button visibility, node size and inner layout are refreshed for every node
                    // before the total size is measured.
                    normal.ExpendButton.Visible = normal.HasChildNode;
                    normal.ChildMapReturnBtn.Visible = normal.HasChildMapReturnBtn;
                }
                node.ReflushNodeSize();
                LayoutHelper.ReflushNodeInnerLayout(node);
            }
            Size total = LayoutHelper.GetTotalNeedsSizeForNode(RootNode);
            // The canvas is at least the client size. Example: client 800x600, total 1000x400,
            // left and right margins 20, top margin 30 gives width 1040 and height 600. After
            // placing nodes, the canvas grows further if the fit rectangle reaches past it.
            int width = Math.Max(ClientSize.Width, total.Width + LayoutHelper.LeftMargin + LayoutHelper.RightMargin);
            int height = Math.Max(ClientSize.Height, total.Height + 2 * LayoutHelper.TopMargin);
            MainPageWidth = width;
            PictureBox.Size = new Size(width, height);
            LayoutHelper.LayoutNodeAndSubnodes(RootNode, new Point(0, 0), false);
            Rectangle rect = LayoutHelper.GetFitMapRectangle(RootNode);
            PictureBox.Size = new Size(Math.Max(width, rect.Right), Math.Max(height, rect.Bottom));
            // 添加节点按钮跟随节点的新位置
            if (AddNodeHelper.Visible) AddNodeHelper.InitInnerLayout();
            PictureBox.Invalidate();
        }

        internal void ReflushPartLayout(MMBaseNode node)
        {
            ReflushLayout();
        }

        protected override void OnResize(EventArgs eventargs)
        {
            base.OnResize(eventargs);
            // A resized page is laid out again so the canvas still covers the client area.
            ReflushLayout();
        }

        #endregion

        #region 连线

        internal void DrawConnectPaths()
        {
            PictureBox.Invalidate();
        }

        internal void DrawConnectPaths(Graphics g)
        {
            if (RootNode == null) return;
            // Lines use the skin's line colour and the map's line type.
            LayoutHelper.DrawConnetPath(RootNode, _skin.lineColor, g, MapModel.lineType);
        }

        /// <summary>
        /// 拖动调整节点时，连线以截图显示，不再实时重绘
        /// </summary>
        internal void SetDrawConnectPathImage()
        {
            // A second call keeps the first image.
            if (_connectPathImage != null) return;
            // The image matches the canvas size at the moment the drag starts.
            _connectPathImage = new Bitmap(PictureBox.Width, PictureBox.Height);
            using (Graphics g = Graphics.FromImage(_connectPathImage))
            {
                g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
                DrawConnectPaths(g);
            }
            PictureBox.CanReDraw = false;
            PictureBox.BackgroundImage = _connectPathImage;
        }

        internal void ClearDrawConnectPathImage()
        {
            PictureBox.BackgroundImage = null;
            PictureBox.CanReDraw = true;
            // Restores live line drawing, releases the bitmap, and invalidates so the lines are
            // redrawn.
            if (_connectPathImage != null) _connectPathImage.Dispose();
            _connectPathImage = null;
            PictureBox.Invalidate();
        }

        #endregion

        #region 缩放

        internal void ReflushPageCtrlOrgInfo()
        {
            // Records the current control info of every node as its original. The constructor
            // calls it right after the first layout at ratio 1.
            foreach (MMBaseNode node in GetAllNodes()) node.RecordOrgCtrlInfo();
        }

        internal void Zoom(double ratio)
        {
            ZoomRatio = ratio;
            // Every node receives the absolute ratio, then the page is laid out again.
            foreach (MMBaseNode node in GetAllNodes()) node.Zoom(ratio);
            ReflushLayout();
        }

        #endregion

        #region 拖动与提示

        internal void InitNodeMoveHelper(MMBaseNode node)
        {
            // Hides the add-node button and places the drag image over the node.
            HideAddNodeHelper();
            MoveHelper.SetImage(node.GetImage());
            MoveHelper.Location = node.Location;
        }

        internal void HideNodeMoveHelper()
        {
            MoveHelper.Hide();
        }

        internal void ShowNodeMoveTipLable(MMBaseNode targetNode)
        {
            // Centres the tip above the target. Example: a node at left 100, top 200, width 80 and
            // a tip of 40x20 gives location (120, 180).
            _moveTipLable.Location = new Point(targetNode.Left + (targetNode.Width - _moveTipLable.Width) / 2, targetNode.Top - _moveTipLable.Height);
            _moveTipLable.Show();
            _moveTipLable.BringToFront();
        }

        internal void HideNodeMoveTipLable()
        {
            _moveTipLable.Hide();
        }

        /// <summary>
        /// 鼠标经过节点时显示添加节点按钮：放在画布上、节点之后，按钮露在节点下方
        /// </summary>
        internal void ShowAddNodeHelper(MMNormalNode node)
        {
            // No add-node button while a node is being moved, while this node is being edited, or
            // for Label nodes.
            if (IsOnMoveNode || node.Editing || node.Type == MMNodeType.Label) return;
            // Resets only when the target changes or the button is hidden, so repeated hovers over
            // the same node do nothing. SendToBack keeps the button behind the node controls.
            if (AddNodeHelper.TatgetNode != node || !AddNodeHelper.Visible)
            {
                HideAddNodeHelper();
                AddNodeHelper.TatgetNode = node;
                AddNodeHelper.SendToBack();
                node.BackCtrl.ShowMouseHoverBorder(true);
                AddNodeHelper.Show();
            }
        }

        internal void HideAddNodeHelper()
        {
            MMNormalNode node = AddNodeHelper.TatgetNode;
            // The hover border of a disposed target is not touched.
            if (node != null && !node.IsDisposed) node.BackCtrl.ShowMouseHoverBorder(false);
            AddNodeHelper.Hide();
        }

        /// <summary>
        /// 鼠标按下通知各节点（结束文字编辑并保存）
        /// </summary>
        internal void SendMouseDownNotice()
        {
            _mouseDownNotifier.Send(NotifierSendType.MouseDown);
        }

        internal void UpdateMapModelName(string name)
        {
            // Saves the new name, then updates the window's tab and tree text.
            MapModel.name = name;
            MapModel.SaveToDataBase();
            if (Target != null) Target.UpdateMapName(MapModel);
        }

        internal string GetLayoutName()
        {
            return MapModel.layoutType.ToString();
        }

        #endregion
    }
}
