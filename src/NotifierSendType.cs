/// <summary>
/// 通知类型
/// </summary>
public enum NotifierSendType
{
    UndoAction,
    MouseDown,
}
