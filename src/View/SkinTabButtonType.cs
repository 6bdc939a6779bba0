/*
 * One value per tab button, named only by its position.
 */
namespace PririRo.View
{
    /// <summary>
    /// 样式面板的四个Tab按钮
    /// </summary>
    internal enum SkinTabButtonType
    {
        Tab1,
        Tab2,
        Tab3,
        Tab4,
    }
}
