/*
 * Connector styles, stored as integers in the map row's lineType.
 */
namespace PririRo.Inner
{
    // 连线类型
    internal enum MMLineType
    {
        Normal,
        Poly,
    }
}
