/*
 * Application entry point that keeps one instance running through a named mutex. A second launch
 * with arguments joins them into one string and hands it to the running process via WM_COPYDATA,
 * then exits. The first instance hooks exception and exit handlers, starts analytics, registers
 * the .mindnet extension if needed and shows a loading form. It then opens the path given on the
 * command line, or restores the last used workspace, falling back to the model form when there is
 * nothing to restore. The Countly session opened during startup is closed when the application
 * exits.
 */
using PririRo.Inner;
using PririRo.Inner.Export;
using PririRo.View;
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Threading;

namespace PririRo
{
    static class Program
    {
        /// <summary>
        /// Sequential layout keeps the fields in declared order for marshalling, and lpData travels
        /// as a pointer to a wide string, which is what WM_COPYDATA receivers read.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct COPYDATASTRUCT
        {
            public IntPtr dwData;       //存储在 lpData 中的自定义数据，可用来传递 32 位的数据，但不能传指针
            public int cbData;  //lpData 指向的数据长度，基本只传字符串，所以长度都按字符串长度算
            [MarshalAs(UnmanagedType.LPWStr)]
            public string lpData;       //指向传递数据的指针
        }

        /// <summary>
        /// The struct is passed by ref so it is marshalled for the duration of the call.
        /// </summary>
        [DllImport("User32.dll", EntryPoint = "SendMessage")]
        private static extern int SendMessage(IntPtr wnd, int msg, IntPtr wP, ref COPYDATASTRUCT IParam);

        [DllImport("User32.dll", EntryPoint = "FindWindow")]
        private static extern int FindWindow(string lpClassName, string lpWindowName);

        [DllImport("shell32.dll")]
        public static extern void SHChangeNotify(uint wEventId, uint uFlags, IntPtr dwItem1, IntPtr dwItem2);

        [DllImport("User32.dll", EntryPoint = "ShowWindowAsync")]
        private static extern bool ShowWindowAsync(IntPtr hWnd, int cmdShow);
        [DllImport("User32.dll", EntryPoint = "SetForegroundWindow")]
        private static extern bool SetForegroundWindow(IntPtr hWnd);
        const int WS_SHOWNORMAL = 1;

        /// <summary>
        /// 应用程序的主入口点。
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            bool createdNew;

            // Taken with initial ownership; createdNew is read only on the no-argument path, where
            // a false value means no window is started.
            var productMutex = new System.Threading.Mutex(true, Application.ProductName, out createdNew);
            // Arguments are joined with single spaces and trimmed, so {"a", "b.mindnet"} becomes
            // "a b.mindnet".
            String arg = "";
            if (args != null && args.Length > 0)
            {
                for (int i = 0; i < args.Length; i++)
                {
                    arg = arg + " " + args[i];
                }
                arg = arg.Trim();
            }
            bool createdTaskMutex = true;
            // createdTaskMutex is false when another process already owns "ONLYONETASK", meaning an
            // instance is running.
            System.Threading.Mutex mutex = new System.Threading.Mutex(true, "ONLYONETASK", out createdTaskMutex);

            // A second launch without arguments, or with no matching process found, falls through
            // to the end of Main and exits without opening anything.
            if (!createdTaskMutex)
            {
                if (arg.Length > 0)
                {
                    Process[] ps = Process.GetProcesses();
                    for (int i = 0; i < ps.Length; i++)
                    {
                        // Matches on process name, so only the first process named MindNet,
                        // other than this one, receives the path.
                        if (ps[i].ProcessName == "MindNet" && ps[i].Id != Process.GetCurrentProcess().Id)
                        {
                            try
                            {
                                COPYDATASTRUCT cds;
                                cds.dwData = (IntPtr)100;
                                cds.lpData = arg;
                                // UTF-16, two bytes per character, with the terminating null.
                                cds.cbData = (arg.Length + 1) * 2;
                                IntPtr ptr = ps[i].MainWindowHandle;
                                // SendMessage blocks until the running instance has handled it,
                                // and the marshalled string lives only for the call.
                                SendMessage(ptr, MindNet.WM_COPYDATA, IntPtr.Zero, ref cds);
                            }
                            catch (Exception err)
                            {
                                // Send failures are reported to the user, and this process still
                                // returns.
                                MessageBox.Show(err.Message);
                            }
                            return;
                        }
                    }
                }
            }
            else
            {
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);
                // Ends the Countly session that InitTracker starts a few lines below.
                Application.ApplicationExit += new EventHandler(Application_ApplicationExit);
                // Must come before any window is created, here before LoadingForm; with
                // CatchException, UI-thread exceptions go to Application_ThreadException instead
                // of ending the process.
                Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);
                Application.ThreadException += new ThreadExceptionEventHandler(Application_ThreadException);
                AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(CurrentDomain_UnhandledException);

                //初始化跟踪器
                MMTrackManager.InitTracker("tengxun", "1.1.4");

                // Runs before the MMZGIOMgr.Track call further down.
                MMZGIOMgr.Init();
                // Mono has no shell32, so only the SHChangeNotify after the registry writes fails.
                try { registerFileType(); } catch (DllNotFoundException) { }
                // Shown while data loads; each path closes it before showing the model form or
                // running the main form.
                LoadingForm loading = new LoadingForm();
                loading.Show();
                // Opening a file from the command line: every stored workspace is loaded, then a
                // window is built for the path; if none is returned, no message loop starts and
                // Main ends.
                if (arg.Length > 0)
                {
                    try
                    {
                        MindNetMgr mgr = MindNetMgr.shareManager();
                        MMSqliteDataManager data = MMSqliteDataManager.ShareManager();
                        // InitData must run before spaceModels or HasSpaceModel are read.
                        data.InitData();
                        mgr.LoadSpaceModels(data.spaceModels);
                        MindNet form = mgr.CreateNewMindNet(arg);
                        Util.UserLog();
                        loading.Close();
                        if (form != null)
                        {
                            Application.Run(form);
                        }
                    }catch(Exception e)
                    {
                        // Any failure while opening the file is shown in a message box, and the
                        // program then ends.
                        MessageBox.Show(e.Message);
                    }
                    loading.Close();

                }
                else if (createdNew)
                {
                    // Reached only without arguments and when the product mutex was newly created.
                    glExitApp = true;
                    MindNetMgr mgr = MindNetMgr.shareManager();
                    MMSqliteDataManager data = MMSqliteDataManager.ShareManager();
                    data.InitData();
                    // The debug flag is cleared right away, so it affects one launch; that launch
                    // always shows the model form, even when workspaces exist.
                    if (ConfigHelper.GetIsDebug())
                    {
                        if (data.HasSpaceModel)
                        {
                            mgr.LoadSpaceModels(data.spaceModels);
                        }
                        loading.Close();
                        ConfigHelper.UpdateIsDebug(false);
                        mgr.ShowModelForm(true);

                    }
                    else
                    {
                        // With no stored workspace the model form is shown and no main form is run
                        // here.
                        if (!data.HasSpaceModel)
                        {
                            loading.Close();
                            mgr.ShowModelForm(true);
                        }
                        else
                        {
                            mgr.LoadSpaceModels(data.spaceModels);
                            MindNet form = null;
                            // Restores the workspace that was open last, looked up by its stored
                            // ID.
                            String id = ConfigHelper.GetLastMindNetId();
                            if (!string.IsNullOrEmpty(id))
                            {
                                var space_model = data.GetWorkSpaceModel(id);
                                if (space_model != null)
                                {
                                    form = mgr.CreateNewMindNet(space_model);
                                    // Falls back to the parameterless overload when building from
                                    // the stored workspace returns null.
                                    if (form == null)
                                    {
                                        form = mgr.CreateNewMindNet();
                                    }
                                    // A workspace without a root file also opens the model form;
                                    // form is still passed to Application.Run below.
                                    if (form.SpaceModel.rootFileModle == null)
                                    {
                                        loading.Close();
                                        mgr.ShowModelForm(true);
                                    }
                                }
                                else
                                {
                                    // The stored ID names a workspace that no longer exists: the
                                    // model form is shown and form stays null, so Application.Run
                                    // is skipped.
                                    loading.Close();
                                    mgr.ShowModelForm(true);
                                }
                            }
                            else
                                form = mgr.CreateNewMindNet();


                            Util.UserLog();
                            loading.Close();
                            if (form != null)
                            {
                                // Recorded only when a main form is actually about to run.
                                MMZGIOMgr.Track(MMZGIOMgr.Event_RunApp_Successed_ShowMainForm);
                                Application.Run(form);
                            }
                        }
                    }


                }
            }
            // The mutex must live as long as the program, or a later launch could take it.
            GC.KeepAlive(mutex);
        }

        /// <summary>
        /// Sends the message and stack trace to Countly, then shows the message; the program keeps
        /// running because of the CatchException mode set in Main.
        /// </summary>
        static void Application_ThreadException(object sender, ThreadExceptionEventArgs e)
        {
            CountlySDK.Countly.RecordException(e.Exception.Message, e.Exception.StackTrace);
            MessageBox.Show(e.Exception.Message);
        }

        static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
        }


        /// <summary>
        /// Writes the .mindnet association only when FileTypeRegistered reports it missing; both
        /// the program and the icon come from the running executable.
        /// </summary>
        static void registerFileType()
        {
            bool isRegistered = FileTypeRegister.FileTypeRegistered(".mindnet");
            if (false == isRegistered)
            {
                FileTypeRegInfo regInfo = new FileTypeRegInfo(".mindnet");
                regInfo.Description = "幂宝数据文件";
                regInfo.ExePath = Application.ExecutablePath;
                regInfo.ExtendName = ".mindnet";
                regInfo.IconPath = Application.ExecutablePath;

                FileTypeRegister.RegisterFileType(regInfo);
                // Sent only after a fresh registration, so launches that find the type already
                // registered make no shell call.
                SHChangeNotify(0x08000000, 0, IntPtr.Zero, IntPtr.Zero);
            }
        }

        static bool glExitApp = false;
        /// <summary>
        /// Pairs with the Countly session started in InitTracker.
        /// </summary>
        static void Application_ApplicationExit(object sender, EventArgs e)
        {
            CountlySDK.Countly.EndSession();
        }
    }
}
