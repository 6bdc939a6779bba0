/*
 * Keeps program settings as one JSON object in config.json under the user's application data
 * folder. Every getter reads and parses the whole file. Every update reads the file, changes one
 * key and rewrites it. There is no cached copy, so each read sees the last write. A missing,
 * unreadable or unparsable file acts as an empty object, and the failure is recorded with
 * Countly.RecordException.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;

namespace PririRo.Inner
{
    /// <summary>
    /// 程序设置：用户数据目录下的 config.json，每次读写都读取文件
    /// </summary>
    internal class ConfigHelper
    {
        /// <summary>
        /// Guards the read-modify-write in update. load takes the same lock inside it, which works
        /// because Monitor locks are reentrant on one thread.
        /// </summary>
        private static readonly object configLock = new object();
        private static string defFeedBackUrl = "http://127.0.0.1:8765/feedback";

        private static string configPath
        {
            get { return Path.Combine(Application.UserAppDataPath, "config.json"); }
        }

        #region 读写
        private static JObject load()
        {
            lock (configLock)
            {
                try
                {
                    if (File.Exists(configPath))
                    {
                        return JObject.Parse(File.ReadAllText(configPath));
                    }
                }
                catch (Exception ex)
                {
                    CountlySDK.Countly.RecordException(ex.Message, ex.StackTrace);
                }
                return new JObject();
            }
        }

        private static void update(string key, JToken value)
        {
            lock (configLock)
            {
                JObject config = load();
                config[key] = value;
                File.WriteAllText(configPath, config.ToString());
            }
        }

        private static T get<T>(string key, T defValue)
        {
            JToken value = load()[key];
            // A missing key and a JSON null both give the default. For example, with {} GetIsDebug
            // returns false, and with {"isDebug": true} it returns true.
            if (value == null || value.Type == JTokenType.Null) return defValue;
            return value.ToObject<T>();
        }
        #endregion

        internal static bool GetIsDebug()
        {
            return get("isDebug", false);
        }

        internal static void UpdateIsDebug(bool isDebug)
        {
            update("isDebug", isDebug);
        }

        // 最后打开的工作空间
        internal static string GetLastMindNetId()
        {
            return get<string>("lastMindNetId", null);
        }

        internal static void UpdateLastMindNetId(string id)
        {
            update("lastMindNetId", id);
        }

        internal static TrackModel GetTrackModel()
        {
            return get<TrackModel>("trackModel", null);
        }

        internal static void UpdateTrackModel(TrackModel model)
        {
            // A null model is written as null, so GetTrackModel then returns null.
            update("trackModel", model == null ? null : JObject.FromObject(model));
        }

        // 意见反馈的地址
        internal static string GetFeedBackUrl()
        {
            // The built-in address is used only until a feedBackUrl value is written.
            return get("feedBackUrl", defFeedBackUrl);
        }

        internal static void UpdateFeedBackUrl(string url)
        {
            update("feedBackUrl", url);
        }
    }
}
