/*
 * Sends usage events to two analytics back ends at once, Countly and a Universal Analytics
 * tracker, and keeps per-install counters. InitTracker loads a stored TrackModel or builds a new
 * one, rebuilds the analytics client from its two IDs with a custom user agent, and starts a
 * Countly session. It must run before any Record method that reads trackModel, because trackModel
 * stays null until then. The counting methods increment a counter, fold it into the action name,
 * send it through RecordEvent and then store the model again through ConfigHelper.
 */
using System;

namespace PririRo
{
    class MMTrackManager
    {
        public static String Track_Event_Value_String_Success = "成功";
        public static String Track_Event_Value_String_Failed = "失败";
        public static String Track_Event_Value_String_Done = "确认";
        public static String Track_Event_Value_String_Cancle = "取消";

        public static String Track_Event_Label_Success_Or_Not = "成功与否";

        public static String Track_Event_Category_Create_Map = "Create_Map";//创建文件
        public static String Track_Event_Category_Create_Node = "Create_Node";//创建普通节点
        public static String Track_Event_Category_Create_Comment = "Create_Comment";//创建标记
        public static String Track_Event_Category_Cloud_User = "Cloud_User";//用户管理


        public static String Track_Event_Action_Create_Map_Count = "Create_Map_Count";//创建Map文件记录
        public static String Track_Event_Action_Create_Node_Count = "Create_Node_Count";//创建普通节点记录
        public static String Track_Event_Action_Create_Comment_Count = "Create_Comment_Count";//创建标记记录

        public static String Track_Event_Action_Cloud_User_Sign_Begin = "Cloud_User_Sign_Begin";//云用户注册开始
        public static String Track_Event_Action_Cloud_User_Sign_Email = "Cloud_User_Sign_Email";//云用户输入注册的email
        public static String Track_Event_Action_Cloud_User_Sign_Code = "Cloud_User_Sign_Code";//云用户输入验证码
        public static String Track_Event_Action_Cloud_User_Sign_Password = "Cloud_User_Sign_Password";//云用户输入密码
        public static String Track_Event_Action_Cloud_User_Sign_Successed = "Cloud_User_Sign_Successed";//云用户注册是否成功
        public static String Track_Event_Action_Cloud_User_Login_Begin = "Cloud_User_Login_Begin";//云用户开始登陆
        public static String Track_Event_Action_Cloud_User_Login_Email = "Cloud_User_Login_Email";//云用户开始输入登陆的email
        public static String Track_Event_Action_Cloud_User_Login_Password = "Cloud_User_Login_Password";//云用户输入登陆的密码
        public static String Track_Event_Action_Cloud_User_Login_Successed = "Cloud_User_Login_Successed";//云用户登陆是否成功
        public static String Track_Event_Action_Cloud_User_Upload = "Cloud_User_Upload";//上传文件
        public static String Track_Event_Action_Cloud_User_Download = "Cloud_User_Download";//下载文件

        /// <summary>
        /// Shared by every RecordEvent call; TrackEventAsync's task is not awaited, so callers
        /// return before the event is sent.
        /// </summary>
        static Echovoice.UniversalAnalytics.UATracker tracker = new Echovoice.UniversalAnalytics.UATracker("UA-00000000-0");
        /// <summary>
        /// Holds a random ID only until InitTracker replaces it with a client built from the stored
        /// IDs.
        /// </summary>
        static Echovoice.UniversalAnalytics.UAClient client = new Echovoice.UniversalAnalytics.UAClient(Guid.NewGuid());
        /// <summary>
        /// Null until InitTracker runs; the counting methods dereference it.
        /// </summary>
        public static TrackModel trackModel;

        internal static void InitTracker(string channel,string version)
        {
            // Reusing the stored model keeps the same IDs and counters across launches.
            trackModel = PririRo.Inner.ConfigHelper.GetTrackModel();
            if (trackModel == null)
            {
                // A first run gets two fresh Guids and zeroed counters; nothing here stores the
                // model, the counting methods below call UpdateTrackModel.
                trackModel = new TrackModel();
                trackModel.InitData();
            }
            client = new Echovoice.UniversalAnalytics.UAClient(trackModel.clientID, trackModel.Id);
            // With channel "ch" and version "1.1.4" this gives "ch/ch (<user agent>)
            // Version/1.1.4".
            String channel_ver = channel + "/" + channel + " (" + PririRo.Inner.Util.GetUserAgent() + ") Version/" + version;
            client.UserAgentOverride(channel_ver);

            // Same inputs give "ch/1.1.4" as the Countly app version.
            String version_str = channel + "/" + version;
            CountlySDK.Countly.StartSession("https://analytics.example", "YOUR_COUNTLY_APP_KEY", version_str);
        }

        /// <summary>
        /// The count reaches only Countly; the tracker gets just category and action. The Countly
        /// key joins both, e.g. "Create_Node--&gt;Create_Node_Count3".
        /// </summary>
        public static void RecordEvent(String catogory, String action, int count)
        {
            String countly_str = catogory + "-->" + action;
            CountlySDK.Countly.RecordEvent(countly_str, count);
            tracker.TrackEventAsync(catogory, action, client);
        }

        public static void RecordEvent(String catogory, String action)
        {
            String countly_str = catogory + "-->" + action;
            CountlySDK.Countly.RecordEvent(countly_str);
            tracker.TrackEventAsync(catogory, action, client);

        }

        /// <summary>
        /// The action doubles as the Countly key and as the tracker category, sent with an empty
        /// action.
        /// </summary>
        public static void RecordPage(String action)
        {
            CountlySDK.Countly.RecordEvent(action);
            tracker.TrackEventAsync(action, "", client);
        }

        public static void RecordNormalNode()
        {
            // Incremented before bucketing, so the first node reports 1.
            trackModel.normalNodeCount++;
            String recordCount = "";
            // Counts 1 to 10 are sent one by one; from the 11th on every event shares the bucket
            // "more10".
            if (trackModel.normalNodeCount > 10)
            {
                recordCount = "more10";
            }
            else
            {
                recordCount = trackModel.normalNodeCount.ToString();
            }
            // No separator is added, so the third node gives "Create_Node_Count3".
            String action = Track_Event_Action_Create_Node_Count + recordCount;
            RecordEvent(Track_Event_Category_Create_Node, action);
            // Stored after each event so the count survives a restart.
            PririRo.Inner.ConfigHelper.UpdateTrackModel(trackModel);
        }

        public static void RecordLabelNode()
        {
            // Same bucketing as RecordNormalNode, applied to the label counter and comment names.
            trackModel.labelNodeCount++;
            String recordCount = "";
            if (trackModel.labelNodeCount > 10)
            {
                recordCount = "more10";
            }
            else
            {
                recordCount = trackModel.labelNodeCount.ToString();
            }
            String action = Track_Event_Action_Create_Comment_Count + recordCount;
            RecordEvent(Track_Event_Category_Create_Comment, action);
            PririRo.Inner.ConfigHelper.UpdateTrackModel(trackModel);
        }

        public static void RecordFile()
        {
            // Same bucketing, applied to the file counter and map names.
            trackModel.fileCount++;
            String recordCount = "";
            if (trackModel.fileCount > 10)
            {
                recordCount = "more10";
            }
            else
            {
                recordCount = trackModel.fileCount.ToString();
            }
            String action = Track_Event_Action_Create_Map_Count + recordCount;
            RecordEvent(Track_Event_Category_Create_Map, action);
            PririRo.Inner.ConfigHelper.UpdateTrackModel(trackModel);
        }
    }

    /// <summary>
    /// State stored through ConfigHelper: the two IDs passed to the analytics client and the
    /// running counters.
    /// </summary>
    class TrackModel{
        public String Id { get; set; }
        public String clientID { get; set; }
        public int normalNodeCount { get; set; }
        public int labelNodeCount { get; set; }
        public int fileCount { get; set; }
        public int projectCount { get; set; }
        /// <summary>
        /// Gives a new install distinct random IDs and zero counters.
        /// </summary>
        public void InitData()
        {
            Id = Guid.NewGuid().ToString();
            clientID = Guid.NewGuid().ToString();
            normalNodeCount = 0;
            labelNodeCount = 0;
            fileCount = 0;
            projectCount = 0;
        }
    }
}
