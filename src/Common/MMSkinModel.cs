/*
 * Plain data for one skin: an integer id, a name and eleven colors, namely the page background,
 * fill, border and text for root, main and normal nodes, and the connector line color.
 */
using System.Drawing;

namespace PririRo.Common
{
    /// <summary>
    /// 一套皮肤：页面背景、根/主/普通节点的填充、边框、文字颜色和连线颜色
    /// </summary>
    internal class MMSkinModel
    {
        internal int id;
        internal string name;
        internal Color pageBackColor;
        internal Color rootContentColor;
        internal Color rootBorderColor;
        internal Color rootTextColor;
        internal Color mainContentColor;
        internal Color mainBorderColor;
        internal Color mainTextColor;
        internal Color normalContentColor;
        internal Color normalBorderColor;
        internal Color normalTextColor;
        internal Color lineColor;
    }
}
