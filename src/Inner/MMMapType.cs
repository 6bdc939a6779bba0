namespace PririRo.Inner
{
    // 导图类型：Item 导图，Group 文件夹
    internal enum MMMapType
    {
        Item,
        Group,
    }
}
