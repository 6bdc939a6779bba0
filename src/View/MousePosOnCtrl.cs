/*
 * Eight resize zones, listed clockwise from the top-left corner.
 */
namespace PririRo.View
{
    /// <summary>
    /// 鼠标在图片节点边框上的位置（八个调整大小的区域）
    /// </summary>
    internal enum MousePosOnCtrl
    {
        TOPLEFT,
        TOP,
        TOPRIGHT,
        RIGHT,
        BOTTOMRIGHT,
        BOTTOM,
        BOTTOMLEFT,
        LEFT,
    }
}
