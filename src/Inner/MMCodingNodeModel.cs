/*
 * Node row used for JSON transfer, with an extra image URL. It is filled from a node through
 * FillNodeTable and turned back into an unlinked node by GetNodeModel.
 */
namespace PririRo.Inner
{
    /// <summary>
    /// 节点的传输（JSON）模型，字段与节点表相同，另有图片地址
    /// </summary>
    internal class MMCodingNodeModel : NodeTable
    {
        public string imageUrl { get; set; }

        public MMCodingNodeModel()
        {
        }

        public MMCodingNodeModel(MMNodeModel nodeModel)
        {
            nodeModel.FillNodeTable(this);
        }

        // 获取对应模型（不含关联）
        internal MMNodeModel GetNodeModel()
        {
            return new MMNodeModel(this);
        }
    }
}
