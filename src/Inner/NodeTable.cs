using SQLite;

namespace PririRo.Inner
{
    /// <summary>
    /// 节点表的一行。id 列表用逗号连接，font 与 customContentWidth 为
    /// MMSqliteDataManager.DictionaryToString 的文本，颜色为 ColorTranslator.ToHtml，
    /// imageSize 为 Size.ToString()
    /// </summary>
    internal class NodeTable
    {
        public NodeTable() { }
        [PrimaryKey]
        public string identifier { get; set; }
        public string sourceIdentifier { get; set; }
        public string parentIdentifier { get; set; }
        public string mapIdentifier { get; set; }
        public int nodeType { get; set; }
        public bool hideSubNode { get; set; }
        public string nodeString { get; set; }
        public string subNodeIdentifiers { get; set; }
        public string leftNodeIDs { get; set; }
        public string rightNodeIDs { get; set; }
        public string contentMapIdentifiers { get; set; }
        public string font { get; set; }
        public string textColor { get; set; }
        public string borderColor { get; set; }
        public string contentColor { get; set; }
        public string imageSize { get; set; }
        public int alignment { get; set; }
        public string customContentWidth { get; set; }
    }
}
