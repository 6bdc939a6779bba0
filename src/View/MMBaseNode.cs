using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using PririRo.Inner;

namespace PririRo.View
{
    /// <summary>
    /// 节点控件基类：放在页面的画布上，由布局类摆放；子节点顺序与节点模型一致
    /// </summary>
    internal class MMBaseNode : Panel
    {
        internal MMBaseNode(MMNodeModel nodeModel, MindNetPage parentPage, MMBaseNode parentNode)
        {
            NodeModel = nodeModel;
            ParentPage = parentPage;
            ParentNode = parentNode;
            Type = nodeModel.nodeType;
            Level = parentNode == null ? 0 : parentNode.Level + 1;
            _isFold = nodeModel.hideSubNode;
            CtrlOrgInfo = new Dictionary<string, string>();
            layoutPosiUtil = new LayoutPostionUtil();
            nodeModel.NodeControl = this;
            Name = CtrlName_Node;

            Visible = !IsHiddenByFold();
            parentPage.PictureBox.Controls.Add(this);
        }

        #region 成员属性

        internal static string CtrlName_Node = "Node";
        internal static string CtrlName_BackCtrl = "BackCtrl";

        internal MMNodeModel NodeModel { get; set; }
        internal MindNetPage ParentPage { get; set; }
        internal MMBaseNode ParentNode { get; set; }

        //子节点，顺序取自节点模型
        internal List<MMBaseNode> Childs { get { return getNodeCtrls(NodeModel.subNodeModels); } }
        internal List<MMBaseNode> LeftChilds { get { return getNodeCtrls(NodeModel.leftNodeModels); } }
        internal List<MMBaseNode> RightChilds { get { return getNodeCtrls(NodeModel.rightNodeModels); } }

        internal MMBaseNodeBackLevel BackCtrl { get; set; }
        internal LayoutPostionUtil layoutPosiUtil { get; set; }
        internal MMNodeType Type { get; set; }
        internal int Level { get; set; }

        private bool _isFold;
        internal bool IsFold
        {
            get { return _isFold; }
            set { _isFold = value; NodeModel.hideSubNode = value; }
        }

        internal bool IsOnMove { get; set; }

        private bool _hasChangeIndex;
        internal bool HasChangeIndex
        {
            get { return _hasChangeIndex; }
            set
            {
                // 文本节点拖动排序结束时登记撤销（图片节点由 MMImageNode 自己登记）
                if (!value && _hasChangeIndex && this is MMNormalNode && ParentNode == _moveSrcParent) registerMoveUndo();
                _hasChangeIndex = value;
            }
        }

        //拖动排序开始前的父节点和位置
        private MMBaseNode _moveSrcParent;
        private MMNodeIndex _moveSrcIndex;

        //连到子节点的线的起点（节点底部中间）
        internal Point ConnectLineStartPoint
        {
            get { return new Point(Left + Width / 2, Bottom); }
        }

        //从父节点连来的线的终点（节点主体顶部中间）
        internal Point ConnectLineEndPoint
        {
            get { return new Point(Left + BackCtrl.Left + BackCtrl.Width / 2, Top + BackCtrl.Top); }
        }

        //缩放前控件的位置、大小、字号
        internal Dictionary<string, string> CtrlOrgInfo { get; set; }

        //复制的节点，粘贴时使用
        internal static MMNodeModel CopiedNodeModel;

        //移除节点前记录的原父节点和位置，添加到新父节点时用于撤销
        private MMBaseNode _removedFromNode;
        private MMNodeIndex _removedIndex;

        #endregion

        #region 成员方法

        // 拖动时节点被隐藏，而 Mono 隐藏持有鼠标捕获的控件会丢掉捕获，之后的移动和松开都收不到；
        // 此时只清空节点的显示区域，节点仍然可见并保持捕获，再次显示时恢复
        private bool _hiddenOnMove;
        protected override void SetVisibleCore(bool value)
        {
            if (!value && Visible && hasCapture(this))
            {
                _hiddenOnMove = true;
                Region = new Region(Rectangle.Empty);
                return;
            }
            if (value && _hiddenOnMove)
            {
                _hiddenOnMove = false;
                Region = null;
            }
            base.SetVisibleCore(value);
        }

        private static bool hasCapture(Control control)
        {
            if (control.Capture) return true;
            foreach (Control child in control.Controls)
            {
                if (hasCapture(child)) return true;
            }
            return false;
        }

        private static List<MMBaseNode> getNodeCtrls(List<MMBaseNodeModel> models)
        {
            return models.Select(m => ((MMNodeModel)m).NodeControl).Where(c => c != null).ToList();
        }

        internal Pen GetPen(Color lineColor)
        {
            float width = (float)Math.Max(1, (Level == 1 ? 2 : 1) * ParentPage.ZoomRatio);
            return new Pen(lineColor, width);
        }

        //node 是否是当前节点的子节点
        internal bool IsPaternity(MMBaseNode node)
        {
            return node.ParentNode == this;
        }

        internal void AddChildNode(MMBaseNode node)
        {
            MMBaseNode oldParent = node._removedFromNode ?? node.ParentNode;
            // 拖动中先在原父节点下调整过顺序时，撤销回到拖动开始前的位置
            MMNodeIndex oldIndex = node._hasChangeIndex ? node._moveSrcIndex : node._removedIndex ?? node.GetNodeIndex();
            node._removedFromNode = null;
            node._removedIndex = null;
            MMNodeModel nodeModel = node.NodeModel, newParentModel = NodeModel, oldParentModel = oldParent.NodeModel;
            ParentPage.UndoMG.RunAndRegisterUndoAction(
                () => nodeModel.NodeControl.ChangeParent(newParentModel.NodeControl, null),
                () => nodeModel.NodeControl.ChangeParent(oldParentModel.NodeControl, oldIndex));
        }

        internal void RemoveChildNode(string id)
        {
            MMBaseNode node = Childs.FirstOrDefault(c => c.NodeModel.identifier == id);
            if (node == null) return;
            node._removedFromNode = this;
            node._removedIndex = node.GetNodeIndex();
            NodeModel.RemoveSubModel(node.NodeModel);
        }

        internal void ReflushNodeSize()
        {
            LayoutHelper layout = ParentPage.LayoutHelper;
            if (this is MMNormalNode)
            {
                int left = layout.NormalLabelLeftGap, top = layout.NormalLabelTopGap;
                if (Type == MMNodeType.Root)
                {
                    left = layout.RootLabelLeftGap;
                    top = layout.RootLabelTopGap;
                }
                else if (Type == MMNodeType.Main)
                {
                    left = layout.MainLabelLeftGap;
                    top = layout.MainLabelTopGap;
                }
                BackCtrl.Padding = new Padding(left, top, left, top);
            }
            Size size = layout.GetNodeSize(this);
            if (size != Size.Empty) Size = size;
        }

        internal MMNodeIndex GetNodeIndex()
        {
            if (ParentNode == null) return new MMNodeIndex(-1, -1, -1);
            return new MMNodeIndex(ParentNode.LeftChilds.IndexOf(this), ParentNode.RightChilds.IndexOf(this), ParentNode.Childs.IndexOf(this));
        }

        internal void MoveToParentNode(MMBaseNode parentNode, MMNodeIndex nodeIndex)
        {
            if (!_hasChangeIndex)
            {
                _moveSrcParent = ParentNode;
                _moveSrcIndex = GetNodeIndex();
            }
            // 横向布局只给出总序号，节点留在原来的一侧（与竖向布局相同）
            if (nodeIndex.LeftIndex < 0 && nodeIndex.RightIndex < 0)
            {
                MMNodeIndex current = GetNodeIndex();
                nodeIndex = new MMNodeIndex(current.LeftIndex, current.RightIndex, nodeIndex.TotalIndex);
            }
            NodeModel.MoveToParentModel(parentNode.NodeModel, nodeIndex, parentNode != ParentNode);
            setParentNode(parentNode);
            HasChangeIndex = true;
        }

        private void registerMoveUndo()
        {
            MMNodeModel model = NodeModel;
            MMNodeIndex srcIndex = _moveSrcIndex, crtIndex = GetNodeIndex();
            ParentPage.UndoMG.RunAndRegisterUndoAction(
                () => model.NodeControl.moveAmongSiblings(crtIndex),
                () => model.NodeControl.moveAmongSiblings(srcIndex));
        }

        private void moveAmongSiblings(MMNodeIndex nodeIndex)
        {
            if (GetNodeIndex().EqualsTo(nodeIndex)) return;
            NodeModel.MoveToParentModel(ParentNode.NodeModel, nodeIndex, true);
            ParentPage.ReflushLayout();
        }

        internal void ChangeParent(MMBaseNode newParentNode, MMNodeIndex nodeIndex)
        {
            newParentNode.NodeModel.AddSubModel(NodeModel, nodeIndex);
            setParentNode(newParentNode);
            newParentNode.IsFold = false;
            ParentPage.SetNodeVisible(newParentNode);
            ParentPage.ReflushNodeSkins();
        }

        private void setParentNode(MMBaseNode parentNode)
        {
            ParentNode = parentNode;
            setLevel(parentNode.Level + 1);
        }

        private void setLevel(int level)
        {
            Level = level;
            foreach (MMBaseNode sub in Childs) sub.setLevel(level + 1);
        }

        /// <summary>
        /// 页面上某点处的节点（拖动时的目标节点），不含自身及其子孙
        /// </summary>
        internal MMBaseNode SelectMoveTargetNode(Point point)
        {
            return ParentPage.GetAllNodes().FirstOrDefault(n => n.Visible && !n.IsOnMove && n.Bounds.Contains(point) && !isAncestor(n));
        }

        //被折叠的祖先节点下的节点不显示
        internal bool IsHiddenByFold()
        {
            for (MMBaseNode p = ParentNode; p != null; p = p.ParentNode)
            {
                if (p.IsFold) return true;
            }
            return false;
        }

        private bool isAncestor(MMBaseNode node)
        {
            for (MMBaseNode p = node; p != null; p = p.ParentNode)
            {
                if (p == this) return true;
            }
            return false;
        }

        internal void ShowMouseClickBorder()
        {
            ParentPage.SelectedNode = this;
            ParentPage.SendMouseDownNotice();
        }

        internal ContextMenu CreateMenu()
        {
            ContextMenu menu = new ContextMenu();
            MMNormalNode normalNode = this as MMNormalNode;
            bool canAdd = normalNode != null && Type != MMNodeType.Label;
            menu.MenuItems.Add(new MenuItem("添加子节点", (s, e) => normalNode.CreateNewChildNode(MMNodeType.Normal)) { Enabled = canAdd });
            menu.MenuItems.Add(new MenuItem("添加标注", (s, e) => normalNode.CreateNewChildNode(MMNodeType.Label)) { Enabled = canAdd });
            menu.MenuItems.Add(new MenuItem("插入图片", (s, e) =>
            {
                OpenFileDialog dialog = new OpenFileDialog { Filter = "图片|*.png;*.jpg;*.jpeg;*.bmp;*.gif" };
                if (dialog.ShowDialog() == DialogResult.OK) InsertImage(dialog.FileName);
            }) { Enabled = canAdd });
            menu.MenuItems.Add("-");
            menu.MenuItems.Add(new MenuItem("复制", (s, e) => CopiedNodeModel = NodeModel) { Enabled = Level != 0 });
            menu.MenuItems.Add(new MenuItem("粘贴", (s, e) => PasteNode()) { Enabled = canAdd && CopiedNodeModel != null });
            menu.MenuItems.Add("-");
            menu.MenuItems.Add(new MenuItem("新建子导图", (s, e) => ParentPage.Target.CreateChildMap(normalNode)) { Enabled = normalNode != null && ParentPage.Target != null });
            menu.MenuItems.Add(new MenuItem("删除", (s, e) => DeleteNode()) { Enabled = Level != 0 });
            MMImageNode imageNode = this as MMImageNode;
            if (imageNode != null)
            {
                menu.MenuItems.Add("-");
                menu.MenuItems.Add("预览图片", (s, e) => imageNode.ToPreView());
                menu.MenuItems.Add("打印图片", (s, e) =>
                {
                    PrintDialog dialog = new PrintDialog { Document = imageNode._printDoc };
                    if (dialog.ShowDialog() == DialogResult.OK) imageNode._printDoc.Print();
                });
            }
            return menu;
        }

        /// <summary>
        /// 添加子节点模型并创建控件，可撤销
        /// </summary>
        internal void AddSubNode(MMNodeModel subModel, MMNodeIndex nodeIndex)
        {
            MindNetPage page = ParentPage;
            MMNodeModel parentModel = NodeModel;
            page.UndoMG.RunAndRegisterUndoAction(
                () => page.InsertNodeModel(parentModel, subModel, nodeIndex),
                () => page.DeleteNodeModel(subModel));
        }

        internal void DeleteNode()
        {
            MindNetPage page = ParentPage;
            MMNodeModel model = NodeModel, parentModel = (MMNodeModel)NodeModel.parentNodeModel;
            MMNodeIndex index = GetNodeIndex();
            page.UndoMG.RunAndRegisterUndoAction(
                () => page.DeleteNodeModel(model),
                () => page.InsertNodeModel(parentModel, model, index));
        }

        internal void PasteNode()
        {
            string prefix = "copy" + DateTime.Now.Ticks + "_";
            AddSubNode(MMNodeModel.CopyNodeModel(CopiedNodeModel, prefix, false), null);
        }

        /// <summary>
        /// 从文件插入图片子节点，图片保存为节点的图片文件
        /// </summary>
        internal void InsertImage(string fileName)
        {
            MMNodeModel model = new MMNodeModel { nodeType = MMNodeType.Image };
            // 由图片节点读入文件：不是图片时它提示用户并抛出异常，不添加节点
            MMImageNode loader = new MMImageNode(model, ParentPage, this);
            try
            {
                loader.LoadImage(fileName);
            }
            catch (Exception)
            {
                return;
            }
            finally
            {
                model.NodeControl = null;
                ParentPage.PictureBox.Controls.Remove(loader);
                loader.Dispose();
            }
            model.contentImage.Save(Util.CreateImageResPath(model.identifier));
            AddSubNode(model, null);
        }

        internal void AddCtrlInfo(string ctrlName, string info)
        {
            // 缩放状态下记录的尺寸换算回原始比例
            double ratio = ParentPage.ZoomRatio;
            if (ratio != 1)
            {
                info = string.Join(",", info.Split(',').Select(v => (double.Parse(v, CultureInfo.InvariantCulture) / ratio).ToString(CultureInfo.InvariantCulture)));
            }
            CtrlOrgInfo[ctrlName] = info;
        }

        internal virtual Bitmap GetImage()
        {
            return BackCtrl.GetImage();
        }

        internal virtual Dictionary<string, string> RecordOrgCtrlInfo()
        {
            CtrlOrgInfo = new Dictionary<string, string>();
            AddCtrlInfo(BackCtrl.Name, Util.GetCtrlInfoStr(BackCtrl));
            AddCtrlInfo(Name, Util.GetCtrlInfoStr(this));
            return CtrlOrgInfo;
        }

        /// <summary>
        /// 按缩放比例从 CtrlOrgInfo 恢复控件的位置、大小、字号
        /// </summary>
        internal virtual void Zoom(double ratio)
        {
            foreach (KeyValuePair<string, string> info in CtrlOrgInfo)
            {
                Control ctrl = info.Key == Name ? this : Controls.Find(info.Key, true).FirstOrDefault();
                if (ctrl == null) continue;
                double[] v = info.Value.Split(',').Select(s => double.Parse(s, CultureInfo.InvariantCulture)).ToArray();
                ctrl.Bounds = new Rectangle((int)(v[0] * ratio), (int)(v[1] * ratio), (int)(v[2] * ratio), (int)(v[3] * ratio));
                ctrl.Font = new Font(ctrl.Font.FontFamily, (float)(v[4] * ratio), ctrl.Font.Style);
            }
        }

        #endregion
    }
}
