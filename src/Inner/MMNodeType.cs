/*
 * Node kinds, stored as integers in the node row, with Root as 0.
 */
namespace PririRo.Inner
{
    // 节点类型（存为整数，顺序不可改）
    internal enum MMNodeType
    {
        Root,
        Main,
        Normal,
        Label,
        Image,
    }
}
