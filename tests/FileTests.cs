/*
 * Checks the program's file-level features against the shared SQLite store: exporting and
 * importing .mindnet packages, registering the file type under the current user's registry
 * classes, usage events written to a track log, posting feedback over HTTP, and saving cloud
 * download data. BuildSpace and Describe work as a pair. BuildSpace stores a small workspace and
 * its picture file, and Describe flattens any workspace into ordered strings, so a copy that has
 * been exported and imported can be compared line by line with the first. Listen opens an
 * HttpListener on a free loopback port, and the feedback and image-download tests point the code
 * at it. Names and identifiers come from fresh Guids, so rows written by different tests do not
 * collide in the shared database.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Forms;
using Microsoft.Win32;
using Newtonsoft.Json;
using PririRo.Inner;
using PririRo.Inner.Export;
using PririRo.View;
using Xunit;

namespace PririRo.Tests
{
    /// <summary>
    /// Each test builds its own data in the shared database and reads it back through the same
    /// managers the program uses.
    /// </summary>
    public class FileTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so the shared manager's InitData runs before
        /// every test body.
        /// </summary>
        public FileTests()
        {
            MMSqliteDataManager.ShareManager().InitData();
        }

        static string TempFile(string ext)
        {
            // The "N" Guid format has no hyphens, so each call gives a new 32-hex-digit name.
            // Passing an empty ext gives a plain path, which the import test uses as a directory
            // name.
            return Path.Combine(Application.UserAppDataPath, Guid.NewGuid().ToString("N") + ext);
        }

        static byte[] PngBytes(int width, int height)
        {
            // SetPixel(1, 1) needs width and height of at least 2, or System.Drawing throws. The
            // red pixel keeps the encoded image from being blank.
            using (Bitmap bmp = new Bitmap(width, height))
            using (MemoryStream ms = new MemoryStream())
            {
                bmp.SetPixel(1, 1, Color.Red);
                bmp.Save(ms, ImageFormat.Png);
                return ms.ToArray();
            }
        }

        // 两张导图：第一张的根节点下三个子节点（两右一左），第一个子节点下一个图片节点，第二个子节点带子导图
        static MMWorkSpaceModel BuildSpace(byte[] picture)
        {
            MMWorkSpaceModel space = MMWorkSpaceModel.CreateNew("空间" + Guid.NewGuid().ToString("N"));
            MMMapModel map1 = MMMapModel.CreateNewMap(space, null, MMMapType.Item, "导图一", PageLayoutType.Classical, MMLineType.Normal);
            MMMapModel map2 = MMMapModel.CreateNewMap(space, null, MMMapType.Item, "导图二", PageLayoutType.HoriLayout, MMLineType.Poly);
            // Both the object and its identifier are set, because the export test compares
            // rootFileIdentifier with the imported root map.
            space.rootFileModle = map1;
            space.rootFileIdentifier = map1.identifier;
            MMNodeModel root = map1.rootNodeModel;
            for (int i = 0; i < 3; i++)
            {
                root.AddSubModel(new MMNodeModel { nodeType = MMNodeType.Normal, nodeString = "节点" + i });
            }
            // The 4×3 size matches the PngBytes(4, 3) picture that the export test passes in, so
            // the stored size and the file agree.
            MMNodeModel pic = new MMNodeModel { nodeType = MMNodeType.Image, imageSize = new Size(4, 3) };
            ((MMNodeModel)root.subNodeModels[0]).AddSubModel(pic);
            // The picture bytes go to the resource path made for this node's identifier, so the
            // package has a file to carry for the picture node.
            File.WriteAllBytes(Util.CreateImageResPath(pic.identifier), picture);
            MMNodeModel owner = (MMNodeModel)root.subNodeModels[1];
            // The child map gets map1 as its parent. It is then hung on the second child in both
            // directions, by AddContentMapModel and by sourceNodeIdentifier, and Describe records
            // both links.
            MMMapModel child = MMMapModel.CreateNewMap(space, map1, MMMapType.Item, "子导图", PageLayoutType.VertiLayout, MMLineType.Normal);
            owner.AddContentMapModel(child);
            child.sourceNodeIdentifier = owner.identifier;
            space.SaveAll();
            // Waits for queued background work after SaveAll, so the caller starts from the stored
            // state.
            MMBaseNodeModel.WaitBackgroundActions();
            return space;
        }

        static IEnumerable<MMBaseNodeModel> Nodes(MMBaseNodeModel node)
        {
            // Pre-order walk: the node comes first, then each subtree in subNodeModels order. A
            // root with children A (holding B) and C yields root, A, B, C.
            return new[] { node }.Concat(node.subNodeModels.SelectMany(Nodes));
        }

        // 每张导图：名称、布局、父导图、来源节点，以及每个节点的文字、类型、左右和子节点顺序
        static List<string> Describe(MMWorkSpaceModel space)
        {
            List<string> lines = new List<string>();
            // Sorting by identifier makes the list independent of the order in which mapModels
            // comes back after an import.
            foreach (MMMapModel map in space.mapModels.OrderBy(m => m.identifier))
            {
                // One header line per map. An empty string stands for no parent, so top-level maps
                // and child maps differ only in that part.
                lines.Add(map.identifier + map.name + map.layoutType + map.lineType + map.type + (map.parentFileModle == null ? "" : map.parentFileModle.identifier) + map.sourceNodeIdentifier);
                // A map with no root node contributes only its header line.
                if (map.rootNodeModel == null) continue;
                foreach (MMBaseNodeModel n in Nodes(map.rootNodeModel))
                {
                    // Left IDs, right IDs and child IDs are joined and set apart by "|", followed
                    // by the content map IDs. A node that moves side or changes order therefore
                    // changes its line.
                    lines.Add(n.identifier + n.nodeString + n.nodeType + n.imageSize + string.Join(",", n.leftNodeIDs) + "|" + string.Join(",", n.rightNodeIDs) + "|" + string.Join(",", n.subNodeModels.Select(s => s.identifier)) + string.Join(",", n.contentMapIdentifiers));
                }
            }
            return lines;
        }

        static int Count(string table, string identifier)
        {
            // The table name is spliced into the SQL inside double quotes, and the identifier is
            // bound as a parameter. A result of 1 shows that a row was replaced rather than added
            // again.
            return MMSqliteDataManager.ShareManager().DataBase.ExecuteScalar<int>("select count(*) from \"" + table + "\" where identifier = ?", identifier);
        }

        #region .mindnet 文件
        /// <summary>
        /// Exports a space, removes its maps from the database and deletes the picture file, then
        /// imports. Everything asserted afterwards must therefore come from the package.
        /// </summary>
        [Fact]
        public void ExportThenImport_GivesBackMapsNodesSidesAndPicture()
        {
            byte[] picture = PngBytes(4, 3);
            MMWorkSpaceModel space = BuildSpace(picture);
            List<string> expected = Describe(space);
            // The picture node is the only child of the root's first child, as BuildSpace places
            // it.
            string picId = ((MMMapModel)space.rootFileModle).rootNodeModel.subNodeModels[0].subNodeModels[0].identifier;
            string path = TempFile(".mindnet");
            MindNetFileHelper.ExportFile(space, path);

            // 清掉数据库中的导图、节点和图片，只剩文件
            foreach (MMMapModel map in space.mapModels.Where(x => x.parentFileModle == null).ToList())
            {
                space.RemoveMap(map);
            }
            // Waits for the background removals before deleting the picture file.
            MMBaseNodeModel.WaitBackgroundActions();
            File.Delete(Util.GetImageNodeResFile(picId));

            MMWorkSpaceModel imported = MindNetFileHelper.ImportFile(path);
            Assert.Equal(space.name, imported.name);
            Assert.Equal(space.rootFileIdentifier, imported.rootFileModle.identifier);
            Assert.Equal(expected, Describe(imported));
            Assert.Equal(picture, File.ReadAllBytes(Util.GetImageNodeResFile(picId)));
            // contentImage being set shows that the imported picture node loaded the restored
            // file.
            Assert.NotNull(imported.mapModels.Select(x => x.rootNodeModel).Where(r => r != null).SelectMany(Nodes).Single(n => n.identifier == picId).contentImage);
        }

        /// <summary>
        /// Each of the three bad inputs is expected to throw a plain Exception whose message
        /// contains the package path. The text file's message must also name the extension.
        /// </summary>
        [Fact]
        public void Import_MissingOrNotZip_FailsWithMessage()
        {
            string missing = TempFile(".mindnet");
            Exception e = Assert.Throws<Exception>(() => MindNetFileHelper.ImportFile(missing));
            Assert.Contains(missing, e.Message);
            string text = TempFile(".mindnet");
            File.WriteAllText(text, "not a zip");
            e = Assert.Throws<Exception>(() => MindNetFileHelper.ImportFile(text));
            Assert.Contains(".mindnet", e.Message);
            Assert.Contains(text, e.Message);

            // 有工作空间和节点、文件列表为空的包
            MMWorkSpaceModel space = MMWorkSpaceModel.CreateNew("空间" + Guid.NewGuid().ToString("N"));
            MMMapModel map = MMMapModel.CreateNewMap(space, null, MMMapType.Item, "导图", PageLayoutType.Classical, MMLineType.Normal);
            DownloadModel data = new DownloadModel
            {
                tworkspaces = new List<MMCodingSpaceModel> { new MMWorkSpaceExportModel(space) },
                tfiles = new List<MMCodingMapModel>(),
                tnodes = new List<MMCodingNodeModel> { new MMCodingNodeModel(map.rootNodeModel) }
            };
            // TempFile("") yields a bare path that is used as a directory. FastZip.CreateZip with
            // recurse false and a null filter packs only the top-level mindnet.json.
            string dir = TempFile("");
            Directory.CreateDirectory(dir);
            File.WriteAllText(Path.Combine(dir, "mindnet.json"), JsonConvert.SerializeObject(data));
            string noMaps = TempFile(".mindnet");
            new ICSharpCode.SharpZipLib.Zip.FastZip().CreateZip(noMaps, dir, false, null);
            // A package whose file list is empty is expected to be refused, even though it has a
            // workspace and a node.
            e = Assert.Throws<Exception>(() => MindNetFileHelper.ImportFile(noMaps));
            Assert.Contains(noMaps, e.Message);
        }

        /// <summary>
        /// The root's text is changed in the database after export, and then the same package is
        /// imported twice. The expected result is one workspace, one node row, and the root text as
        /// the package holds it.
        /// </summary>
        [Fact]
        public void Import_ExistingIdentifiers_ReplacesRows()
        {
            MMWorkSpaceModel space = BuildSpace(PngBytes(2, 2));
            string path = TempFile(".mindnet");
            MindNetFileHelper.ExportFile(space, path);
            MMNodeModel root = ((MMMapModel)space.rootFileModle).rootNodeModel;
            root.nodeString = "改过";
            root.SaveToDataBase();
            MindNetFileHelper.ImportFile(path);
            MindNetFileHelper.ImportFile(path);

            Assert.Single(MMSqliteDataManager.ShareManager().spaceModels, s => s.identifier == space.identifier);
            Assert.Equal(1, Count("NodeTable", root.identifier));
            Assert.Equal("中心节点", MMNodeModel.FindFromDataBase(root.identifier).nodeString);
        }
        #endregion

        #region 文件关联
        [Fact]
        public void RegisterFileType_RegistersMindNetWithOpenCommand()
        {
            // throwOnMissingSubKey is false, so the test starts unregistered whether or not a key
            // was already there.
            Registry.CurrentUser.DeleteSubKeyTree(@"Software\Classes\.mindnet", false);
            Assert.False(FileTypeRegister.FileTypeRegistered(".mindnet"));
            // registerFileType is private and static on Program, so it is reached through
            // reflection.
            MethodInfo register = typeof(Program).GetMethod("registerFileType", BindingFlags.NonPublic | BindingFlags.Static);
            try
            {
                register.Invoke(null, null);
            }
            catch (TargetInvocationException e) when (e.InnerException is DllNotFoundException)
            {
            }
            Assert.True(FileTypeRegister.FileTypeRegistered(".mindnet"));
            // The extension key's default value names the type key. That key must carry the
            // description and a shell\open\command that quotes both the executable path and %1.
            string typeName = (string)Registry.CurrentUser.OpenSubKey(@"Software\Classes\.mindnet").GetValue("");
            RegistryKey typeKey = Registry.CurrentUser.OpenSubKey(@"Software\Classes\" + typeName);
            Assert.Equal("幂宝数据文件", typeKey.GetValue(""));
            Assert.Equal("\"" + System.Windows.Forms.Application.ExecutablePath + "\" \"%1\"", typeKey.OpenSubKey(@"shell\open\command").GetValue(""));
        }
        #endregion

        #region 统计
        // 记录文件换成新的，返回读出各服务收到的事件的函数
        static Func<string, string[]> UseTrackLog()
        {
            string log = TempFile(".log");
            // The environment variable is set before InitTracker is called.
            Environment.SetEnvironmentVariable("MINDNET_TRACK_LOG", log);
            MMTrackManager.InitTracker("test", "1.0");
            // Each log line is split on tabs. Lines whose field 1 is the asked-for service and
            // field 2 is "Event" are kept, and fields 3 and 4 are joined by a space. A line
            // "x\tCountly\tEvent\tA\t1" gives "A 1".
            return source => File.ReadAllLines(log).Select(l => l.Split('\t')).Where(f => f[1] == source && f[2] == "Event")
                .Select(f => string.Join(" ", f.Skip(3).Take(2))).ToArray();
        }

        /// <summary>
        /// Starting from zero, eleven calls are expected to send one event for each count from 1 to
        /// 10 and then "more10". The counter, kept in the config, reads 11.
        /// </summary>
        [Fact]
        public void RecordNormalNode_EleventhSendsMore10_CountersKept()
        {
            Func<string, string[]> events = UseTrackLog();
            MMTrackManager.trackModel.normalNodeCount = 0;
            for (int i = 0; i < 11; i++)
            {
                MMTrackManager.RecordNormalNode();
            }
            // The ZGIO event is expected in the same Countly stream, after the node events and
            // with the "ZGIO-->" prefix.
            MMZGIOMgr.Init();
            MMZGIOMgr.Track(MMZGIOMgr.Event_ChangeSkin);

            string[] expected = Enumerable.Range(1, 10).Select(i => i.ToString()).Concat(new[] { "more10" }).Select(c => "Create_Node-->Create_Node_Count" + c + " 1").ToArray();
            Assert.Equal(expected.Concat(new[] { "ZGIO-->" + MMZGIOMgr.Event_ChangeSkin + " 1" }), events("Countly"));
            // The UA service gets the events too, and its last one must be the "more10" event.
            Assert.Equal("Create_Node Create_Node_Countmore10", events("UA").Last());
            Assert.Equal(11, ConfigHelper.GetTrackModel().normalNodeCount);
        }

        [Fact]
        public void RecordLabelNode_TenthSendsCount10()
        {
            Func<string, string[]> events = UseTrackLog();
            // From 9, the first call reaches 10 and sends Count10, and the second reaches 11 and
            // sends more10.
            MMTrackManager.trackModel.labelNodeCount = 9;
            MMTrackManager.RecordLabelNode();
            MMTrackManager.RecordLabelNode();
            Assert.Equal(new[] { "Create_Comment-->Create_Comment_Count10 1", "Create_Comment-->Create_Comment_Countmore10 1" }, events("Countly"));
        }
        #endregion

        #region 意见反馈
        static HttpListener Listen(out string prefix)
        {
            // Binding a TcpListener to port 0 makes the OS pick a free port. It is read and
            // released at once so the HttpListener can take the same port.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            prefix = "http://127.0.0.1:" + port + "/";
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            return listener;
        }

        [Fact]
        public void FeedBackCommit_PostsContentAndEmail()
        {
            string prefix;
            using (HttpListener listener = Listen(out prefix))
            {
                // The feedback URL in the config is pointed at the local listener, under the
                // /feedback path.
                ConfigHelper.UpdateFeedBackUrl(prefix + "feedback");
                // The background task serves exactly one request. It answers 200 and returns
                // "method path body" for the assertions.
                Task<string> received = Task.Run(() =>
                {
                    HttpListenerContext ctx = listener.GetContext();
                    string body = new StreamReader(ctx.Request.InputStream).ReadToEnd();
                    ctx.Response.StatusCode = 200;
                    ctx.Response.Close();
                    return ctx.Request.HttpMethod + " " + ctx.Request.Url.AbsolutePath + " " + body;
                });
                FeedBackForm form = new FeedBackForm();
                ((Control)typeof(FeedBackForm).GetField("TextBox_FeedContent", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form)).Text = "很好 用";
                form.Email = "a@b.c";
                typeof(FeedBackForm).GetMethod("skinButton_Commit_Click", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { form, EventArgs.Empty });
                // Fails if no request arrives within 10 seconds.
                Assert.True(received.Wait(10000));
                // Split(' ')[2] takes the body, which works only while the form encoding leaves no
                // raw spaces in it. Pairs are split on & and =, and '+' becomes a space before
                // unescaping, so "很好 用" comes back with its space.
                Dictionary<string, string> fields = received.Result.Split(' ')[2].Split('&').Select(f => f.Split('='))
                    .ToDictionary(f => f[0], f => Uri.UnescapeDataString(f[1].Replace('+', ' ')));
                Assert.StartsWith("POST /feedback ", received.Result);
                Assert.Equal("很好 用", fields["content"]);
                Assert.Equal("a@b.c", fields["email"]);
            }
        }
        #endregion

        #region 云端下载
        static object Node(string id, string map, string parent, int type, string text, string subs, string url)
        {
            // The same subs string feeds both subNodeIdentifiers and rightNodeIDs, so every child
            // is listed on the right side. The style and size fields are empty strings.
            return new { identifier = id, mapIdentifier = map, parentIdentifier = parent, nodeType = type, nodeString = text, subNodeIdentifiers = subs, rightNodeIDs = subs,
                textColor = "", borderColor = "", contentColor = "", imageSize = "", customContentWidth = "", imageUrl = url };
        }

        // 服务器返回的 JSON：一个工作空间，一张导图和一个文件夹，导图中根节点与两个子节点
        static DownloadModel Download(string s, bool withNodes, string url1 = null, string url2 = null)
        {
            // With withNodes false, tnodes is an empty array while the workspace and both files
            // stay in the JSON.
            string json = JsonConvert.SerializeObject(new
            {
                state = "1",
                token = "t",
                tworkspaces = new[] { new { identifier = s, name = "云空间", rootFileIdentifier = s + "m1", lastOpenFileID = s + "m1" } },
                tfiles = new[] { new { identifier = s + "m1", name = "云导图", type = 0, spaceIdentifier = s, layoutType = 2 },
                    new { identifier = s + "m2", name = "文件夹", type = 1, spaceIdentifier = s, layoutType = 0 } },
                tnodes = withNodes ? new[] { Node(s + "n0", s + "m1", null, 0, "根", s + "n1," + s + "n2", null),
                    Node(s + "n1", s + "m1", s + "n0", 2, "甲", "", url1), Node(s + "n2", s + "m1", s + "n0", 4, "", "", url2) } : new object[0]
            });
            // Going through JSON makes the test use DownloadModel's own deserialization, as a
            // server reply would.
            return JsonConvert.DeserializeObject<DownloadModel>(json);
        }

        [Fact]
        public void DownloadSaveData_ReadsBackAsWorkspace()
        {
            string s = Guid.NewGuid().ToString("N");
            // SaveData writes the rows, and InitData reloads the manager so the workspace is read
            // back from the database.
            Download(s, true).SaveData();
            MMSqliteDataManager data = MMSqliteDataManager.ShareManager();
            data.InitData();
            MMWorkSpaceModel space = data.GetWorkSpaceModel(s);

            Assert.Equal("云空间", space.name);
            Assert.Equal(new[] { "云导图", "文件夹" }, space.mapModels.Select(m => m.name).OrderBy(n => n));
            MMMapModel map = (MMMapModel)space.rootFileModle;
            Assert.Equal(PageLayoutType.Classical, map.layoutType);
            Assert.Equal("根", map.rootNodeModel.nodeString);
            // The root's right-side children must read back in order, the text node first and then
            // the image node.
            Assert.Equal("Normal甲,Image", string.Join(",", map.rootNodeModel.rightNodeModels.Select(n => n.nodeType + n.nodeString)));
        }

        [Fact]
        public void DownloadLoadImage_FetchesMissingSkipsExisting()
        {
            string s = Guid.NewGuid().ToString("N"), prefix;
            byte[] png = PngBytes(5, 4);
            List<string> requested = new List<string>();
            using (HttpListener listener = Listen(out prefix))
            {
                Task.Run(() =>
                {
                    // The loop has no exit. It ends when disposing the listener makes GetContext
                    // throw inside the task.
                    while (true)
                    {
                        HttpListenerContext ctx = listener.GetContext();
                        lock (requested) requested.Add(ctx.Request.Url.AbsolutePath);
                        ctx.Response.OutputStream.Write(png, 0, png.Length);
                        ctx.Response.Close();
                    }
                });
                // n2 already has a picture file of three bytes, so LoadImage is expected to
                // request only n1's URL and leave this file as it is.
                File.WriteAllBytes(Util.CreateImageResPath(s + "n2"), new byte[] { 1, 2, 3 });
                Download(s, true, prefix + "a.png", prefix + "b.png").LoadImage();

                lock (requested) Assert.Equal(new[] { "/a.png" }, requested);
                // The file saved for n1 must decode as the served 5×4 PNG.
                using (Bitmap image = new Bitmap(Util.GetImageNodeResFile(s + "n1")))
                {
                    Assert.Equal(new Size(5, 4), image.Size);
                }
                Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(Util.GetImageNodeResFile(s + "n2")));
            }
        }

        [Fact]
        public void DownloadSaveData_InCallersTransaction_JoinsIt()
        {
            string s = Guid.NewGuid().ToString("N");
            // Pending background writes finish first, so nothing else runs inside the transaction
            // opened below.
            MMBaseNodeModel.WaitBackgroundActions();
            SQLite.SQLiteConnection db = MMSqliteDataManager.ShareManager().DataBase;
            db.BeginTransaction();
            Download(s, true).SaveData();
            // SaveData is expected to use the caller's open transaction rather than end it, so the
            // rollback removes its rows.
            Assert.True(db.IsInTransaction);
            db.Rollback();
            Assert.Null(db.Find<WorkSpaceTable>(s));
            Assert.Null(db.Find<NodeTable>(s + "n1"));
        }

        [Fact]
        public void DownloadSaveData_WithoutNodes_WritesNothing()
        {
            string s = Guid.NewGuid().ToString("N");
            // With no nodes, not even the workspace or the map rows are expected to be written.
            Download(s, false).SaveData();
            SQLite.SQLiteConnection db = MMSqliteDataManager.ShareManager().DataBase;
            Assert.Null(db.Find<WorkSpaceTable>(s));
            Assert.Null(db.Find<MapTable>(s + "m1"));
        }

        [Fact]
        public void DownloadSaveData_Throwing_RollsBackItsTransaction()
        {
            string s = Guid.NewGuid().ToString("N");
            DownloadModel model = Download(s, true);
            // A null entry in tnodes makes SaveData throw partway through. The transaction it
            // opened must be closed, and the workspace row must be gone.
            model.tnodes.Add(null);
            SQLite.SQLiteConnection db = MMSqliteDataManager.ShareManager().DataBase;
            Assert.Throws<NullReferenceException>(() => model.SaveData());
            Assert.False(db.IsInTransaction);
            Assert.Null(db.Find<WorkSpaceTable>(s));

            // A node with a malformed field is refused, not stored half read.
            s = Guid.NewGuid().ToString("N");
            model = Download(s, true);
            // Width is not a number here, so parsing the size throws FormatException and the node
            // row must not exist.
            model.tnodes[1].imageSize = "{Width=abc, Height=80}";
            Assert.Throws<FormatException>(() => model.SaveData());
            Assert.Null(db.Find<NodeTable>(s + "n1"));
        }
        #endregion
    }
}
