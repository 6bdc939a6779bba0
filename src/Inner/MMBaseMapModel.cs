/*
 * Fields shared by maps and folders. Each relation is kept twice: as an object reference for the
 * in-memory tree and as an identifier for the database row. Code that fills or reads rows must
 * keep the two in step.
 */
namespace PririRo.Inner
{
    /// <summary>
    /// 导图（文件）数据基类
    /// </summary>
    internal class MMBaseMapModel
    {
        internal string identifier;
        internal string name;
        // Item 导图，Group 文件夹
        internal MMMapType type;
        // 所属工作空间
        internal string spaceIdentifier;
        // 文件树中所在的文件夹或导图，null 为顶层
        internal MMBaseMapModel parentFileModle;
        internal string parentIdentifier;
        internal PageLayoutType layoutType;
        internal MMLineType lineType;
        internal int skinIndex;
        // 子导图所在的节点
        internal MMBaseNodeModel sourceNodeModel;
        internal string sourceNodeIdentifier;
    }
}
