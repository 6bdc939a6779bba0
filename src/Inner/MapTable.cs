using SQLite;

namespace PririRo.Inner
{
    /// <summary>
    /// 导图表的一行
    /// </summary>
    internal class MapTable
    {
        public MapTable() { }
        [PrimaryKey]
        public string identifier { get; set; }
        public string name { get; set; }
        public int type { get; set; }
        public string spaceIdentifier { get; set; }
        public string parentIdentifier { get; set; }
        public int layoutType { get; set; }
        public int lineType { get; set; }
        public int skinIndex { get; set; }
        public string sourceNodeIdentifier { get; set; }
    }
}
