namespace PririRo.Inner
{
    /// <summary>
    /// 第二套事件统计：Init 之后，每个事件以 "ZGIO-->事件名" 经统计接口发出
    /// </summary>
    internal class MMZGIOMgr
    {
        internal static string Event_RunApp_Successed_ShowMainForm = "RunApp_Successed_ShowMainForm";//启动成功并显示主界面
        internal static string Event_ChangeSkin = "ChangeSkin";//切换皮肤

        private static bool inited = false;

        internal static void Init()
        {
            inited = true;
        }

        // Init 之前的事件不发送
        internal static void Track(string eventName)
        {
            if (inited)
            {
                CountlySDK.Countly.RecordEvent("ZGIO-->" + eventName);
            }
        }
    }
}
