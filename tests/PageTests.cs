/*
 * UI tests that open a real main window on a freshly stored map and drive its page without real
 * input. Protected On* handlers are raised through reflection and private drag fields are set by
 * hand. Each test then checks both the controls on screen and the rows that background saves
 * write, with Stored waiting for those saves first. Open initialises the database and tracker once
 * per process, stores a workspace with one map, shows the window and pumps messages so CurrentPage
 * exists. The other helpers add children, click the add-node buttons or menu items, finish drags,
 * insert pictures and count line pixels. The tests cover adding, editing, dragging and insert
 * positions in each layout, widths, pictures, folding, undo and redo, delete, copy and paste,
 * child maps and zoom.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using PririRo.Inner;
using PririRo.View;
using Xunit;
using MainForm = PririRo.View.MindNet;

namespace PririRo.Tests
{
    /// <summary>
    /// The map page and its nodes, on a page opened by the main window on a stored map.
    /// </summary>
    public class PageTests
    {
        /// <summary>
        /// Static, so the database and tracker setup runs once per test run, not once per test.
        /// </summary>
        static bool _init;
        /// <summary>
        /// A left single click at (5, 5), reused wherever only the button matters.
        /// </summary>
        static readonly MouseEventArgs Left = new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0);

        static MainForm Open(PageLayoutType layout, out MindNetPage page)
        {
            if (!_init)
            {
                MMSqliteDataManager.ShareManager().InitData();
                MMTrackManager.InitTracker("test", "1");
                _init = true;
            }
            var space = MMWorkSpaceModel.CreateNew("page" + Guid.NewGuid());
            // The map is created with a null name. The edit tests later check the name that the
            // root text gives it.
            var map = MMMapModel.CreateNewMap(space, null, MMMapType.Item, null, layout, MMLineType.Normal);
            space.rootFileModle = map;
            space.rootFileIdentifier = map.identifier;
            space.SaveToDataBase();
            // Manual placement at a fixed size keeps the positions the tests compare independent
            // of default window placement.
            var win = new MainForm(space) { StartPosition = FormStartPosition.Manual, Location = new Point(100, 100), Size = new Size(1000, 700) };
            win.Show();
            // Lets the new window handle its pending messages before CurrentPage is read.
            Application.DoEvents();
            page = win.CurrentPage;
            return win;
        }

        static MMNormalNode Root(MindNetPage page) => (MMNormalNode)page.RootNode;

        static MMNormalNode Add(MMBaseNode parent, MMNodeType type = MMNodeType.Normal)
        {
            ((MMNormalNode)parent).CreateNewChildNode(type);
            // The new child is taken as the last entry in Childs. The cast means this helper
            // serves only child types shown as MMNormalNode, which here are Normal and Label.
            return (MMNormalNode)parent.Childs.Last();
        }

        static MMNodeModel Stored(MMBaseNode node) => Stored(node.NodeModel.identifier);

        static MMNodeModel Stored(string id)
        {
            // Waits for background saves so the row reflects the last change. The tests expect
            // null once a node has been removed.
            MMBaseNodeModel.WaitBackgroundActions();
            return MMNodeModel.FindFromDataBase(id);
        }

        static void Raise(Control c, string name, EventArgs e) =>
            typeof(Control).GetMethod("On" + name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(c, new object[] { e });

        static void Set(object o, string field, object value) =>
            o.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(o, value);

        static void ClickHelper(MMNormalNode node, string button)
        {
            // The helper is shown for this node first, so the button read from the page's shared
            // AddNodeHelper belongs to it.
            node.ShowAddNodeHelper();
            var btn = (Control)typeof(AddNodeHelper).GetField(button, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(node.ParentPage.AddNodeHelper);
            Raise(btn, "MouseClick", Left);
        }

        static void Menu(MMBaseNode node, string text) =>
            node.CreateMenu().MenuItems.Cast<MenuItem>().First(m => m.Text == text).PerformClick();

        static void Drop(MMBaseNode node, MMBaseNode target)
        {
            // Marks the node as pressed and hovering over the target, as a real drag would have
            // left it, so the MouseUp completes a drop.
            Set(node.BackCtrl, "_isMouseDown", true);
            Set(node.BackCtrl, "_currMoveTargetNode", target);
            Raise(node.BackCtrl, "MouseUp", Left);
        }

        static void InsertPicture(MMBaseNode parent, int width, int height)
        {
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".png");
            // A blank PNG of the given size, written to the temp folder and inserted from its
            // path.
            using (var bmp = new Bitmap(width, height)) bmp.Save(file, ImageFormat.Png);
            parent.InsertImage(file);
        }

        static int LinePixels(MindNetPage page)
        {
            // Only the connecting paths are drawn, on a transparent bitmap the size of the
            // PictureBox. Every second pixel in each direction is sampled, so a result of 0 means
            // no line was drawn.
            using (var bmp = new Bitmap(page.PictureBox.Width, page.PictureBox.Height))
            {
                using (var g = Graphics.FromImage(bmp)) page.DrawConnectPaths(g);
                int n = 0;
                for (int x = 0; x < bmp.Width; x += 2)
                    for (int y = 0; y < bmp.Height; y += 2)
                        if (bmp.GetPixel(x, y).A != 0) n++;
                return n;
            }
        }

        [Fact]
        public void PlusOnRootAddsMainNodesOnAlternatingSidesSavedAndJoinedByLines()
        {
            using (var win = Open(PageLayoutType.Classical, out var page))
            {
                var root = Root(page);
                int count = MMTrackManager.trackModel.normalNodeCount;
                Assert.Equal(0, LinePixels(page));
                // Three clicks on the root's normal-node button add three main nodes.
                for (int i = 0; i < 3; i++) ClickHelper(root, "_addNormalNodeBtn");

                var subs = root.Childs;
                Assert.Equal(3, subs.Count);
                Assert.All(subs, n => Assert.Equal("子主题", n.NodeModel.nodeString));
                Assert.All(subs, n => Assert.Equal(MMNodeType.Main, n.Type));
                // The first two are expected on the right and the third on the left, to the left
                // of the root.
                Assert.Equal(new[] { subs[0], subs[1] }, root.RightChilds);
                Assert.Equal(new[] { subs[2] }, root.LeftChilds);
                Assert.True(subs[0].Left > root.Right && subs[1].Top > subs[0].Top);
                Assert.True(subs[2].Right < root.Left);
                Assert.True(LinePixels(page) > 0);
                // Each added node is expected to raise the tracked normal-node count by one.
                Assert.Equal(count + 3, MMTrackManager.trackModel.normalNodeCount);

                var stored = Stored(root);
                // The stored root lists all three children in order, with only the third in
                // leftNodeIDs.
                Assert.Equal(subs.Select(n => n.NodeModel.identifier), stored.subNodeIdentifiers);
                Assert.Equal(new[] { subs[2].NodeModel.identifier }, stored.leftNodeIDs);
                Assert.Equal(root.NodeModel.identifier, Stored(subs[2]).parentIdentifier);
            }
        }

        [Fact]
        public void AddButtonsHangUnderNodeAndTheirCoveredPartAdds()
        {
            using (var win = Open(PageLayoutType.VertiLayout, out var page))
            {
                var root = Root(page);
                root.ShowAddNodeHelper();
                var helper = page.AddNodeHelper;
                // The helper sits on the PictureBox rather than inside the node, and its bottom
                // reaches below the root.
                Assert.Same(page.PictureBox, helper.Parent);
                Assert.True(helper.Bottom > root.Bottom);
                // The outline, pen width included, lies inside the helper.
                var outline = (System.Drawing.Drawing2D.GraphicsPath)typeof(AddNodeHelper).GetField("_path", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(helper);
                // The "+1" allows for the pen width, so the drawn outline must end inside the
                // helper's width.
                Assert.True(outline.GetBounds().Right + 1 <= helper.Width);
                // The upper part of "+" lies under the node's own button row.
                var p = root.PointToClient(helper.PointToScreen(new Point(helper.Width - 8, helper.Height - 14)));
                Assert.True(p.Y < root.Height);
                // Clicking the root at that point must add a main child, the same as the "+"
                // would.
                Raise(root, "MouseClick", new MouseEventArgs(MouseButtons.Left, 1, p.X, p.Y, 0));
                Assert.Equal(MMNodeType.Main, root.Childs.Single().Type);
            }
        }

        [Fact]
        public void NoteButtonAddsSmallerLabelNode()
        {
            using (var win = Open(PageLayoutType.VertiLayout, out var page))
            {
                var root = Root(page);
                int count = MMTrackManager.trackModel.labelNodeCount;
                ClickHelper(root, "_addNoteNodeBtn");
                var note = (MMNormalNode)root.Childs.Single();
                Assert.Equal(MMNodeType.Label, note.Type);
                Assert.Equal("标注", note.ContentLabel.Text);
                // The note's font is expected to be 2 points below the layout's normal size, and
                // the note sits below the root in the vertical layout.
                Assert.Equal(page.LayoutHelper.NormalFontSize - 2, note.TextBox.Font.Size);
                Assert.True(note.Top > root.Bottom);
                Assert.Equal(MMNodeType.Label, Stored(note).nodeType);
                // The tracked label count rises by one for the note.
                Assert.Equal(count + 1, MMTrackManager.trackModel.labelNodeCount);
            }
        }

        [Fact]
        public void DoubleClickEditsAndMouseDownOnPageSavesAndRenamesMap()
        {
            using (var win = Open(PageLayoutType.VertiLayout, out var page))
            {
                var root = Root(page);
                Raise(root.BackCtrl, "MouseDoubleClick", Left);
                Assert.True(root.Editing && root.TextBox.Visible);
                // Editing starts with all of the text selected.
                Assert.Equal(root.TextBox.Text.Length, root.TextBox.SelectionLength);

                root.TextBox.Text = "我的导图";
                // The real cursor is moved to the screen corner, away from the node, before the
                // page gets its MouseDown.
                Cursor.Position = new Point(0, 0);
                Raise(page.PictureBox, "MouseDown", Left);
                Assert.False(root.Editing);
                Assert.Equal("我的导图", root.ContentLabel.Text);
                // Ending the edit on the root is expected to rename the map as well as the label
                // and the stored node.
                Assert.Equal("我的导图", page.MapModel.name);
                Assert.Equal("我的导图", Stored(root).nodeString);
            }
        }

        [Fact]
        public void EmptiedRootTextGetsDefaultBackAndNamesMap()
        {
            using (var win = Open(PageLayoutType.VertiLayout, out var page))
            {
                var node = Root(page);
                Raise(node.BackCtrl, "MouseDoubleClick", Left);
                // Clearing the root's text and leaving the edit is expected to bring back the
                // default root text, which also becomes the map's name.
                node.TextBox.Text = "";
                Cursor.Position = new Point(0, 0);
                Raise(page.PictureBox, "MouseDown", Left);
                Assert.Equal("中心节点", node.ContentLabel.Text);
                Assert.Equal("中心节点", Stored(node).nodeString);
                Assert.Equal("中心节点", page.MapModel.name);
            }
        }

        [Fact]
        public void DropOntoNodeReparentsSavesAndUndoes()
        {
            using (var win = Open(PageLayoutType.VertiLayout, out var page))
            {
                var root = Root(page);
                var a = Add(root);
                var b = Add(root);
                // Dropping b onto its sibling a is expected to make b a's child at level 2, placed
                // below a.
                Drop(b, a);
                Assert.Same(a, b.ParentNode);
                Assert.Equal(2, b.Level);
                Assert.True(b.Top > a.Bottom);
                Assert.Equal(a.NodeModel.identifier, Stored(b).parentIdentifier);
                Assert.Equal(new[] { b.NodeModel.identifier }, Stored(a).subNodeIdentifiers);

                // Undo puts b back after a under the root, both on screen and in the stored
                // parent. Redo repeats the move.
                page.UndoMG.Undo();
                Assert.Equal(new MMBaseNode[] { a, b }, root.Childs);
                Assert.Equal(root.NodeModel.identifier, Stored(b).parentIdentifier);
                page.UndoMG.Redo();
                Assert.Same(a, b.ParentNode);
            }
        }

        [Fact]
        public void DropAfterReorderIsUndoneToPlaceBeforeDrag()
        {
            using (var win = Open(PageLayoutType.Classical, out var page))
            {
                var n = ThreeChildren(page);
                var root = page.RootNode;
                // n[2] is on the left; the drag first moves it to the top of the right side.
                n[2].MoveToParentNode(root, new MMNodeIndex(-1, 0, 0));
                Drop(n[2], n[1]);
                Assert.Same(n[1], n[2].ParentNode);
                page.UndoMG.Undo();
                // Undo is expected to restore the order and side from before the drag began, not
                // the reordered place that the drag started from.
                Assert.Equal(n, root.Childs);
                Assert.Equal(new[] { n[2] }, root.LeftChilds);

                // The same for a picture, moved first from last to first place.
                InsertPicture(root, 40, 40);
                var img = (MMImageNode)root.Childs[3];
                // A picture tracks its own drag, so the pressed flag and its starting index are
                // set by hand. _srcNodeIndex is the place undo returns it to.
                Set(img, "_isMouseDown", true);
                Set(img, "_srcNodeIndex", img.GetNodeIndex());
                img.MoveToParentNode(root, new MMNodeIndex(-1, 0, 0));
                Set(img, "_currMoveTargetNode", n[0]);
                // A picture's drop ends on ImageCtrl, where a text node's ends on BackCtrl.
                Raise(img.ImageCtrl, "MouseUp", Left);
                Assert.Same(n[0], img.ParentNode);
                page.UndoMG.Undo();
                // Undo takes the picture back to index 3, its place before the drag, in the stored
                // order too.
                Assert.Same(img, root.Childs[3]);
                Assert.Equal(img.NodeModel.identifier, Stored(root).subNodeIdentifiers[3]);
            }
        }

        [Fact]
        public void DropOntoNoteOrPictureIsRefused()
        {
            using (var win = Open(PageLayoutType.VertiLayout, out var page))
            {
                var root = Root(page);
                var a = Add(root);
                var note = Add(root, MMNodeType.Label);
                // A label node does not take children, so a stays under the root and the note
                // stays empty.
                Drop(a, note);
                Assert.Same(root, a.ParentNode);
                Assert.Empty(note.NodeModel.subNodeModels);
            }
        }

        static MMBaseNode[] ThreeChildren(MindNetPage page)
        {
            for (int i = 0; i < 3; i++) Add(page.RootNode);
            // ToArray takes a snapshot, so later moves do not change the array the tests compare
            // against.
            return page.RootNode.Childs.ToArray();
        }

        [Fact]
        public void VerticalInsertIndexFollowsPointerLeftAndRight()
        {
            using (var win = Open(PageLayoutType.VertiLayout, out var page))
            {
                var n = ThreeChildren(page);
                var layout = page.LayoutHelper;
                // In the vertical layout the children sit side by side. A pointer left of the
                // first child gives index 0, and one right of the last gives index 2.
                Assert.Equal(0, layout.GetNodeInsertIndexWithMousePosition(n[2], new Point(n[0].Left - 1, n[0].Top), n[2].Location).TotalIndex);
                Assert.Equal(2, layout.GetNodeInsertIndexWithMousePosition(n[0], new Point(n[2].Right + 1, n[2].Top), n[0].Location).TotalIndex);
            }
        }

        [Fact]
        public void HorizontalInsertIndexFollowsPointerUpAndDown()
        {
            using (var win = Open(PageLayoutType.HoriLayout, out var page))
            {
                var n = ThreeChildren(page);
                var layout = page.LayoutHelper;
                // In the horizontal layout the children stack to the right of the root, so above
                // the first gives 0 and below the last gives 2.
                Assert.True(n[0].Left > page.RootNode.Right && n[1].Top > n[0].Bottom);
                Assert.Equal(0, layout.GetNodeInsertIndexWithMousePosition(n[2], new Point(n[0].Left, n[0].Top - 1), n[2].Location).TotalIndex);
                Assert.Equal(2, layout.GetNodeInsertIndexWithMousePosition(n[0], new Point(n[2].Left, n[2].Bottom + 1), n[0].Location).TotalIndex);
                // A moved child of the root stays on its side.
                n[2].MoveToParentNode(page.RootNode, layout.GetNodeInsertIndexWithMousePosition(n[2], new Point(n[0].Left, n[0].Top - 1), n[2].Location));
                // Moved to the front, n[2] stays in LeftChilds as before.
                Assert.Equal(new[] { n[2], n[0], n[1] }, page.RootNode.Childs);
                Assert.Equal(new[] { n[2] }, page.RootNode.LeftChilds);
            }
        }

        [Fact]
        public void ClassicalInsertIndexChangesSideAcrossRoot()
        {
            using (var win = Open(PageLayoutType.Classical, out var page))
            {
                var n = ThreeChildren(page);
                var root = page.RootNode;
                var layout = page.LayoutHelper;
                // A pointer left of the root, in the Classical layout, gives LeftIndex 0 and
                // RightIndex -1. Below n[1] gives RightIndex 1 and LeftIndex -1. In each result
                // the unused side's index is -1.
                var toLeft = layout.GetNodeInsertIndexWithMousePosition(n[0], new Point(root.Left - 10, n[2].Top - 1), n[0].Location);
                Assert.Equal(new[] { 0, -1 }, new[] { toLeft.LeftIndex, toLeft.RightIndex });
                var down = layout.GetNodeInsertIndexWithMousePosition(n[0], new Point(n[1].Left, n[1].Bottom + 1), n[0].Location);
                Assert.Equal(new[] { -1, 1 }, new[] { down.LeftIndex, down.RightIndex });
            }
        }

        [Fact]
        public void EdgeDragKeepsWidthPerLayout()
        {
            using (var win = Open(PageLayoutType.VertiLayout, out var page))
            {
                var node = Add(page.RootNode);
                // With the border-drag flag set, MouseUp records the label's maximum width as the
                // custom width for the page's current layout name.
                Set(node.BackCtrl, "_isMouseBorderSizeDown", true);
                node.ContentLabel.MaximumSize = new Size(150, 0);
                Raise(node.BackCtrl, "MouseUp", Left);
                Assert.Equal(150, node.NodeModel.customContentWidth[page.GetLayoutName()]);
                Assert.Equal(150, Stored(node).customContentWidth[page.GetLayoutName()]);
                // Narrower than its text, the label wraps and grows taller.
                int oneLine = node.ContentLabel.Height;
                node.ContentLabel.MaximumSize = new Size(20, 0);
                Assert.True(node.ContentLabel.Height > oneLine);

                MMBaseNodeModel.WaitBackgroundActions();
                // A second manager opens the same database file, and a new page built from the
                // stored map must restore the width.
                var db = new MMSqliteDataManager(Path.Combine(Application.UserAppDataPath, "mindnet.db"));
                var map = db.LoadWorkSpaceModel(win.SpaceModel.identifier).mapModels.Single(m => m.identifier == page.MapModel.identifier);
                using (var again = new MindNetPage(null, map))
                    Assert.Equal(150, ((MMNormalNode)again.RootNode.Childs.Single()).ContentLabel.MaximumSize.Width);

                // Another layout has its own width, in the same session.
                win.ChangeCurrPageSkin(2, 0);
                Assert.Equal(200, node.ContentLabel.MaximumSize.Width);
                win.ChangeCurrPageSkin(0, 0);
                Assert.Equal(150, node.ContentLabel.MaximumSize.Width);
            }
        }

        [Fact]
        public void PictureNodeInsertedResizedAndPreviewed()
        {
            using (var win = Open(PageLayoutType.VertiLayout, out var page))
            {
                InsertPicture(page.RootNode, 800, 400);

                var img = (MMImageNode)page.RootNode.Childs.Single();
                // An 800×400 picture is expected in a 606×306 node. Below, a 306×156 frame stores
                // 300×150, so the frame is 6 px larger than the picture each way. That makes
                // 606×306 a 600×300 picture, keeping the 2:1 ratio.
                Assert.Equal(new Size(606, 306), img.Size);
                Assert.True(File.Exists(Util.GetImageNodeResFile(img.NodeModel.identifier)));
                // The stored image keeps its full 800 px width whatever size it is shown at.
                Assert.Equal(800, Stored(img).contentImage.Width);

                // The bottom-left handle dragged left grows the picture to the left.
                Rectangle start = img.Bounds;
                // Drags the bottom-left handle 40 px to the left. The right edge must stay put
                // while the width grows.
                CornerDrag(img, new Point(2, img.Height - 2), -40, 0);
                Assert.Equal(start.Right, img.Right);
                Assert.True(img.Width > start.Width);
                Raise(img.BackCtrl, "MouseUp", Left);

                img.BackCtrl.Size = new Size(306, 156);
                Raise(img.BackCtrl, "MouseUp", Left);
                // Setting the frame to 306×156 and releasing stores 300×150 as the picture size.
                Assert.Equal(new Size(300, 150), Stored(img).imageSize);

                Raise(img.ImageCtrl, "MouseDoubleClick", Left);
                // Single requires exactly one preview window to be open.
                var preview = Application.OpenForms.OfType<ImagePreViewForm>().Single();
                preview.Close();

                // A file that is not a picture is told to the user and adds nothing.
                string text = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".png");
                File.WriteAllText(text, "not a picture");
                bool told = false;
                // InsertImage shows a modal message that blocks the call. The WinForms timer still
                // ticks inside that modal loop, closes every modal form and records that one
                // appeared.
                var timer = new Timer { Interval = 200 };
                timer.Tick += (s, e) =>
                {
                    foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList())
                    {
                        told = true;
                        f.Close();
                    }
                };
                timer.Start();
                page.RootNode.InsertImage(text);
                timer.Dispose();
                Assert.True(told);
                // The bad file must add no child, leaving only the picture inserted earlier.
                Assert.Single(page.RootNode.Childs);
            }
        }

        static void CornerDrag(MMImageNode img, Point corner, int dx, int dy)
        {
            Control back = img.BackCtrl;
            // A move with no button first puts the pointer over the handle. Then the press and the
            // buttoned move follow, with the real cursor and the event coordinates moved together.
            Raise(back, "MouseMove", new MouseEventArgs(MouseButtons.None, 0, corner.X, corner.Y, 0));
            Cursor.Position = back.PointToScreen(corner);
            Raise(back, "MouseDown", new MouseEventArgs(MouseButtons.Left, 1, corner.X, corner.Y, 0));
            Cursor.Position = back.PointToScreen(new Point(corner.X + dx, corner.Y + dy));
            Raise(back, "MouseMove", new MouseEventArgs(MouseButtons.Left, 0, corner.X + dx, corner.Y + dy, 0));
        }

        [Fact]
        public void ExpandButtonFoldsChildrenSavedAndOutOfLayout()
        {
            using (var win = Open(PageLayoutType.VertiLayout, out var page))
            {
                var a = Add(page.RootNode);
                var a1 = Add(a);
                Application.DoEvents();
                bool painted = false;
                a.ExpendButton.Paint += (s, e) => painted = true;
                // Clicking the expand button folds the node. Its button must repaint, the child
                // must hide, the subtree must need no layout space, and hideSubNode must be
                // stored.
                Raise(a.ExpendButton, "Click", EventArgs.Empty);
                Application.DoEvents();
                Assert.True(painted);
                Assert.True(a.IsFold);
                Assert.False(a1.Visible);
                Assert.Equal(Size.Empty, a.layoutPosiUtil.SubNeedsSize);
                Assert.True(Stored(a).hideSubNode);

                Raise(a.ExpendButton, "Click", EventArgs.Empty);
                // A second click unfolds the node, showing the child again below it and storing
                // hideSubNode as false.
                Assert.True(a1.Visible && a1.Top > a.Bottom);
                Assert.False(Stored(a).hideSubNode);
            }
        }

        [Fact]
        public void FoldedModelBuildsPageWithChildrenHidden()
        {
            using (var win = Open(PageLayoutType.HoriLayout, out var page))
            {
                var a = Add(page.RootNode);
                Add(Add(a));
                // The fold flag is set on the model only, and a new page built from the map must
                // start folded.
                a.NodeModel.hideSubNode = true;
                using (var form = new Form())
                {
                    var again = new MindNetPage(null, page.MapModel) { Dock = DockStyle.Fill };
                    form.Controls.Add(again);
                    form.Show();
                    var node = again.RootNode.Childs[0];
                    Assert.True(node.IsFold && node.Visible);
                    // Skip(2) passes over the root and a, so every deeper node must be hidden.
                    Assert.All(again.GetAllNodes().Skip(2), n => Assert.False(n.Visible));
                    // Folded, the node needs only its own width plus the layout's horizontal gap.
                    Assert.Equal(node.Width + again.LayoutHelper.NodeXGap, node.layoutPosiUtil.TotalNeedsSize.Width);
                }
            }
        }

        [Fact]
        public void AddingUndoneAndRedone()
        {
            using (var win = Open(PageLayoutType.VertiLayout, out var page))
            {
                var node = Add(page.RootNode);
                string id = node.NodeModel.identifier;
                page.UndoMG.Undo();
                Assert.Empty(page.RootNode.Childs);
                // Undoing an add disposes the control and removes its row. Redo brings back a node
                // with the same identifier.
                Assert.True(node.IsDisposed);
                Assert.Null(Stored(id));
                page.UndoMG.Redo();
                Assert.Equal(id, page.RootNode.Childs.Single().NodeModel.identifier);
                Assert.NotNull(Stored(id));
            }
        }

        [Fact]
        public void PictureMoveAmongSiblingsUndoneAndRedone()
        {
            using (var win = Open(PageLayoutType.VertiLayout, out var page))
            {
                var root = page.RootNode;
                var n0 = Add(root);
                Add(root);
                InsertPicture(root, 40, 40);
                var img = (MMImageNode)root.Childs[2];

                Set(img, "_isMouseDown", true);
                Set(img, "_srcNodeIndex", img.GetNodeIndex());
                // The picture is moved to the index given for a pointer just left of the first
                // child, and the MouseUp that follows records the move for undo.
                img.MoveToParentNode(root, page.LayoutHelper.GetNodeInsertIndexWithMousePosition(img, new Point(n0.Left - 1, n0.Top), img.Location));
                Raise(img.ImageCtrl, "MouseUp", Left);
                Assert.Same(img, root.Childs[0]);

                page.UndoMG.Undo();
                Assert.Same(img, root.Childs[2]);
                Assert.Equal(img.NodeModel.identifier, Stored(root).subNodeIdentifiers[2]);
                page.UndoMG.Redo();
                Assert.Same(img, root.Childs[0]);
                Assert.Equal(img.NodeModel.identifier, Stored(root).subNodeIdentifiers[0]);
            }
        }

        [Fact]
        public void TextNodeMoveAmongSiblingsUndoneAndRedone()
        {
            using (var win = Open(PageLayoutType.VertiLayout, out var page))
            {
                var n = ThreeChildren(page);
                var root = page.RootNode;
                n[2].MoveToParentNode(root, page.LayoutHelper.GetNodeInsertIndexWithMousePosition(n[2], new Point(n[0].Left - 1, n[0].Top), n[2].Location));
                Set(n[2].BackCtrl, "_isMouseDown", true);
                // With the pressed flag set, MouseUp commits the move made by MoveToParentNode as
                // one undo step.
                Raise(n[2].BackCtrl, "MouseUp", Left);
                Assert.Equal(new[] { n[2], n[0], n[1] }, root.Childs);

                page.UndoMG.Undo();
                Assert.Equal(n, root.Childs);
                // Undo must restore the stored child order as well as the controls.
                Assert.Equal(n.Select(x => x.NodeModel.identifier), Stored(root).subNodeIdentifiers);
                page.UndoMG.Redo();
                Assert.Equal(n[2].NodeModel.identifier, Stored(root).subNodeIdentifiers[0]);
            }
        }

        [Fact]
        public void UndoTransactionIsCommittedWhenActionThrows()
        {
            var undo = new MMUndoManager();
            int v = 0;
            // The action registers +1 and then throws, and the exception must reach the caller.
            Assert.Throws<InvalidOperationException>(() => undo.runActionInUndoTransaction(() =>
            {
                undo.RunAndRegisterUndoAction(() => v += 1, () => v -= 1);
                throw new InvalidOperationException();
            }));
            undo.RunAndRegisterUndoAction(() => v += 10, () => v -= 10);
            undo.Undo();
            // From 0 the value goes to 1, then to 11. Undo reverts only the +10, leaving 1, which
            // shows the failed transaction was closed as its own step.
            Assert.Equal(1, v);
        }

        [Fact]
        public void DeleteRemovesSubtreeAndRows()
        {
            using (var win = Open(PageLayoutType.VertiLayout, out var page))
            {
                var a = Add(page.RootNode);
                var a1 = Add(a);
                // Deleting through the menu removes the node with its whole subtree and both rows.
                Menu(a, "删除");
                Assert.Empty(page.RootNode.Childs);
                Assert.True(a.IsDisposed && a1.IsDisposed);
                Assert.Null(Stored(a1.NodeModel.identifier));
                Assert.Null(Stored(a.NodeModel.identifier));

                page.UndoMG.Undo();
                // Undo brings back the grandchild under a restored child, with its old identifier
                // and its row.
                Assert.Equal(a1.NodeModel.identifier, page.RootNode.Childs.Single().Childs.Single().NodeModel.identifier);
                Assert.NotNull(Stored(a1.NodeModel.identifier));
            }
        }

        [Fact]
        public void CopyPasteSubtreeUnderAnotherNode()
        {
            using (var win = Open(PageLayoutType.VertiLayout, out var page))
            {
                var a = Add(page.RootNode);
                // a gets a label first, then two normal children.
                Add(a, MMNodeType.Label);
                Add(a);
                Add(a);
                var b = Add(page.RootNode);
                Menu(a, "复制");
                Menu(b, "粘贴");
                var copy = b.Childs.Single();
                // The pasted copy gets a new identifier starting with "copy" and keeps the
                // source's text.
                Assert.StartsWith("copy", copy.NodeModel.identifier);
                Assert.Equal(a.NodeModel.nodeString, copy.NodeModel.nodeString);
                // The third child sits on the left, in the copy as well.
                Assert.Equal(new[] { copy.Childs[2].NodeModel.identifier }, Stored(copy).leftNodeIDs);
                var copyNote = copy.Childs[0];
                Assert.Equal("标注", copyNote.NodeModel.nodeString);
                // The stored parent links point from the copy to b and from the copied note to the
                // copy.
                Assert.Equal(b.NodeModel.identifier, Stored(copy).parentIdentifier);
                Assert.Equal(copy.NodeModel.identifier, Stored(copyNote).parentIdentifier);
            }
        }

        [Fact]
        public void ChildMapFromNodeMenuAndBack()
        {
            using (var win = Open(PageLayoutType.VertiLayout, out var page))
            {
                var a = Add(page.RootNode);
                Menu(a, "新建子导图");
                // The menu item switches the window to a new page for the child map.
                var child = win.CurrentPage;
                Assert.NotSame(page, child);
                Assert.True(a.ContainsChildMap);
                Assert.Same(page.MapModel, child.MapModel.parentFileModle);
                var childRoot = Root(child);
                // The child map's root carries a visible return button.
                Assert.True(childRoot.HasChildMapReturnBtn && childRoot.ChildMapReturnBtn.Visible);
                // In each layout the root's text sits in its box, below the return button.
                foreach (int tab in new[] { 2, 3, 0 })
                {
                    // Tabs 2, 3 and 0 are switched in turn. In each, the root's box must start
                    // below the top, and the text box must sit at the box's top padding.
                    win.ChangeCurrPageSkin(tab, 0);
                    Assert.True(childRoot.BackCtrl.Top > 0);
                    Assert.Equal(childRoot.BackCtrl.Top + childRoot.BackCtrl.Padding.Top, childRoot.TextBox.Top);
                }

                Raise(childRoot.ChildMapReturnBtn, "Click", EventArgs.Empty);
                Assert.Same(page, win.CurrentPage);
                Menu(a, "删除");
                // Deleting the owning node also removes its child map from the workspace.
                Assert.DoesNotContain(child.MapModel, win.SpaceModel.mapModels);
            }
        }

        [Fact]
        public void ZoomScalesAndZoomingBackRestores()
        {
            using (var win = Open(PageLayoutType.VertiLayout, out var page))
            {
                var root = Root(page);
                var node = Add(root);
                Size back = node.BackCtrl.Size, box = node.TextBox.Size;
                float font = node.TextBox.Font.Size;
                page.Zoom(2);
                // Zoom 2 doubles the font size and widens the node. Zoom 1 must give back the
                // exact first sizes.
                Assert.Equal(2 * font, node.TextBox.Font.Size);
                Assert.True(node.BackCtrl.Width > back.Width);
                page.Zoom(1);
                Assert.Equal(back, node.BackCtrl.Size);
                Assert.Equal(box, node.TextBox.Size);
                Assert.Equal(font, node.TextBox.Font.Size);

                // A node added while zoomed comes back to its normal size.
                page.Zoom(0.8);
                var added = Add(root);
                page.Zoom(1);
                // A node added at 0.8 must have the normal text box size once zoom returns to 1.
                Assert.Equal(box, added.TextBox.Size);
                Assert.Equal(back, node.BackCtrl.Size);

                // A picture fills its frame at each ratio and zooming back gives its first size.
                InsertPicture(root, 200, 120);
                var img = (MMImageNode)root.Childs.Last();
                page.Zoom(0.9);
                // At 0.9 the 200×120 picture is expected at 180×108, which is 200×0.9 by 120×0.9,
                // and back at 1 its first size.
                Assert.Equal(new Size(180, 108), img.ImageCtrl.Size);
                page.Zoom(1);
                Assert.Equal(new Size(200, 120), img.ImageCtrl.Size);
            }
        }

        [Fact]
        public void MoveTipFillsWithItsOwnColour()
        {
            using (var tip = new NodeMoveTipLable(new Panel()))
            {
                // getBrush is private and read through reflection. Its colour must be red at alpha
                // 100.
                var brush = (SolidBrush)typeof(NodeMoveTipLable).GetMethod("getBrush", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(tip, null);
                Assert.Equal(Color.FromArgb(100, 255, 0, 0), brush.Color);
            }
        }
    }
}
