using SQLite;

namespace PririRo.Inner
{
    /// <summary>
    /// 工作空间表的一行
    /// </summary>
    internal class WorkSpaceTable
    {
        public WorkSpaceTable() { }
        [PrimaryKey]
        public string identifier { get; set; }
        public string name { get; set; }
        public string rootFileIdentifier { get; set; }
        public string lastOpenFileID { get; set; }
    }
}
