namespace PririRo.Inner
{
    // 节点文字对齐方式
    internal enum MMTextAlignment
    {
        Left,
        Center,
        Right,
    }
}
