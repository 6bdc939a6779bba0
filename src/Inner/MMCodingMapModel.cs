/*
 * Map row used for JSON transfer. It is built from a map through FillMapTable and turned back into
 * an unlinked map by getMapModel.
 */
namespace PririRo.Inner
{
    /// <summary>
    /// 导图的传输（JSON）模型，字段与导图表相同
    /// </summary>
    internal class MMCodingMapModel : MapTable
    {
        public MMCodingMapModel()
        {
        }

        public MMCodingMapModel(MMMapModel mapModel)
        {
            mapModel.FillMapTable(this);
        }

        // 获取对应模型（不含关联）
        internal MMMapModel getMapModel()
        {
            return new MMMapModel(this);
        }
    }
}
