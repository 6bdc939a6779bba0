/*
 * Workspace fields: identifier, name, the root map as both identifier and reference, and the
 * identifier of the map opened last.
 */
namespace PririRo.Inner
{
    /// <summary>
    /// 工作空间数据基类
    /// </summary>
    internal class MMBaseWorkspaceModel
    {
        internal string identifier;
        internal string rootFileIdentifier;
        internal string name;
        // 最后打开的导图
        internal string lastOpenFileID;
        // 根导图（由模板创建的导图）
        internal MMBaseMapModel rootFileModle;
    }
}
