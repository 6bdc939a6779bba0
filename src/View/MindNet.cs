/*
 * Ties one workspace model to three views: a file tree of its maps, a strip of tabs each paired
 * with a MindNetPage kept in PageResMgr, and a tree of search results. LoadSpaceModel closes every
 * open page and rebuilds the file tree with parents before children. It then reruns the current
 * search and opens the first usable map among the last opened map, the root map and the first tree
 * page. OpenMap, showPage and ClosePage keep _tabs, PageResMgr and CurrentPage in step, and they
 * persist the last opened map id. Deletes close pages and remove tree nodes before the workspace
 * model drops the map. The undo buttons are refreshed whenever the current page changes or an undo
 * notification arrives.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using PririRo.Inner;
using PririRo.Inner.Export;

namespace PririRo.View
{
    /// <summary>
    /// 主窗口：左侧文件树，中间页面标签和导图页面，右侧样式和搜索
    /// </summary>
    internal partial class MindNet : Form
    {
        #region MindNet
        /// <summary>
        /// Windows message id for WM_COPYDATA; WndProc intercepts it to receive a file path sent by
        /// another process.
        /// </summary>
        internal const int WM_COPYDATA = 0x4A;
        private static Color tabNormalColor = Color.FromArgb(228, 226, 229);
        private static Color tabSelectColor = Color.White;
        /// <summary>
        /// Zoom buttons add or subtract this step, round to one decimal, then clamp the result to
        /// zoomMin and zoomMax.
        /// </summary>
        private static double zoomStep = 0.1;
        private static double zoomMin = 0.3;
        private static double zoomMax = 3.0;

        private FileTreeViewNodeMgr _fileTreeMgr;
        private SearchTreeViewNodeMgr _searchTreeMgr;
        private UndoNotifier _undoNotifier;
        /// <summary>
        /// Maps a map identifier to its tab. OpenMap adds an entry together with its PageResMgr
        /// page, and ClosePage removes both.
        /// </summary>
        private Dictionary<string, PageTabControl> _tabs = new Dictionary<string, PageTabControl>();
        // 加载文件树时不进入文件夹的标签编辑
        private bool _loadingTree;

        /// <summary>
        /// The order matters: PageResMgr, both tree managers, skinTool and _undoNotifier must exist
        /// before LoadSpaceModel, which uses all of them.
        /// </summary>
        internal MindNet(MMWorkSpaceModel spaceModel)
        {
            InitializeComponent();
            PageResMgr = new MindNetPageResMgr();
            _fileTreeMgr = new FileTreeViewNodeMgr(this, treeView_File);
            _searchTreeMgr = new SearchTreeViewNodeMgr(treeView_Search);
            // Init 必须在 TargetMindNet 之前调用
            skinTool.Init();
            // Links the style panel back to this window once it is initialised.
            skinTool.TargetMindNet = this;
            skinTool.Show();
            _undoNotifier = new UndoNotifier(this);
            // Runs last, so the tree, pages and style panel already exist when the first map is
            // opened.
            LoadSpaceModel(spaceModel);
        }

        /// <summary>
        /// 打开一个工作区：重建文件树并显示上次打开的导图
        /// </summary>
        internal void LoadSpaceModel(MMWorkSpaceModel spaceModel)
        {
            // 先清空当前页面，关闭旧页面时不再切换到其他标签
            CurrentPage = null;
            // Iterates over a copy of the keys because ClosePage removes entries from _tabs.
            // Enumerating the dictionary itself while it changes would throw
            // InvalidOperationException.
            foreach (string id in new List<string>(_tabs.Keys))
            {
                // CurrentPage is already null, so ClosePage's current-page branch never fires here
                // and no other tab gets opened while closing.
                ClosePage(id);
            }
            SpaceModel = spaceModel;
            this.Text = "MindNet - " + spaceModel.name;
            // Stores the workspace identifier through ConfigHelper.
            ConfigHelper.UpdateLastMindNetId(spaceModel.identifier);
            buildFileTree();
            // Reruns the search box's current text against the new workspace, so stale results
            // from the old one are dropped.
            Search(textBox_Search.Text.Trim());
            // Candidates are tried in order. OpenMap ignores null, empty and unknown ids as well
            // as folders, so the loop stops at the first id that yields a page. If none does,
            // CurrentPage stays null.
            foreach (string id in new string[] { spaceModel.lastOpenFileID, spaceModel.rootFileIdentifier, _fileTreeMgr.GetFirstPageId() })
            {
                OpenMap(id);
                if (CurrentPage != null) break;
            }
        }

        /// <summary>
        /// 按父节点在前的顺序把工作区的导图加入文件树
        /// </summary>
        private void buildFileTree()
        {
            // While this flag is true, BeforeLabelEdit cancels any label edit started as nodes are
            // added. It is cleared once every map that can be placed has been added.
            _loadingTree = true;
            _fileTreeMgr.Clear();
            // A working copy, so removing placed maps never touches SpaceModel.mapModels.
            var rest = new List<MMMapModel>(SpaceModel.mapModels);
            MMMapModel root = SpaceModel.rootFileModle as MMMapModel;
            // Moves the root map to the front when it is in the list, so it is placed first.
            if (root != null && rest.Remove(root)) rest.Insert(0, root);
            bool added = true;
            // Each pass adds every remaining map whose parent is not a map model or is already in
            // the tree. Passes repeat until nothing is left or a pass adds nothing; maps whose
            // parent never appears stay out of the tree. Example: [C, B, A] with C under B under A
            // adds A in pass 1, B in pass 2 and C in pass 3.
            while (rest.Count > 0 && added)
            {
                added = false;
                // Loops over a snapshot because rest shrinks inside the loop.
                foreach (MMMapModel map in rest.ToArray())
                {
                    MMMapModel parent = map.parentFileModle as MMMapModel;
                    if (parent == null || _fileTreeMgr.GetTreeNode(parent.identifier) != null)
                    {
                        _fileTreeMgr.AddNewNode(map);
                        rest.Remove(map);
                        added = true;
                    }
                }
            }
            _loadingTree = false;
        }

        /// <summary>
        /// Returns null for a null or empty id or when no map matches; otherwise returns the first
        /// map with that identifier.
        /// </summary>
        private MMMapModel findMap(string id)
        {
            if (string.IsNullOrEmpty(id)) return null;
            return SpaceModel.mapModels.Find(m => m.identifier == id);
        }
        #endregion

        #region 页面和标签
        /// <summary>
        /// 打开导图：已打开的直接显示，否则新建页面和标签
        /// </summary>
        internal void OpenMap(string mapIdentifier)
        {
            MMMapModel map = findMap(mapIdentifier);
            // Folders (Group type) and unknown ids leave the view unchanged.
            if (map == null || map.type != MMMapType.Item) return;
            // A map that already has a page is only shown again. Page and tab creation happen only
            // on the first open.
            MindNetPage page = PageResMgr.GetMntPage(mapIdentifier);
            if (page == null)
            {
                page = new MindNetPage(this, map);
                page.Dock = DockStyle.Fill;
                // GetMntPage returns null for a map with no open page, so ParentPage is set only
                // when the parent map is open at this moment.
                if (map.parentFileModle is MMMapModel)
                {
                    page.ParentPage = PageResMgr.GetMntPage((map.parentFileModle as MMMapModel).identifier);
                }
                PageResMgr.AddMntPage(mapIdentifier, page);
                panel_Page.Controls.Add(page);

                PageTabControl tab = new PageTabControl(map.name, mapIdentifier);
                // The handlers read tab.PageIndex when clicked. Clicking the tab or its label
                // calls OpenMap again, which just shows the existing page.
                EventHandler select = (s, e) => OpenMap(tab.PageIndex);
                tab.Click += select;
                tab.ContentLable.Click += select;
                tab.PictureBox_DeleteBtn.Click += (s, e) => ClosePage(tab.PageIndex);
                tab.Margin = new Padding(0);
                // Indexer assignment, so a repeated id overwrites rather than throws.
                _tabs[mapIdentifier] = tab;
                panel_Tabs.Controls.Add(tab);
            }
            showPage(page);
        }

        private void showPage(MindNetPage page)
        {
            // CurrentPage is set first because reflushUndoState below reads it.
            CurrentPage = page;
            // Only the shown page stays visible; every other open page is hidden.
            foreach (MindNetPage item in PageResMgr.Pages)
            {
                item.Visible = item == page;
            }
            page.BringToFront();
            MMMapModel map = page.MapModel;
            foreach (PageTabControl tab in _tabs.Values)
            {
                // Highlights the tab whose PageIndex matches the shown map and resets every other
                // tab.
                tab.SetBackColor(tab.PageIndex == map.identifier ? tabSelectColor : tabNormalColor);
            }
            // Saved on every show, including tab clicks, so the next LoadSpaceModel of this
            // workspace tries this map first.
            SpaceModel.lastOpenFileID = map.identifier;
            SpaceModel.SaveToDataBase();
            TreeNode node = _fileTreeMgr.GetTreeNode(map.identifier);
            // Setting SelectedNode in code does not raise NodeMouseClick, so this does not call
            // OpenMap again.
            if (node != null) treeView_File.SelectedNode = node;
            skinTool.ReflushView(map);
            reflushUndoState();
        }

        /// <summary>
        /// 关闭导图页面和它的标签，关闭的是当前页面时显示最后一个标签的页面
        /// </summary>
        internal void ClosePage(string mapIdentifier)
        {
            PageTabControl tab;
            // The tab is removed even when no page exists for the id.
            if (_tabs.TryGetValue(mapIdentifier, out tab))
            {
                _tabs.Remove(mapIdentifier);
                panel_Tabs.Controls.Remove(tab);
                tab.Dispose();
            }
            MindNetPage page = PageResMgr.GetMntPage(mapIdentifier);
            // Without a page, only the tab (if any) is removed and CurrentPage is left as it was.
            if (page == null) return;
            PageResMgr.RemoveMntPage(mapIdentifier);
            panel_Page.Controls.Remove(page);
            page.Dispose();
            // Compares references only, so the disposed page can still be matched.
            if (CurrentPage == page)
            {
                CurrentPage = null;
                // Falls back to the tab that is last in panel_Tabs' control order. Example: with
                // tabs A, B, C open and C current, closing C opens B.
                if (panel_Tabs.Controls.Count > 0)
                {
                    OpenMap((panel_Tabs.Controls[panel_Tabs.Controls.Count - 1] as PageTabControl).PageIndex);
                }
                else reflushUndoState();
            }
        }

        /// <summary>
        /// 导图改名后更新标签和文件树
        /// </summary>
        internal void UpdateMapName(MMMapModel map)
        {
            PageTabControl tab;
            if (_tabs.TryGetValue(map.identifier, out tab)) tab.UpdateContent(map.name);
            _fileTreeMgr.UpdateNodeText(map);
        }

        /// <summary>
        /// 样式面板的缩略图点击：tabID 0-3 对应 SkinTool.ReflushView 的四个Tab，skinIndex 为缩略图的Id
        /// </summary>
        internal void ChangeCurrPageSkin(int tabID, int skinIndex)
        {
            // Without an open page, the thumbnail click changes nothing.
            if (CurrentPage == null) return;
            MMMapModel map = CurrentPage.MapModel;
            // Each tabID sets a layout and line type pair. Any other value returns before
            // skinIndex is written, so the map is left untouched.
            switch (tabID)
            {
                case 0:
                    map.layoutType = PageLayoutType.VertiLayout;
                    map.lineType = MMLineType.Normal;
                    break;
                case 1:
                    map.layoutType = PageLayoutType.VertiLayout;
                    map.lineType = MMLineType.Poly;
                    break;
                case 2:
                    map.layoutType = PageLayoutType.Classical;
                    map.lineType = MMLineType.Normal;
                    break;
                case 3:
                    map.layoutType = PageLayoutType.HoriLayout;
                    map.lineType = MMLineType.Normal;
                    break;
                default:
                    return;
            }
            // The map is updated and saved before ApplySkin, which reloads the LayoutHelper and
            // skin from the map's fields.
            map.skinIndex = skinIndex;
            map.SaveToDataBase();
            CurrentPage.ApplySkin();
            // Refreshes the panel so it marks the newly chosen style.
            skinTool.ReflushView(map);
        }
        #endregion

        #region 文件树
        /// <summary>
        /// Returns the folder's model only when the selected tree node is a folder. When a map or
        /// nothing is selected it returns null, and new items go to the top level.
        /// </summary>
        private MMMapModel selectedFolder()
        {
            TreeNode node = _fileTreeMgr.GetCurrSelectNode();
            if (node != null && _fileTreeMgr.IsFolderNode(node)) return _fileTreeMgr.GetMapModel(node);
            return null;
        }

        /// <summary>
        /// 新建导图：放在选中的文件夹下，没有选中文件夹时放在顶层
        /// </summary>
        internal void NewMap()
        {
            // New maps use a vertical layout with normal lines. They are added to the tree and
            // then opened, which also makes them the last opened map.
            MMMapModel map = MMMapModel.CreateNewMap(SpaceModel, selectedFolder(), MMMapType.Item, null, PageLayoutType.VertiLayout, MMLineType.Normal);
            MMTrackManager.RecordFile();
            _fileTreeMgr.AddNewNode(map);
            OpenMap(map.identifier);
        }

        /// <summary>
        /// 新建文件夹，进入标签编辑
        /// </summary>
        internal void NewFolder()
        {
            // The folder is only added to the tree. OpenMap would skip it anyway because it is a
            // Group.
            MMMapModel folder = MMMapModel.CreateNewMap(SpaceModel, selectedFolder(), MMMapType.Group, "新建文件夹", PageLayoutType.VertiLayout, MMLineType.Normal);
            _fileTreeMgr.AddNewNode(folder);
        }

        /// <summary>
        /// 节点下新建子导图并打开
        /// </summary>
        internal void CreateChildMap(MMNormalNode node)
        {
            // The child map's file-tree parent is the page's map, and the child inherits that
            // map's layout and line types.
            MMMapModel parent = node.ParentPage.MapModel;
            MMMapModel map = MMMapModel.CreateNewMap(SpaceModel, parent, MMMapType.Item, null, parent.layoutType, parent.lineType);
            // Links map and node both ways. The node model holds the map, and the map records the
            // source node id, which is saved afterwards.
            node.NodeModel.AddContentMapModel(map);
            map.sourceNodeIdentifier = node.NodeModel.identifier;
            map.SaveToDataBase();
            node.ContainsChildMap = true;
            MMTrackManager.RecordFile();
            _fileTreeMgr.AddNewNode(map);
            OpenMap(map.identifier);
        }

        /// <summary>
        /// 删除导图或文件夹，连同它下面的导图
        /// </summary>
        internal void DeleteMap(MMMapModel map)
        {
            // Closes pages and removes tree nodes for the map and everything under it before the
            // workspace model removes the map.
            removeMapView(map);
            SpaceModel.RemoveMap(map);
        }

        /// <summary>
        /// 节点删除后，移除它的子导图
        /// </summary>
        internal void RemoveMaps(List<MMBaseMapModel> maps)
        {
            // The foreach casts each entry to MMMapModel.
            foreach (MMMapModel map in maps)
            {
                removeMapView(map);
                // Skips maps that are no longer in the workspace list, so a map that is already
                // gone is not removed twice.
                if (SpaceModel.mapModels.Contains(map)) SpaceModel.RemoveMap(map);
            }
        }

        /// <summary>
        /// 关闭导图和文件树中它下面的导图的页面，并移除树节点
        /// </summary>
        private void removeMapView(MMMapModel map)
        {
            // A map that is not in the tree gets only its page closed.
            TreeNode node = _fileTreeMgr.GetTreeNode(map.identifier);
            if (node == null)
            {
                ClosePage(map.identifier);
                return;
            }
            // Visits the node and all of its descendants. Each Tag holds a map id: that page is
            // closed and the id is removed from the manager. Afterwards node.Remove detaches the
            // whole branch from the TreeView.
            foreach (TreeNode item in subtree(node))
            {
                ClosePage((string)item.Tag);
                _fileTreeMgr.RemoveNode((string)item.Tag);
            }
            node.Remove();
        }

        /// <summary>
        /// 树节点及其下的所有树节点
        /// </summary>
        private static IEnumerable<TreeNode> subtree(TreeNode node)
        {
            // Depth-first preorder with an explicit stack. Children are pushed in order, so they
            // come out in reverse: A with children B and C yields A, C, B.
            var stack = new Stack<TreeNode>();
            stack.Push(node);
            while (stack.Count > 0)
            {
                TreeNode item = stack.Pop();
                yield return item;
                foreach (TreeNode child in item.Nodes) stack.Push(child);
            }
        }

        /// <summary>
        /// 把导图移动到文件夹下并保存
        /// </summary>
        internal void MoveMapToFolder(MMMapModel map, MMMapModel folder)
        {
            // Sets both the parent reference and parentIdentifier before saving, then moves the
            // tree node under the folder.
            map.parentFileModle = folder;
            map.parentIdentifier = folder.identifier;
            map.SaveToDataBase();
            _fileTreeMgr.DragChildMapsToParent(folder, new List<MMMapModel> { map });
        }

        private void treeView_File_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            // Any mouse button selects the node, so the context menu acts on it. Only the left
            // button opens it, and OpenMap ignores folders.
            treeView_File.SelectedNode = e.Node;
            if (e.Button == MouseButtons.Left) OpenMap(e.Node.Tag as string);
        }

        private void treeView_File_BeforeLabelEdit(object sender, NodeLabelEditEventArgs e)
        {
            // Cancels label edits started while buildFileTree adds nodes.
            if (_loadingTree) e.CancelEdit = true;
        }

        /// <summary>
        /// 改名：导图名即根节点的文字
        /// </summary>
        private void treeView_File_AfterLabelEdit(object sender, NodeLabelEditEventArgs e)
        {
            MMMapModel map = _fileTreeMgr.GetMapModel(e.Node);
            // WinForms passes a null Label when the edit ends without a new text, and then nothing
            // is saved.
            if (map == null || e.Label == null) return;
            // Text that is blank after trimming is rejected, and the node keeps its old text.
            if (e.Label.Trim().Length == 0)
            {
                e.CancelEdit = true;
                return;
            }
            RenameMap(map, e.Label.Trim());
        }

        internal void RenameMap(MMMapModel map, string name)
        {
            map.name = name;
            map.SaveToDataBase();
            // For item maps, the root node's text mirrors the map name. The root model is saved,
            // and an open page's root text box is updated and laid out again.
            if (map.type == MMMapType.Item && map.rootNodeModel != null)
            {
                map.rootNodeModel.nodeString = name;
                map.rootNodeModel.SaveToDataBase();
                MindNetPage page = PageResMgr.GetMntPage(map.identifier);
                if (page != null && page.RootNode is MMNormalNode)
                {
                    (page.RootNode as MMNormalNode).TextBox.Text = name;
                    page.ReflushLayout();
                }
            }
            // Updates the tab text and the tree node text.
            UpdateMapName(map);
        }

        private void treeView_File_ItemDrag(object sender, ItemDragEventArgs e)
        {
            // Only left-button drags start a move, with the TreeNode itself as the drag data.
            if (e.Button == MouseButtons.Left) DoDragDrop(e.Item, DragDropEffects.Move);
        }

        private TreeNode dropTarget(DragEventArgs e)
        {
            // Returns null unless a TreeNode is being dragged, the node under the cursor is a
            // folder, and CanDrag allows the move. e.X and e.Y are screen coordinates, hence
            // PointToClient.
            TreeNode dragNode = e.Data.GetData(typeof(TreeNode)) as TreeNode;
            TreeNode target = treeView_File.GetNodeAt(treeView_File.PointToClient(new Point(e.X, e.Y)));
            if (dragNode == null || target == null || !_fileTreeMgr.IsFolderNode(target)) return null;
            return _fileTreeMgr.CanDrag(dragNode, target) ? target : null;
        }

        private void treeView_File_DragOver(object sender, DragEventArgs e)
        {
            // Recomputed on every DragOver, so the cursor shows Move only over valid folders.
            e.Effect = dropTarget(e) != null ? DragDropEffects.Move : DragDropEffects.None;
        }

        private void treeView_File_DragDrop(object sender, DragEventArgs e)
        {
            // Checks the target again at drop time; an invalid drop does nothing.
            TreeNode target = dropTarget(e);
            if (target == null) return;
            TreeNode dragNode = e.Data.GetData(typeof(TreeNode)) as TreeNode;
            MoveMapToFolder(_fileTreeMgr.GetMapModel(dragNode), _fileTreeMgr.GetMapModel(target));
        }

        private void contextMenu_File_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // 右键的项在菜单打开之后才被选中，菜单按鼠标下的项判断
            TreeNode hit = treeView_File.GetNodeAt(treeView_File.PointToClient(Control.MousePosition));
            if (hit != null) treeView_File.SelectedNode = hit;
            TreeNode node = _fileTreeMgr.GetCurrSelectNode();
            bool isRoot = node != null && SpaceModel.rootFileModle == _fileTreeMgr.GetMapModel(node);
            menuItem_Rename.Enabled = node != null;
            // Rename needs a selected node. Delete also needs it to be something other than the
            // workspace's root map.
            menuItem_Delete.Enabled = node != null && !isRoot;
        }

        private void menuItem_Rename_Click(object sender, EventArgs e)
        {
            TreeNode node = _fileTreeMgr.GetCurrSelectNode();
            // Starts in-place editing, which goes through BeforeLabelEdit and AfterLabelEdit.
            if (node != null) node.BeginEdit();
        }

        private void menuItem_Delete_Click(object sender, EventArgs e)
        {
            TreeNode node = _fileTreeMgr.GetCurrSelectNode();
            MMMapModel map = node == null ? null : _fileTreeMgr.GetMapModel(node);
            if (map == null) return;
            // Deletes only when the user confirms with OK.
            if (MessageBox.Show(this, "确定删除“" + map.name + "”吗？", "删除", MessageBoxButtons.OKCancel) == DialogResult.OK)
            {
                DeleteMap(map);
            }
        }
        #endregion

        #region 搜索
        /// <summary>
        /// 在每个导图中搜索关键字，结果按导图分组；关键字为空时清空结果
        /// </summary>
        internal void Search(string key)
        {
            // Always clears the results first. An empty key loads an empty list, which leaves the
            // result tree empty.
            treeView_Search.Nodes.Clear();
            var results = new List<MMSearchResult>();
            if (!string.IsNullOrEmpty(key))
            {
                foreach (MMMapModel map in SpaceModel.mapModels)
                {
                    // Only item maps with a root node are searched. Maps without hits get no
                    // result group.
                    if (map.type != MMMapType.Item || map.rootNodeModel == null) continue;
                    List<MMNodeModel> nodes = map.rootNodeModel.SearchResultForNodeWithKey(key);
                    if (nodes.Count > 0) results.Add(new MMSearchResult(map, nodes));
                }
            }
            _searchTreeMgr.LoadData(results);
        }

        private void textBox_Search_TextChanged(object sender, EventArgs e)
        {
            // Every keystroke reruns the full search over all maps.
            Search(textBox_Search.Text.Trim());
        }

        /// <summary>
        /// 点击导图结果打开导图，点击节点结果打开导图并选中节点
        /// </summary>
        internal void OpenSearchResult(TreeNode node)
        {
            string id = node.Tag as string;
            // Top-level results stand for maps (Tag holds a map id), and child results stand for
            // nodes (Tag holds a node id).
            if (node.Parent == null)
            {
                MMMapModel map = _searchTreeMgr.GetMapModelByMapModelId(id);
                if (map != null) OpenMap(map.identifier);
            }
            else
            {
                MMMapModel map = _searchTreeMgr.GetMapModelByNodeModelId(id);
                if (map == null) return;
                OpenMap(map.identifier);
                // After OpenMap, SelectNode unfolds the node's ancestors, scrolls to it and
                // selects it. A node id not found on the page is ignored.
                if (CurrentPage != null) CurrentPage.SelectNode(id);
            }
        }

        private void treeView_Search_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            OpenSearchResult(e.Node);
        }
        #endregion

        #region 命令
        private void toolBtn_NewMap_Click(object sender, EventArgs e)
        {
            NewMap();
        }

        private void toolBtn_NewFolder_Click(object sender, EventArgs e)
        {
            NewFolder();
        }

        private void toolBtn_Export_Click(object sender, EventArgs e)
        {
            // The dialog is disposed after use. Export errors are shown in a message box instead
            // of being thrown.
            using (SaveFileDialog dialog = new SaveFileDialog())
            {
                dialog.Filter = "幂宝数据文件|*.mindnet";
                dialog.FileName = SpaceModel.name;
                if (dialog.ShowDialog(this) != DialogResult.OK) return;
                try
                {
                    MindNetFileHelper.ExportFile(SpaceModel, dialog.FileName);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(this, ex.Message);
                }
            }
        }

        private void toolBtn_Undo_Click(object sender, EventArgs e)
        {
            // Does nothing without a page or when there is nothing to undo, then refreshes both
            // buttons.
            if (CurrentPage == null || !CurrentPage.UndoMG.CanUndo()) return;
            CurrentPage.UndoMG.Undo();
            reflushUndoState();
        }

        private void toolBtn_Redo_Click(object sender, EventArgs e)
        {
            if (CurrentPage == null || !CurrentPage.UndoMG.CanRedo()) return;
            CurrentPage.UndoMG.Redo();
            reflushUndoState();
        }

        /// <summary>
        /// 按当前页面的撤销记录刷新撤销、重做按钮
        /// </summary>
        private void reflushUndoState()
        {
            // With no page, both buttons are disabled.
            MMUndoManager undo = CurrentPage == null ? null : CurrentPage.UndoMG;
            toolBtn_Undo.Enabled = undo != null && undo.CanUndo();
            toolBtn_Redo.Enabled = undo != null && undo.CanRedo();
        }

        private void toolBtn_ZoomIn_Click(object sender, EventArgs e)
        {
            if (CurrentPage == null) return;
            // Example: ratio 1.0 becomes 1.1. Rounding to one decimal keeps repeated 0.1 steps
            // from drifting, and 3.0 plus a step stays clamped at 3.0.
            CurrentPage.Zoom(Math.Min(zoomMax, Math.Round(CurrentPage.ZoomRatio + zoomStep, 1)));
        }

        private void toolBtn_ZoomOut_Click(object sender, EventArgs e)
        {
            if (CurrentPage == null) return;
            // Example: 0.3 minus a step gives 0.2, which is clamped back to 0.3.
            CurrentPage.Zoom(Math.Max(zoomMin, Math.Round(CurrentPage.ZoomRatio - zoomStep, 1)));
        }

        /// <summary>
        /// 显示或隐藏右侧样式面板
        /// </summary>
        private void toolBtn_Skin_Click(object sender, EventArgs e)
        {
            // The button's checked state mirrors the panel's visibility. On show, the skin tab is
            // selected and marked with the current map's style.
            panel_Right.Visible = !panel_Right.Visible;
            toolBtn_Skin.Checked = panel_Right.Visible;
            if (panel_Right.Visible)
            {
                tabControl_Right.SelectedTab = tabPage_Skin;
                if (CurrentPage != null) skinTool.ReflushView(CurrentPage.MapModel);
            }
        }

        private void toolBtn_FeedBack_Click(object sender, EventArgs e)
        {
            new FeedBackForm().ShowDialog(this);
        }
        #endregion

        #region 消息
        /// <summary>
        /// 另一个实例通过 WM_COPYDATA 传来的 .mindnet 文件路径
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            if (m.Msg == WM_COPYDATA)
            {
                // LParam points to a COPYDATASTRUCT, and lpData is read as the file path. The
                // message is handled here and not passed on to the base.
                Program.COPYDATASTRUCT cds = Marshal.PtrToStructure<Program.COPYDATASTRUCT>(m.LParam);
                OpenMindNetFile(cds.lpData);
                return;
            }
            base.WndProc(ref m);
        }

        /// <summary>
        /// 导入 .mindnet 文件并在本窗口打开它的工作区
        /// </summary>
        internal void OpenMindNetFile(string path)
        {
            try
            {
                // Loading closes every open page of the current workspace. Activate runs only if
                // the import and load succeed; errors go to a message box.
                LoadSpaceModel(MindNetFileHelper.ImportFile(path));
                Activate();
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message);
            }
        }

        protected override void OnShown(EventArgs e)
        {
            // The base call runs first, so the Shown event is raised before the label edit boxes
            // are hidden.
            base.OnShown(e);
            // 加载文件树时取消了编辑的标签编辑框（Mono 在窗口显示前不隐藏它）
            foreach (Control c in treeView_File.Controls) c.Hide();
            // 样式缩略图在面板显示后才创建，这时再标出当前导图的样式
            if (CurrentPage != null) skinTool.ReflushView(CurrentPage.MapModel);
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            // Waits for background actions to finish before the form completes closing, so pending
            // saves are not cut short.
            _undoNotifier.Destory();
            MMBaseNodeModel.WaitBackgroundActions();
            base.OnFormClosed(e);
        }

        /// <summary>
        /// 撤销记录变化时刷新撤销、重做按钮
        /// </summary>
        private class UndoNotifier : Notifier
        {
            /// <summary>
            /// Kept so that notifications can refresh the owner's undo buttons.
            /// </summary>
            private MindNet _owner;

            internal UndoNotifier(MindNet owner) : base(owner)
            {
                _owner = owner;
            }

            /// <summary>
            /// Handles UndoAction notifications by refreshing the buttons from the current page,
            /// whichever page raised the notification.
            /// </summary>
            [Subscribe(NotifierSendType.UndoAction)]
            private void OnReceiveUndoAction(Notification note)
            {
                _owner.reflushUndoState();
            }
        }
        #endregion

        #region Get/Set
        /// <summary>
        /// Set only by LoadSpaceModel.
        /// </summary>
        internal MMWorkSpaceModel SpaceModel { get; private set; }
        internal MindNetPageResMgr PageResMgr { get; set; }
        /// <summary>
        /// Null when no page is open. It is changed by showPage, ClosePage and LoadSpaceModel.
        /// </summary>
        internal MindNetPage CurrentPage { get; private set; }
        /// <summary>
        /// 页面上弹出的代码窗口，点击页面其他位置时关闭
        /// </summary>
        internal Form CodeForm { get; set; }
        #endregion
    }
}
