/*
 * Keeps a WinForms TreeView of mind maps in step with two dictionaries keyed by map identifier,
 * one from identifier to TreeNode and one from identifier to map model. AddNewNode builds a node,
 * hangs it under its parent's node (found through the node table) or at the root, then records it
 * in both tables. Each node's Tag holds the identifier, which is how a clicked or dragged node
 * leads back to its model and its MindNetPage. Drag moves re-parent a node with its subtree and
 * point the dragged page at its new parent page. Parents must be added before their children.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using PririRo.View;

namespace PririRo.Inner
{
    /// <summary>
    /// 文件树的TreeNode管理类
    /// </summary>
    class FileTreeViewNodeMgr
    {                
        private TreeView _treeView;
        private PririRo.View.MindNet _target;
        /// <summary>
        /// Identifier to tree node; a repeated identifier overwrites the earlier entry, and reverse
        /// lookups by node scan the values by reference.
        /// </summary>
        private Dictionary<string, TreeNode> _nodesTable;
        /// <summary>
        /// Identifier to map model, filled together with _nodesTable by AddNewNode and read by
        /// GetMapModel.
        /// </summary>
        private Dictionary<string, MMMapModel> _mapTable;        
        /// <summary>
        /// Shared by every node of its kind rather than created per node.
        /// </summary>
        private static Font defNormalNodeFont = new Font("宋体", 9, FontStyle.Regular);
        private static Font defFolderNodeFont = new Font("宋体", 9, FontStyle.Regular);
        /// <summary>
        /// Indexes into the TreeView's ImageList: items show image 2 while selected, folders keep
        /// image 1 in both states.
        /// </summary>
        static int NormalTreeViewNodeImageIndex = 0;
        static int FolderTreeViewNodeImageIndex = 1;
        static int NormalTreeViewNodeClickImageIndex = 2;
        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="treeView">文件树的TreeView控件</param>
        internal FileTreeViewNodeMgr(PririRo.View.MindNet target, TreeView treeView)
        {
            _target = target;
            _treeView = treeView;
            _nodesTable = new Dictionary<string, TreeNode>();
            _mapTable = new Dictionary<string, MMMapModel>();            
        }
        /// <summary>
        /// 添加一个导图对应的树节点（MMTreeViewNewNode）
        /// </summary>
        /// <param name="mapModel">导图对象</param>
        internal void AddNewNode(MMMapModel mapModel)
        {
            // The node is placed in the tree before it is recorded, and placement looks up the
            // parent through _nodesTable, so the parent map must have been added earlier.
            TreeNode node = createNewNode(mapModel);
            addNodeToTreeView(mapModel, node);
            AddNodeToTable(mapModel.identifier, node);
            addMap(mapModel);
            if (mapModel.type == MMMapType.Group)
            {
                // A new folder goes straight into label editing so it can be named; this requires
                // the TreeView's LabelEdit to be on.
                node.BeginEdit();
            }
        }
        /// <summary>
        /// 创建新的树节点（MMTreeViewNewNode）
        /// </summary>
        /// <param name="mapModel">导图对象</param>
        /// <returns></returns>
        private TreeNode createNewNode(MMMapModel mapModel)
        {
            TreeNode result = new TreeNode();

            #region 根据不同类型规定树节点的图片
            //文件夹
            if (mapModel.type == MMMapType.Group)
            {
                result.ImageIndex = FolderTreeViewNodeImageIndex;
                result.SelectedImageIndex = FolderTreeViewNodeImageIndex;
                result.NodeFont = defFolderNodeFont;
            }
            else if (mapModel.type == MMMapType.Item)
            {
                result.ImageIndex = NormalTreeViewNodeImageIndex;
                result.SelectedImageIndex = NormalTreeViewNodeClickImageIndex;
                result.NodeFont = defNormalNodeFont;
            }
            #endregion
            result.Text = mapModel.name;
            // The identifier in Tag is what GetMapModel(TreeNode) casts back to a string.
            result.Tag = mapModel.identifier;
            return result;
        }
        /// <summary>
        /// 添加map到TABLE
        /// </summary>
        /// <param name="mapId"></param>
        /// <param name="node"></param>
        internal void AddNodeToTable(string mapId, TreeNode node)
        {
            // A null node is ignored; an existing identifier gets its node replaced instead of
            // throwing.
            if (node == null) return;
            //如果已经存在了
            if (!_nodesTable.ContainsKey(mapId))
            {
                _nodesTable.Add(mapId, node);
            }
            else
            {
                _nodesTable[mapId] = node;
            }
        }
        /// <summary>
        /// 添加导图对象
        /// </summary>
        /// <param name="map">导图</param>
        private void addMap(MMMapModel map)
        {
            // Same replace-on-duplicate rule as AddNodeToTable, keyed by the map's own identifier.
            if (map == null) return;
            if (!_mapTable.ContainsKey(map.identifier))
            {
                _mapTable.Add(map.identifier, map);
            }
            else
            {
                _mapTable[map.identifier] = map;
            }
        }
        /// <summary>
        /// 添加结点到TreeView，如果TreeView为null或结点为null则不添加
        /// </summary>
        /// <param name="node"></param>
        private void addNodeToTreeView(MMMapModel mapModel, TreeNode node)
        {
            if (_treeView == null) return;
            if (mapModel == null) return;
            if (node == null) return;
            if (mapModel.parentFileModle == null)
            {
                // Maps without a parent go at the root, and the whole tree is expanded.
                _treeView.Nodes.Add(node);
                _treeView.ExpandAll();
            }
            else
            {
                // The parent is found through its identifier in _nodesTable, not by walking the
                // tree.
                string pageId = (mapModel.parentFileModle as MMMapModel).identifier;
                TreeNode parentNode = GetTreeNode(pageId);
                // With no node for the parent, the method returns before attaching or selecting;
                // AddNewNode still records the detached node in both tables.
                if (parentNode == null) return;
                parentNode.Nodes.Add(node);
                parentNode.Expand();
            }
            // The new node becomes the selection, whether it sits at the root or under a parent.
            _treeView.SelectedNode = node;
        }
        /// <summary>
        /// 得到结点对应的导图对象
        /// </summary>
        /// <param name="id">导图id</param>
        /// <returns></returns>
        internal MMMapModel GetMapModel(string id)
        {
            // Linear scan with Equals; a null id matches nothing and returns null rather than
            // throwing.
            foreach (string k in _mapTable.Keys)
            {
                if (k.Equals(id))
                {
                    return _mapTable[k];
                }
            }
            return null;
        }
        /// <summary>
        /// 得到节点对应的导图对象
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        internal MMMapModel GetMapModel(TreeNode node)
        {
            // A node whose Tag is not a string throws here; a null Tag yields null.
            return GetMapModel((string)node.Tag);
        }
        /// <summary>
        /// 得到导图对应的树节点，如果不存在则返回null
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        internal TreeNode GetTreeNode(string id)
        {
            // Unknown identifiers give null; a null identifier throws from ContainsKey.
            if (_nodesTable.ContainsKey(id))
            {
                return _nodesTable[id];
            }
            else return null;
        }
        /// <summary>
        /// 得到当前选中的节点
        /// </summary>
        /// <returns></returns>
        internal TreeNode GetCurrSelectNode()
        {
            return _treeView.SelectedNode;
        }
        /// <summary>
        /// 判断选中的结点是不是文件夹结点，如果不存在则返回false
        /// </summary>
        /// <returns></returns>
        internal bool IsFolderNode(TreeNode node)
        {
            // Unknown nodes count as non-folders, like items.
            MMMapModel map = GetMapModel(node);
            if (map == null) return false;
            if (map.type == MMMapType.Group)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// 清空管理类
        /// </summary>
        internal void Clear()
        {
            // Both tables are replaced with new, empty ones, dropping every model reference along
            // with the nodes.
            _treeView.Nodes.Clear();
            _nodesTable = new Dictionary<string, TreeNode>();
            _mapTable = new Dictionary<string, MMMapModel>();
        }
        /// <summary>
        /// 拖拽子节点到目标节点下
        /// </summary>
        /// <param name="targetMapModel"></param>
        /// <param name="childMaps"></param>
        internal void DragChildMapsToParent(MMMapModel targetMapModel, List<MMMapModel> childMaps)
        {
            // If the target map has no node, targetNode is null and every child is skipped;
            // children without nodes are skipped one by one.
            TreeNode targetNode = GetTreeNode(targetMapModel.identifier);
            foreach (MMMapModel map in childMaps)
            {
                TreeNode dragNode = GetTreeNode(map.identifier);
                dragNodeToTarget(dragNode, targetNode);
            }
        }
        /// <summary>
        /// 拖拽节点到目标节点下
        /// </summary>
        /// <param name="dragNode"></param>
        /// <param name="targetNode"></param>
        private void dragNodeToTarget(TreeNode dragNode, TreeNode targetNode)
        {
            if (dragNode == null || targetNode == null) return;
            // The node itself is moved with its whole subtree, so the table entries of the nodes
            // below it stay valid.
            //得到树结点对应的导图对象
            MMMapModel map = GetMapModel(dragNode);
            // The model must exist because its identifier is needed to record the node again after
            // it is moved.
            if (map == null) return;
            string id = map.identifier;
            // Remove detaches the node from its old parent, and RemoveNode then drops its table
            // entry by reference so the following Add does not hit an existing key.
            dragNode.Remove();  //移除拖动的树节点
            RemoveNode(dragNode);
            targetNode.Nodes.Add(dragNode); //添加拖动过来的树节点
            targetNode.Expand();    //自动展开树状节点
            //修改结点对应的页面ID
            _nodesTable.Add(id, dragNode);
            //改变旧的节点下的导图对象的父节点
            MindNetPage page = _target.PageResMgr.GetMntPage(id);
            // The dragged map may have no page; then only the tree and table change.
            if (page != null)
            {
                //改变导图对象对应位置
                if (page.RootNode != null)
                {
                    // Node sizes are recomputed first so the inner layout works from current
                    // sizes.
                    page.RootNode.ReflushNodeSize();
                    page.LayoutHelper.ReflushNodeInnerLayout(page.RootNode);
                }
            }
            //改变父节点的属性                        
            MindNetPage parentPage = _target.PageResMgr.GetMntPage(targetNode.Tag as string);
            if (page != null) page.ParentPage = parentPage;
        }
        /// <summary>
        /// 移除树节点的信息
        /// </summary>
        /// <param name="node"></param>
        internal void RemoveNode(TreeNode node)
        {
            // Finds the key by comparing node references; only the first match is removed.
            foreach (string k in _nodesTable.Keys)
            {
                if (_nodesTable[k] == node)
                {
                    // Returning right after removal also stops the enumeration, which would
                    // otherwise throw because the dictionary has just changed.
                    RemoveNode(k);
                    return;
                }
            }
        }
        /// <summary>
        /// 移除树节点的信息
        /// </summary>
        /// <param name="pageId"></param>
        internal void RemoveNode(string pageId)
        {
            if (_nodesTable.ContainsKey(pageId)) _nodesTable.Remove(pageId);
        }
        /// <summary>
        /// 修改树节点的名称
        /// </summary>
        /// <param name="mapModel"></param>
        internal void UpdateNodeText(MMMapModel mapModel)
        {
            // Maps without a node are ignored.
            TreeNode node = GetTreeNode(mapModel.identifier);
            if (node == null) return;
            node.Text = mapModel.name;
        }
        /// <summary>
        /// 能否拖动节点
        /// </summary>
        /// <param name="dragNode"></param>
        /// <param name="targetNode"></param>
        /// <returns></returns>
        internal bool CanDrag(TreeNode dragNode, TreeNode targetNode)
        {
            // A node cannot be dropped onto itself or a descendant: with A > B > C, dragging A
            // onto C fails because isContains finds C under B, while dragging C onto A is allowed.
            if (dragNode == targetNode) return false;//拖动结点是目标结点，不能拖拽
            else if (isContains(dragNode, targetNode)) return false;//拖动结点包含了目标结点，不能拖拽
            else return true;
        }
        /// <summary>
        /// 得到第一个页面结点的id
        /// </summary>
        /// <returns></returns>
        internal string GetFirstPageId()
        {
            // Returns the Tag of the first child of the first root node, not of the root itself;
            // with root children P1 and P2 it gives P1's identifier, and with no root or a
            // childless root it gives an empty string.
            if (_treeView.Nodes.Count > 0)
            {
                TreeNode root = _treeView.Nodes[0];
                TreeNode firstNode = root.FirstNode;
                if (firstNode != null)
                {
                    return (string)firstNode.Tag;
                }
            }
            return "";
        }
        /// <summary>
        /// 判断指定节点是不包含了目标节点
        /// </summary>
        /// <param name="dragNode"></param>
        /// <param name="targetNode"></param>
        /// <returns></returns>
        private bool isContains(TreeNode dragNode, TreeNode targetNode)
        {
            // Depth-first search: the direct children are checked first, then each child's
            // subtree.
            if (dragNode.Nodes.Contains(targetNode)) return true;
            else
            {
                foreach (TreeNode childNode in dragNode.Nodes)
                {
                    if (isContains(childNode, targetNode))
                    {
                        return true;
                    }
                }
                return false;
            }
        }
    }
}
