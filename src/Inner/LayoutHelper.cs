/*
 * Abstract base for the map layouts. Settable properties hold each layout's gaps, button sizes and
 * font sizes; static fields hold the margins and curve factors shared by all layouts. Each
 * concrete layout, picked in MMMapModel.GetLayoutHelper, supplies node sizing, fitting the map,
 * placing a node with its subtree, drawing connectors, and finding where a dragged node would be
 * inserted.
 */
using System;
using System.Drawing;
using PririRo.View;

namespace PririRo.Inner
{
    /// <summary>
    /// 布局帮助类基类：各布局的间距、字号设置，以及节点尺寸、位置、连线的计算
    /// </summary>
    internal abstract class LayoutHelper
    {
        #region 布局设置

        internal int RootLabelTopGap { get; set; }
        internal int RootLabelLeftGap { get; set; }
        internal int MainLabelTopGap { get; set; }
        internal int MainLabelLeftGap { get; set; }
        internal int NormalLabelTopGap { get; set; }
        internal int NormalLabelLeftGap { get; set; }
        internal int NormalImageTopGap { get; set; }
        internal int NormalImageLeftGap { get; set; }
        internal int OutBorderWidth { get; set; }
        internal int AddBtnSize { get; set; }
        internal int BackBtnSize { get; set; }
        internal int RootFontSize { get; set; }
        internal int MainFontSize { get; set; }
        internal int NormalFontSize { get; set; }
        internal int NodeXGap { get; set; }
        internal int NodeYGap { get; set; }

        //导图四周的留白
        internal static int LeftMargin = 50;
        /// <summary>
        /// The margins are static, so changing one changes it for every layout at once.
        /// </summary>
        internal static int RightMargin = 50;
        internal static int TopMargin = 50;

        //贝塞尔曲线控制点在两端点间的比例
        internal static double xFactorH = 0.5;
        internal static double yFactorH = 0;

        #endregion

        #region 公共方法

        internal Point centerOfRect(Rectangle rect)
        {
            // Integer division rounds down for odd sizes: a rectangle at (10,10) of size 5x5 gives
            // (12,12).
            return new Point(rect.X + rect.Width / 2, rect.Y + rect.Height / 2);
        }

        /// <summary>
        /// 连线端点调整至画布范围内
        /// </summary>
        internal void AccuratePathPoints(ref Point startPoint, ref Point endPoint, bool vertical)
        {
            // Negative coordinates are raised to 0 and others are kept: (-5, 20) becomes (0, 20).
            startPoint = new Point(Math.Max(0, startPoint.X), Math.Max(0, startPoint.Y));
            endPoint = new Point(Math.Max(0, endPoint.X), Math.Max(0, endPoint.Y));
        }

        #endregion

        #region 各布局实现

        internal abstract Size GetNodeSize(MMBaseNode node);
        internal abstract Rectangle GetFitMapRectangle(MMBaseNode rootNode);
        internal abstract void ReflushNodeInnerLayout(MMBaseNode node);
        internal abstract Size GetTotalNeedsSizeForNode(MMBaseNode node);
        internal abstract void LayoutNodeAndSubnodes(MMBaseNode node, Point origin, bool animated);
        internal abstract void DrawConnetPath(MMBaseNode node, Color lineColor, Graphics g, MMLineType lineType);
        /// <summary>
        /// Takes the current and the source mouse positions and returns where a dragged node would
        /// go under node.
        /// </summary>
        internal abstract MMNodeIndex GetNodeInsertIndexWithMousePosition(MMBaseNode node, Point currentPosition, Point sourcePosition);

        #endregion
    }
}
