/*
 * Runs xUnit checks of the SQLite storage of workspaces, maps and nodes. Each test builds models
 * in memory, saves them, and reads them back either through a new MMSqliteDataManager opened on
 * the same file or through the shared manager's table lookups. NewSpaceWithMap gives a saved
 * workspace whose root file is one new map. NewNode gives a node with a fractional bold font.
 * Tests that add or delete nodes call MMBaseNodeModel.WaitBackgroundActions before reading, so the
 * pending background actions finish first.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using PririRo.Inner;
using Xunit;

namespace PririRo.Tests
{
    public class DataTests
    {
        /// <summary>
        /// Points at mindnet.db in the per-user application data folder; the tests share this file
        /// and check only the rows of the objects they create.
        /// </summary>
        static string DbPath => Path.Combine(Application.UserAppDataPath, "mindnet.db");

        static MMNodeModel NewNode(string text, MMNodeType type = MMNodeType.Normal)
        {
            // The font is 10.5-point bold, so both the fractional size and the style are checked
            // after a round trip.
            return new MMNodeModel { nodeType = type, nodeString = text, font = new Font("微软雅黑", 10.5f, FontStyle.Bold) };
        }

        static MMMapModel NewSpaceWithMap(out MMWorkSpaceModel space)
        {
            space = MMWorkSpaceModel.CreateNew("测试");
            MMMapModel map = MMMapModel.CreateNewMap(space, null, MMMapType.Item, null, PageLayoutType.HoriLayout, MMLineType.Normal);
            // The root file is set before SaveToDataBase, so the saved workspace refers to this
            // map.
            space.rootFileModle = map;
            space.rootFileIdentifier = map.identifier;
            space.SaveToDataBase();
            return map;
        }

        // A stored workspace comes back from a fresh start with its maps and node trees
        [Fact]
        public void WorkspaceIsReadBackWithTextSidesFoldWidthsFontAndPicture()
        {
            MMWorkSpaceModel space;
            MMMapModel map = NewSpaceWithMap(out space);
            MMNodeModel root = map.rootNodeModel;
            var subs = new List<MMNodeModel>();
            for (int i = 0; i < 5; i++)
            {
                MMNodeModel sub = NewNode("子标题" + i);
                if (i == 0)
                {
                    sub.hideSubNode = true;
                    sub.textColor = Color.Red;
                    sub.AddCustomContentWidth("HoriLayout", 150);
                }
                root.AddSubModel(sub);
                subs.Add(sub);
            }
            MMNodeModel picture = NewNode("", MMNodeType.Image);
            picture.contentImage = new Bitmap(30, 20);
            picture.imageSize = new Size(60, 40);
            subs[0].AddSubModel(picture);
            // Lets the pending background actions finish before a second manager reads the same
            // file.
            MMBaseNodeModel.WaitBackgroundActions();

            // A new manager is opened on the same file, so the checks see what was stored rather
            // than the objects built above.
            var data = new MMSqliteDataManager(DbPath);
            data.InitData();
            MMWorkSpaceModel loaded = data.GetWorkSpaceModel(space.identifier);

            Assert.Equal("测试", loaded.name);
            MMMapModel loadedMap = Assert.Single(loaded.mapModels);
            // The root file is the same instance as the only entry in mapModels, not a second
            // copy.
            Assert.Same(loadedMap, loaded.rootFileModle);
            Assert.Equal("中心节点", loadedMap.name);
            Assert.Equal(PageLayoutType.HoriLayout, loadedMap.layoutType);
            MMNodeModel loadedRoot = loadedMap.rootNodeModel;
            Assert.Equal("中心节点", loadedRoot.nodeString);
            Assert.Equal(MMNodeType.Root, loadedRoot.nodeType);
            Assert.Equal(subs.Select(s => s.nodeString), loadedRoot.subNodeModels.Select(s => s.nodeString));
            // AddSubModel's balancing: right, right, then left while the right side has more
            Assert.Equal(new[] { 0, 1, 4 }.Select(i => subs[i].identifier), loadedRoot.rightNodeModels.Select(s => s.identifier));
            // Traced: after subs 0 and 1 the right side has 2, so subs 2 and 3 go left; with 2 on
            // each side, sub 4 goes right, giving right 0, 1, 4 and left 2, 3.
            Assert.Equal(new[] { 2, 3 }.Select(i => subs[i].identifier), loadedRoot.leftNodeModels.Select(s => s.identifier));
            Assert.Equal(loadedRoot.leftNodeModels.Select(s => s.identifier), loadedRoot.leftNodeIDs);

            var first = (MMNodeModel)loadedRoot.subNodeModels[0];
            Assert.Same(loadedRoot, first.parentNodeModel);
            Assert.Same(loadedMap, first.mapModel);
            Assert.True(first.hideSubNode);
            Assert.False(((MMNodeModel)loadedRoot.subNodeModels[1]).hideSubNode);
            Assert.Equal(10.5f, first.font.Size);
            Assert.Equal(FontStyle.Bold, first.font.Style);
            // The colours are compared as ARGB because Color equality also compares the name, and
            // a colour rebuilt from a stored value is not equal to the named Color.Red.
            Assert.Equal(Color.Red.ToArgb(), first.textColor.ToArgb());
            Assert.Equal(150, first.customContentWidth["HoriLayout"]);

            var loadedPicture = (MMNodeModel)Assert.Single(first.subNodeModels);
            Assert.Equal(MMNodeType.Image, loadedPicture.nodeType);
            // Display size and bitmap size are stored apart: the picture shows at 60 × 40 on
            // screen while its bitmap is 30 × 20.
            Assert.Equal(new Size(60, 40), loadedPicture.imageSize);
            Assert.Equal(new Size(30, 20), loadedPicture.contentImage.Size);
        }

        // An id in the settings that matches no workspace gives null (Program then shows the chooser)
        [Fact]
        public void UnknownWorkspaceIdGivesNull()
        {
            var data = new MMSqliteDataManager(DbPath);
            data.InitData();
            Assert.Null(data.GetWorkSpaceModel("no-such-workspace"));
            Assert.Null(data.LoadWorkSpaceModel("no-such-workspace"));
        }

        // The stored font and width texts read back through StringToDictionary whatever the
        // culture; a fractional size such as 10.5 keeps the font and the fields read after it.
        [Fact]
        public void StoredFontAndWidthTextsReadBackUnderCommaDecimalCulture()
        {
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            try
            {
                // German formatting writes 10.5 as 10,5, so a text written with the current
                // culture would not match the checks below.
                Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
                MMNodeModel node = NewNode("字体");
                node.contentColor = Color.Blue;
                node.AddCustomContentWidth("VertiLayout", 120);
                node.SaveToDataBase();

                NodeTable row = MMSqliteDataManager.ShareManager().DataBase.Find<NodeTable>(node.identifier);
                Dictionary<string, string> font = MMSqliteDataManager.StringToDictionary(row.font);
                Assert.Equal("10.5", font["size"]);
                // The style is kept as the enum's integer value, which is 1 for Bold.
                Assert.Equal(((int)FontStyle.Bold).ToString(), font["style"]);
                Assert.Equal("120", MMSqliteDataManager.StringToDictionary(row.customContentWidth)["VertiLayout"]);
                // Null or empty text gives null rather than an empty dictionary.
                Assert.Null(MMSqliteDataManager.StringToDictionary(null));
                Assert.Null(MMSqliteDataManager.StringToDictionary(""));

                MMNodeModel loaded = MMNodeModel.FindFromDataBase(node.identifier);
                Assert.Equal(10.5f, loaded.font.Size);
                Assert.Equal(Color.Blue.ToArgb(), loaded.contentColor.ToArgb());
                Assert.Equal(120, loaded.customContentWidth["VertiLayout"]);
            }
            finally
            {
                // The culture is put back in finally, so later tests on this thread keep their
                // culture even when an assertion fails.
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        // Deleting a node removes the rows of its subtree and its child maps
        [Fact]
        public void DeleteRemovesSubtreeRowsAndChildMaps()
        {
            MMWorkSpaceModel space;
            MMMapModel map = NewSpaceWithMap(out space);
            MMNodeModel root = map.rootNodeModel;
            MMNodeModel node = NewNode("删除");
            MMNodeModel child = NewNode("子");
            MMNodeModel kept = NewNode("保留");
            root.AddSubModel(node);
            root.AddSubModel(kept);
            node.AddSubModel(child);
            MMMapModel childMap = MMMapModel.CreateNewMap(space, map, MMMapType.Item, null, map.layoutType, map.lineType);
            // The child map hangs from the node that is about to be deleted, so the delete must
            // reach it as well.
            node.AddContentMapModel(childMap);
            MMBaseNodeModel.WaitBackgroundActions();

            MMNodeModel.Delete(root, node);
            // Waits again so the deletions are done before the rows are checked.
            MMBaseNodeModel.WaitBackgroundActions();

            var db = MMSqliteDataManager.ShareManager().DataBase;
            Assert.Null(MMNodeModel.FindFromDataBase(node.identifier));
            Assert.Null(MMNodeModel.FindFromDataBase(child.identifier));
            Assert.Null(MMNodeModel.FindFromDataBase(childMap.rootNodeModel.identifier));
            Assert.Null(db.Find<MapTable>(childMap.identifier));
            Assert.DoesNotContain(childMap, space.mapModels);
            // The stored list of the root's children keeps only the untouched sibling.
            Assert.Equal(new List<string> { kept.identifier }, MMNodeModel.FindFromDataBase(root.identifier).subNodeIdentifiers);

            var data = new MMSqliteDataManager(DbPath);
            data.InitData();
            MMWorkSpaceModel loaded = data.GetWorkSpaceModel(space.identifier);
            Assert.Equal("保留", ((MMNodeModel)Assert.Single(Assert.Single(loaded.mapModels).rootNodeModel.subNodeModels)).nodeString);
        }
    }
}
