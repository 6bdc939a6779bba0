/*
 * Holds the layout numbers for one node: each helper's GetTotalNeedsSizeForNode fills
 * TotalNeedsSize, SubNeedsSize and Gap, and LayoutNodeAndSubnodes and GetFitMapRectangle read them
 * back.
 */
using System.Drawing;

namespace PririRo.Inner
{
    class LayoutPostionUtil
    {
        public Size TotalNeedsSize { get; set; }

        public Size LeftNeedsSize { get; set; }

        public Size RightNeedsSize { get; set; }

        public Size SubNeedsSize { get; set; }

        public int FirstLineAboveHeight { get; set; }

        public int FirstLeftLineAboveHeight { get; set; }

        //最后一条线到bottom的距离
        public int LastLineBehindHeight { get; set; }

        public int LastLeftLineBehindHeight { get; set; }

        //节点间距
        public int Gap { get; set; }

        public int needHeight { get; set; }

    }
}
