/*
 * Exercises the MindNet main window end to end through xunit facts. Each test saves a workspace to
 * the SQLite store and shows a form. It then drives the form through public methods or through
 * protected handlers reached by reflection. Finally it checks both the live controls and a copy of
 * the workspace read back through a second database manager. The static constructor prepares the
 * shared data manager and the tracker before any test runs. Application.DoEvents is pumped after
 * showing forms and raising events, so queued window messages are handled before the asserts.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml.Linq;
using PririRo.Inner;
using PririRo.View;
using Xunit;

namespace PririRo.Tests
{
    public class WindowTests
    {
        /// <summary>
        /// Runs once, before the first test, so every form built below finds the shared database
        /// initialized and the tracker set.
        /// </summary>
        static WindowTests()
        {
            MMSqliteDataManager.ShareManager().InitData();
            MMTrackManager.InitTracker("test", "1.0");
        }

        static MindNet newWindow()
        {
            // The GUID suffix gives each test its own workspace name, so workspaces stored by
            // other tests or earlier runs cannot collide with it.
            var space = MMWorkSpaceModel.CreateNew("w" + Guid.NewGuid().ToString("N"));
            var root = MMMapModel.CreateNewMap(space, null, MMMapType.Item, null, PageLayoutType.VertiLayout, MMLineType.Normal);
            // Both the model reference and its identifier are set before saving, so the stored
            // workspace points at its root map when it is read back.
            space.rootFileModle = root;
            space.rootFileIdentifier = root.identifier;
            space.SaveToDataBase();
            var form = new MindNet(space);
            // Showing the form and pumping messages creates the handles and child controls that
            // find, the node bounds and the drag coordinates depend on.
            form.Show();
            Application.DoEvents();
            return form;
        }

        // 从一个新的数据库连接读回工作区
        static MMWorkSpaceModel reload(MMWorkSpaceModel space)
        {
            // Pending background actions are let finish first, so the second manager reads state
            // that includes them.
            MMBaseNodeModel.WaitBackgroundActions();
            // A separate manager over the same file is used instead of the shared one, so asserts
            // see what reached storage rather than objects already held in memory.
            var data = new MMSqliteDataManager(Path.Combine(Application.UserAppDataPath, "mindnet.db"));
            data.InitData();
            return data.GetWorkSpaceModel(space.identifier);
        }

        static T find<T>(Control parent, string name) where T : Control
        {
            // Searches all descendants; indexing [0] throws if no control has that name, so a
            // missing control fails the test at the lookup.
            return (T)parent.Controls.Find(name, true)[0];
        }

        static IEnumerable<Control> all(Control parent)
        {
            // Pre-order walk: a control is yielded before its descendants, so First in the skin
            // test returns the outermost match.
            foreach (Control c in parent.Controls)
            {
                yield return c;
                foreach (Control d in all(c)) yield return d;
            }
        }

        static TreeNode treeNode(TreeView tree, string id)
        {
            // Iterative depth-first search over every level, matching nodes by the identifier kept
            // in Tag; returning null lets tests assert that a node is gone.
            var stack = new Stack<TreeNode>(tree.Nodes.Cast<TreeNode>());
            while (stack.Count > 0)
            {
                var node = stack.Pop();
                if ((string)node.Tag == id) return node;
                foreach (TreeNode child in node.Nodes) stack.Push(child);
            }
            return null;
        }

        static void raise(Control c, string method, EventArgs e)
        {
            // Calls a non-public instance handler such as OnDragDrop or OnClick directly, so
            // events fire without real mouse input; protected handlers inherited from Control are
            // found too.
            c.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(c, new object[] { e });
            Application.DoEvents();
        }

        static DragEventArgs drag(TreeView tree, TreeNode dragNode, TreeNode target)
        {
            // Aims two pixels inside the target's left edge, at its vertical middle, and converts
            // to screen coordinates because DragEventArgs carries screen positions; e.g. top 40
            // and height 16 give client y 48.
            var p = tree.PointToScreen(new Point(target.Bounds.Left + 2, target.Bounds.Top + target.Bounds.Height / 2));
            // The TreeNode itself is the drag data, with Move allowed and the current effect None,
            // so an OnDragOver test can see whether the handler set Move or left it None.
            return new DragEventArgs(new DataObject(dragNode), 0, p.X, p.Y, DragDropEffects.Move, DragDropEffects.None);
        }

        static MMNodeModel addNode(MMNodeModel parent, string text)
        {
            // Builds a model node directly on the parent model, without the form's commands, so
            // the search test can plant exact texts.
            var node = new MMNodeModel();
            node.nodeType = MMNodeType.Normal;
            node.nodeString = text;
            parent.AddSubModel(node);
            return node;
        }

        [Fact]
        public void ChosenTemplateCreatesStoredWorkspaceWithThatLayout()
        {
            var chooser = new ModelSelectForm();
            chooser.Show();
            // Picks template index 3 and confirms it; the asserts below expect this choice to give
            // a horizontal layout.
            chooser.SelectModel(3);
            chooser.ChooseModel();
            Assert.Equal(DialogResult.OK, chooser.DialogResult);

            MindNet form = MindNetMgr.shareManager().ApplyModel(chooser.LayoutType, chooser.LineType);
            form.Show();
            Application.DoEvents();
            Assert.Same(form.SpaceModel.rootFileModle, form.CurrentPage.MapModel);
            // Opening the new workspace also records it as the last one used in the config.
            Assert.Equal(form.SpaceModel.identifier, ConfigHelper.GetLastMindNetId());

            var root = (MMMapModel)reload(form.SpaceModel).rootFileModle;
            Assert.Equal(PageLayoutType.HoriLayout, root.layoutType);
            // Read from the reloaded copy, this shows the root map and its central node were
            // saved, not only created in memory.
            Assert.Equal("中心节点", root.rootNodeModel.nodeString);
            form.Close();
        }

        [Fact]
        public void OpenedWorkspaceWithoutRootMapGetsItFromTheChooser()
        {
            // Saved without a root map, so the window opened for it has no current page.
            var space = MMWorkSpaceModel.CreateNew("n" + Guid.NewGuid().ToString("N"));
            space.SaveToDataBase();
            MindNetMgr mgr = MindNetMgr.shareManager();
            MindNet form = mgr.CreateNewMindNet(space);
            Assert.Null(form.CurrentPage);

            // While a window waits for its root map, ApplyModel gives the chosen layout to that
            // window's workspace and returns null instead of a new window.
            Assert.Null(mgr.ApplyModel(PageLayoutType.Classical, MMLineType.Normal));
            var root = (MMMapModel)space.rootFileModle;
            Assert.Equal(PageLayoutType.Classical, root.layoutType);
            Assert.Same(root, form.CurrentPage.MapModel);
            // Disposed rather than closed because this form was never shown.
            form.Dispose();
        }

        [Fact]
        public void NewFolderAndMapDraggedIntoItAreStored()
        {
            MindNet form = newWindow();
            var tree = find<TreeView>(form, "treeView_File");
            form.NewFolder();
            var folder = form.SpaceModel.mapModels.Single(m => m.type == MMMapType.Group);
            TreeNode folderNode = treeNode(tree, folder.identifier);
            // A new folder starts in label edit; EndEdit(true) cancels the edit, so the default
            // name stays and later commands are not interrupted.
            Assert.True(folderNode.IsEditing);
            folderNode.EndEdit(true);

            // Selecting the top node first makes the new map a top-level item, as the next assert
            // checks.
            tree.SelectedNode = tree.Nodes[0];
            form.NewMap();
            var map = form.CurrentPage.MapModel;
            Assert.Null(treeNode(tree, map.identifier).Parent);
            // Dropping the map node on the folder must move it both in the tree and in storage,
            // which the reloaded parent confirms.
            raise(tree, "OnDragDrop", drag(tree, treeNode(tree, map.identifier), folderNode));

            Assert.Same(folderNode, treeNode(tree, map.identifier).Parent);
            var stored = reload(form.SpaceModel).mapModels.Single(m => m.identifier == map.identifier);
            Assert.Equal(folder.identifier, ((MMMapModel)stored.parentFileModle).identifier);

            // A folder dragged with its map keeps the map's tree node, which then follows a rename.
            tree.SelectedNode = tree.Nodes[0];
            form.NewFolder();
            TreeNode outer = tree.SelectedNode;
            outer.EndEdit(true);
            // Moving the folder must carry its map along, giving the map outer as its grandparent.
            raise(tree, "OnDragDrop", drag(tree, folderNode, outer));
            Assert.Same(outer, treeNode(tree, map.identifier).Parent.Parent);
            form.RenameMap(map, "Moved");
            Assert.Equal("Moved", treeNode(tree, map.identifier).Text);

            // Deleting the folder also removes the map inside it from the tree, from the open
            // pages and from storage.
            form.DeleteMap(folder);
            Assert.Null(treeNode(tree, map.identifier));
            Assert.Null(form.PageResMgr.GetMntPage(map.identifier));
            Assert.DoesNotContain(reload(form.SpaceModel).mapModels, m => m.identifier == map.identifier);
            form.Close();
        }

        [Fact]
        public void DropOntoOwnDescendantIsRefused()
        {
            MindNet form = newWindow();
            var tree = find<TreeView>(form, "treeView_File");
            form.NewFolder();
            TreeNode outer = tree.SelectedNode;
            outer.EndEdit(true);
            form.NewFolder();
            TreeNode inner = tree.SelectedNode;
            inner.EndEdit(true);
            Assert.Same(outer, inner.Parent);

            // Dragging outer onto its own child is refused, while dragging the top node onto the
            // same child gives Move, so the refusal comes from the descendant check and not from
            // the target.
            var e = drag(tree, outer, inner);
            raise(tree, "OnDragOver", e);
            Assert.Equal(DragDropEffects.None, e.Effect);
            e = drag(tree, tree.Nodes[0], inner);
            raise(tree, "OnDragOver", e);
            Assert.Equal(DragDropEffects.Move, e.Effect);
            form.Close();
        }

        [Fact]
        public void FileMenuJudgesTheRightClickedItem()
        {
            MindNet form = newWindow();
            var tree = find<TreeView>(form, "treeView_File");
            TreeNode rootNode = treeNode(tree, form.SpaceModel.rootFileIdentifier);
            form.NewMap();
            tree.SelectedNode = treeNode(tree, form.CurrentPage.MapModel.identifier);

            // The cursor is put over the root node because the opening handler selects the node
            // under the cursor, replacing the map selected just before.
            Cursor.Position = tree.PointToScreen(new Point(rootNode.Bounds.Left + 2, rootNode.Bounds.Top + rootNode.Bounds.Height / 2));
            var menu = (ContextMenuStrip)typeof(MindNet).GetField("contextMenu_File", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
            typeof(MindNet).GetMethod("contextMenu_File_Opening", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { menu, new System.ComponentModel.CancelEventArgs() });
            Assert.Same(rootNode, tree.SelectedNode);
            // For the root map the menu allows rename but not delete.
            Assert.False(menu.Items["menuItem_Delete"].Enabled);
            Assert.True(menu.Items["menuItem_Rename"].Enabled);
            form.Close();
        }

        [Fact]
        public void TabsFollowOpeningRenamingAndClosing()
        {
            MindNet form = newWindow();
            var tabs = find<FlowLayoutPanel>(form, "panel_Tabs");
            var root = (MMMapModel)form.SpaceModel.rootFileModle;
            // A fresh window shows a single tab, for its root map.
            Assert.Single(tabs.Controls);

            form.NewMap();
            var map = form.CurrentPage.MapModel;
            Assert.Equal(2, tabs.Controls.Count);
            var tab = tabs.Controls.Cast<PageTabControl>().Single(t => t.PageIndex == map.identifier);
            form.RenameMap(map, "计划");
            Assert.Equal("计划", tab.ContentLable.Text);
            Assert.Equal("计划", map.rootNodeModel.nodeString);

            // Clicking the first tab's label switches back to the root map.
            raise(((PageTabControl)tabs.Controls[0]).ContentLable, "OnClick", EventArgs.Empty);
            Assert.Same(root, form.CurrentPage.MapModel);
            // Closing the new map's tab removes the tab and its page and leaves the root map
            // current.
            raise(tab.PictureBox_DeleteBtn, "OnClick", EventArgs.Empty);
            Assert.Single(tabs.Controls);
            Assert.Null(form.PageResMgr.GetMntPage(map.identifier));
            Assert.Same(root, form.CurrentPage.MapModel);
            form.Close();
        }

        [Fact]
        public void ThumbnailOfEachTabGivesLayoutThatReflushViewMapsBack()
        {
            MindNet form = newWindow();
            var tool = find<SkinTool>(form, "skinTool");
            var map = form.CurrentPage.MapModel;
            var xml = XDocument.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "VerticalSkin_1_0.xml"));
            // Parallel arrays indexed by t: the tab to show, its control type, and the layout and
            // line type expected after choosing its thumbnail; e.g. t = 3 shows SkinTab4, picks
            // skin 8 and expects HoriLayout.
            var shows = new Action[] { () => tool.Tab1_MouseClick(null, null), () => tool.Tab2_MouseClick(null, null),
                () => tool.Tab3_MouseClick(null, null), () => tool.Tab4_MouseClick(null, null) };
            var types = new[] { typeof(SkinTab1), typeof(SkinTab2), typeof(SkinTab3), typeof(SkinTab4) };
            var layouts = new[] { PageLayoutType.VertiLayout, PageLayoutType.VertiLayout, PageLayoutType.Classical, PageLayoutType.HoriLayout };
            var lines = new[] { MMLineType.Normal, MMLineType.Poly, MMLineType.Normal, MMLineType.Normal };
            // A node's own colour wins over the skin's; a half-transparent one is shown opaque.
            var root = (MMNormalNode)form.CurrentPage.RootNode;
            // Alpha 128 is half transparent; the assert below expects the same RGB shown at full
            // alpha, whatever skin is chosen.
            root.NodeModel.contentColor = Color.FromArgb(128, 200, 100, 50);
            for (int t = 0; t < 4; t++)
            {
                shows[t]();
                Application.DoEvents();
                var tab = (BaseSkinTab)all(tool).First(c => c.GetType() == types[t]);
                // Models is indexed by skin id, so tab t offers skin t + 5.
                var thumb = tab.Models[t + 5];
                raise(thumb, "OnMouseClick", new MouseEventArgs(MouseButtons.Left, 1, 1, 1, 0));
                Assert.Equal(layouts[t], map.layoutType);
                Assert.Equal(lines[t], map.lineType);
                Assert.Equal(t + 5, map.skinIndex);
                Assert.Equal(Color.FromArgb(200, 100, 50), root.TextBox.BackColor);

                // Another tab is shown first, so ReflushView must itself bring back the tab that
                // owns the map's skin and move the frame onto its thumbnail.
                shows[(t + 1) % 4]();
                tool.ReflushView(map);
                Assert.True(tab.Visible);
                Assert.True(tab.SkinPictureFrame.Visible);
                Assert.Equal(thumb.Location, tab.SkinPictureFrame.Location);

                // The expected line colour is read from the skin file itself and compared with the
                // skin that the manager resolves for the map.
                var skin = xml.Root.Elements("Skin").Single(e => (int)e.Attribute("id") == t + 5);
                Assert.Equal(new MMSkinManager().ColorHx16toRGB((string)skin.Element("lineColor")), MMSkinManager.GetSkinModel(map).lineColor);
            }
            // Only the last choice, t = 3 with skin 8 and a horizontal layout, must remain in
            // storage.
            var stored = reload(form.SpaceModel).mapModels.Single(m => m.identifier == map.identifier);
            Assert.Equal(PageLayoutType.HoriLayout, stored.layoutType);
            Assert.Equal(8, stored.skinIndex);
            form.Close();
        }

        [Fact]
        public void SkinIndexOutOfRangeFallsBackToFirstSkin()
        {
            var map = new MMMapModel();
            map.layoutType = PageLayoutType.Classical;
            map.skinIndex = 19;
            // For the Classical layout id 19 is still resolved as itself, while 20 and -1 both
            // fall back to skin 0.
            Assert.Equal(19, MMSkinManager.GetSkinModel(map).id);
            map.skinIndex = 20;
            Assert.Equal(0, MMSkinManager.GetSkinModel(map).id);
            map.skinIndex = -1;
            Assert.Equal(0, MMSkinManager.GetSkinModel(map).id);
        }

        [Fact]
        public void SearchGroupsResultsByMapIgnoringCase()
        {
            MindNet form = newWindow();
            var root = (MMMapModel)form.SpaceModel.rootFileModle;
            addNode(root.rootNodeModel, "Apple pie");
            addNode(root.rootNodeModel, "banana");
            form.NewMap();
            var second = form.CurrentPage.MapModel;
            var hit = addNode(second.rootNodeModel, "green APPLE");
            var box = find<TextBox>(form, "textBox_Search");
            var tree = find<TreeView>(form, "treeView_Search");

            box.Text = "apple";
            // The second assignment adds a trailing space and must give the same groups, without
            // duplicates from the earlier search.
            box.Text = "apple ";
            // Two groups, one per map with a hit; case is ignored and "banana" is left out.
            Assert.Equal(2, tree.Nodes.Count);
            Assert.Equal(new[] { "Apple pie" }, treeNode(tree, root.identifier).Nodes.Cast<TreeNode>().Select(n => n.Text));
            TreeNode result = treeNode(tree, hit.identifier);
            // A hit's parent group carries the identifier of the map holding that node.
            Assert.Equal(second.identifier, result.Parent.Tag);

            // With the root map current, opening the result must switch to the map that holds it.
            form.OpenMap(root.identifier);
            form.OpenSearchResult(result);
            Assert.Same(second, form.CurrentPage.MapModel);
            // Clearing the box empties the result tree.
            box.Text = "";
            Assert.Empty(tree.Nodes);
            form.Close();
        }
    }
}
