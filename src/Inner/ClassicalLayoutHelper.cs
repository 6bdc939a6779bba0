/*
 * Lays out and draws a mind-map tree in which the root sits in the middle of the page, the root's
 * children are split into a right list and a left list, and each deeper level grows horizontally
 * away from the root. A layout pass has two stages. GetTotalNeedsSizeForNode walks the tree
 * bottom-up and caches each subtree's size in the node's layoutPosiUtil. LayoutNodeAndSubnodes and
 * the left and right subnode helpers then walk top-down, read those cached sizes to stack siblings
 * vertically, and call ReflushNodeInnerLayout to place each node's inner controls. Connectors are
 * drawn as one Bezier per parent-child pair by DrawConnetPath, or returned as step-and-curve paths
 * by GetPathForNode, and a drag is turned into a new sibling index by
 * GetNodeInsertIndexWithMousePosition.
 */
using PririRo.View;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace PririRo.Inner
{
    /// <summary>
    /// 自定义。带延伸指示线的新思维导图效果
    /// </summary>
    class ClassicalLayoutHelper:LayoutHelper
    {
        /// <summary>
        /// Distance pulled up from a box's bottom edge to place the anchor points of connectors
        /// below the first level. For a node at Y 100 with height 40, the anchor sits at Y 120.
        /// Because the field is static, every instance shares the same value.
        /// </summary>
        private static int yOffset = 20; // 增加 y 方向上的偏移量，用于调整指示线效果

        /// <summary>
        /// 主节点与主节点 间的间距
        /// </summary>
        public int NodeBigGap { get; set; }

        /// <summary>
        /// 一级子节点左右间距50
        /// </summary>
        public ClassicalLayoutHelper()
        {
            // These gap, size and font values are properties inherited from LayoutHelper, and the
            // constructor gives them this style's defaults.
            RootLabelTopGap = 14;
            RootLabelLeftGap = 14;
            MainLabelTopGap = 8;
            MainLabelLeftGap = 8;
            NormalLabelTopGap = 6;
            NormalLabelLeftGap = 6;
            NormalImageTopGap = 4;
            NormalImageLeftGap = 4;
            OutBorderWidth = 4;
            AddBtnSize = 15;
            BackBtnSize = 13;
            
            RootFontSize = 14;
            MainFontSize = 11;
            NormalFontSize = 11;

            // NodeBigGap is the horizontal gap used around the root's children. NodeXGap is the
            // gap for deeper levels. NodeYGap is doubled into each node's vertical cell in the
            // size pass and taken back off when the node is placed.
            NodeBigGap = 50;
            NodeXGap = 30;
            NodeYGap = 5;
        }

        /// <summary>
        /// 带有加载与生长效果的延伸效果曲线
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        private List<GraphicsPath> oldGetPathForNode(MMNormalNode node)
        {
            // Produces the same connector geometry as GetPathForNode, but only for an
            // MMNormalNode. Its children are handed to GetPathForNode rather than back to this
            // method, so only the starting node's path comes from here. The case-by-case notes are
            // in GetPathForNode.
            List<GraphicsPath> rtList = new List<GraphicsPath>();
            if (node.ParentNode != null)
            {
                Point startPosition = new Point(0, 0);
                Point endPosition = new Point(0, 0);
                Point spot0 = new Point(0, 0);
                Point spot1 = new Point(0, 0);
                Rectangle currentRect = new Rectangle(node.Location.X, node.Location.Y, node.Width, node.Height);
                Rectangle parentRect = new Rectangle(node.ParentNode.Location.X, node.ParentNode.Location.Y,
                                                     node.ParentNode.Width, node.ParentNode.Height);

                Point parentNodeCenter = centerOfRect(parentRect);
                Point currentNodeCenter = centerOfRect(currentRect);
                GraphicsPath path1 = new GraphicsPath();

                // The parent's left edge lying left of the node's left edge marks the node as
                // being on the right side, so the connector leaves from the parent's right edge.
                if (parentRect.X < currentRect.X)
                {
                    //ml的父节点为root节点
                    if (node.ParentNode.ParentNode == null)
                    {
                        startPosition.X = parentRect.X + parentRect.Width;
                        startPosition.Y = parentNodeCenter.Y;
                        endPosition.X = currentRect.X;
                        endPosition.Y = currentNodeCenter.Y;
                    }
                    else if (node.ParentNode.ParentNode.ParentNode == null)
                    {
                        startPosition.X = parentRect.X + parentRect.Width;
                        startPosition.Y = parentNodeCenter.Y;
                        endPosition.X = currentRect.X + currentRect.Width;
                        endPosition.Y = currentRect.Y + currentRect.Height - yOffset;
                        
                    }
                    else
                    {
                        startPosition.X = parentRect.X + parentRect.Width;
                        startPosition.Y = parentRect.Y + parentRect.Height - yOffset;
                        endPosition.X = currentRect.X + currentRect.Width;
                        endPosition.Y = currentRect.Y + currentRect.Height - yOffset;
                    }

                    if (node.ParentNode.ParentNode == null)
                    {
                        spot0.X = startPosition.X;
                        spot0.Y = (startPosition.Y - endPosition.Y) / 3 + endPosition.Y;
                        spot1.X = endPosition.X + (startPosition.X - endPosition.X) / 3;
                        spot1.Y = endPosition.Y;
                        path1.AddBezier(startPosition, spot0, spot1, endPosition);
                    }
                    else
                    {
                        int offset = startPosition.Y - endPosition.Y;
                        if (offset > 5)
                        {
                            offset = 5;
                        }
                        else if (offset < -5)
                        {
                            offset = -5;
                        }
                        else if (offset < 1)
                        {
                            offset = 0;
                        }
                        path1.AddLine(startPosition, new Point(startPosition.X + 10, startPosition.Y));
                        path1.AddLine(new Point(startPosition.X + 10, startPosition.Y),
                                      new Point(startPosition.X + 10, endPosition.Y + offset));
                        path1.AddBezier(new Point(startPosition.X + 10, endPosition.Y + offset),
                                        new Point(startPosition.X + 10, endPosition.Y),
                                        new Point(startPosition.X + 15, endPosition.Y),
                                        new Point(startPosition.X + 15, endPosition.Y));


                        path1.AddLine(new Point(startPosition.X + 15, endPosition.Y), endPosition);
                    }
                }
                else
                {
                    if (node.ParentNode.ParentNode == null)
                    {
                        startPosition.X = parentRect.X;
                        startPosition.Y = parentNodeCenter.Y;
                        endPosition.X = currentRect.X + currentRect.Width;
                        endPosition.Y = currentNodeCenter.Y;
                    }
                    else if (node.ParentNode.ParentNode.ParentNode == null)
                    {
                        startPosition.X = parentRect.X;
                        startPosition.Y = parentNodeCenter.Y;
                        endPosition.X = currentRect.X;
                        endPosition.Y = currentRect.Y + currentRect.Height - yOffset;
                    }
                    else
                    {
                        startPosition.X = parentRect.X;
                        startPosition.Y = parentRect.Y + parentRect.Height - yOffset;
                        endPosition.X = currentRect.X;
                        endPosition.Y = currentRect.Y + currentRect.Height - yOffset;
                    }

                    if (node.ParentNode.ParentNode == null)
                    {
                        spot0.X = startPosition.X;
                        spot0.Y = (startPosition.Y - endPosition.Y) / 3 + endPosition.Y;
                        spot1.X = endPosition.X + (startPosition.X - endPosition.X) / 3;
                        spot1.Y = endPosition.Y;
                        path1.AddBezier(startPosition, spot0, spot1, endPosition);
                    }
                    else
                    {
                        int offset = startPosition.Y - endPosition.Y;
                        if (offset > 5)
                        {
                            offset = 5;
                        }
                        else if (offset < -5)
                        {
                            offset = -5;
                        }
                        else if (offset < 1)
                        {
                            offset = 0;
                        }
                        path1.AddLine(startPosition, new Point(startPosition.X - 10, startPosition.Y));
                        path1.AddLine(new Point(startPosition.X - 10, startPosition.Y),
                                      new Point(startPosition.X - 10, endPosition.Y + offset));
                        path1.AddBezier(new Point(startPosition.X - 10, endPosition.Y + offset),
                                        new Point(startPosition.X - 10, endPosition.Y),
                                        new Point(startPosition.X - 15, endPosition.Y),
                                        new Point(startPosition.X - 15, endPosition.Y));


                        path1.AddLine(new Point(startPosition.X - 15, endPosition.Y), endPosition);
                    }
                }
                rtList.Add(path1);
            }
            // A folded node contributes its own connector to its parent but no connectors for its
            // subtree.
            if (node.Childs.Count > 0&&!node.IsFold)
            {
                foreach (MMBaseNode item in node.Childs)
                {
                    rtList.AddRange(GetPathForNode(item));
                }
            }
            return rtList;
        }

        /// <summary>
        /// 找到该节点所需要的空间
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        internal override Size GetNodeSize(MMBaseNode node)
        {
            // For a normal node the size is built from the text box outward. Example: a text box
            // of 80x20 with padding 6 on every side makes BackCtrl 92x32. A non-root node with a
            // 15-wide expand button and a 15-tall add-note button then measures 92+15 by 32+15-2,
            // which is 107x45.
            if (node is MMNormalNode)
            {
                MMNormalNode physicalNode = (MMNormalNode)node;
                int width, height;
                int contentWidth = physicalNode.TextBox.Width + physicalNode.BackCtrl.Padding.Left + physicalNode.BackCtrl.Padding.Right;
                int contentHeight = physicalNode.TextBox.Height + physicalNode.BackCtrl.Padding.Top + physicalNode.BackCtrl.Padding.Bottom;
                // BackCtrl is resized here as a side effect. ReflushNodeInnerLayout positions the
                // text and buttons from BackCtrl's width and edges, so this call has to come first
                // or those controls are placed against an old size.
                physicalNode.BackCtrl.Size = new Size(contentWidth, contentHeight);
                width = 0; height = 0;

                if (physicalNode.ParentNode != null)
                {
                    width = physicalNode.BackCtrl.Width + physicalNode.ExpendButton.Width;
                    // The minus 2 matches the Bottom - 2 in ReflushNodeInnerLayout, where the
                    // buttons overlap the box by two pixels. The measured height therefore equals
                    // the drawn height.
                    height = physicalNode.BackCtrl.Height + physicalNode.AddNoteNodeBtn.Height - 2;
                }
                else
                {
                    // The root gets no room for an expand button because ReflushNodeInnerLayout
                    // hides that button on the root. When a return button exists, its height is
                    // stacked on top.
                    width = physicalNode.BackCtrl.Width;
                    if (!physicalNode.HasChildMapReturnBtn)
                    {
                        height = physicalNode.BackCtrl.Height + physicalNode.AddNoteNodeBtn.Height - 2;
                    }
                    else

                        height = physicalNode.BackCtrl.Height + physicalNode.AddNoteNodeBtn.Height + physicalNode.ChildMapReturnBtn.Height - 2;
                }
                return new Size(width, height);
            }
            else if (node is MMImageNode)
            {
                // Image nodes report their current Size unchanged. Any other node type reports
                // Size.Empty.
                return node.Size;
            }
            else
                return System.Drawing.Size.Empty;
        }

        /// <summary>
        /// Takes the root subtree's cached TotalNeedsSize, adds the layout margins, and centres the
        /// resulting rectangle on the root's own centre. This relies on GetTotalNeedsSizeForNode
        /// having already run for the root. Integer halving means an odd width puts the extra pixel
        /// on the right.
        /// </summary>
        internal override Rectangle GetFitMapRectangle(MMBaseNode rootNode)
        {
            // 传入的节点一定是rootnode
            int width = rootNode.layoutPosiUtil.TotalNeedsSize.Width + LayoutHelper.LeftMargin + LayoutHelper.RightMargin;
            int height = rootNode.layoutPosiUtil.TotalNeedsSize.Height + LayoutHelper.LeftMargin + LayoutHelper.RightMargin;

            return new Rectangle(centerOfRect(rootNode.Bounds).X - width / 2,
                                 centerOfRect(rootNode.Bounds).Y - height / 2,
                                 width,
                                 height);
        }

        /// <summary>
        /// 给节点赋予相对属性
        /// </summary>
        /// <param name="node"></param>
        internal override void ReflushNodeInnerLayout(MMBaseNode node)
        {
            // Places a normal node's child controls in the node's own coordinates. Other node
            // types are left untouched. The result depends on which side of its parent the node
            // sits, so node.Location must already be set, as LayoutNodeAndSubnodes does just
            // before it calls this method.
            if (node is MMNormalNode)
            {
                MMNormalNode physicalNode = (MMNormalNode)node;
                // The return button occupies the top strip at y 0, so the box is pushed down by
                // that button's height whenever the button exists.
                int childMapReturnBtnYOffset = 0;

                if (physicalNode.HasChildMapReturnBtn)
                {
                    childMapReturnBtnYOffset = physicalNode.ChildMapReturnBtn.Height;
                }

                // A node to the left of its parent shows its expand button on the box's left side.
                // The box is therefore shifted right by the button's width. In every other case
                // the box starts at x 0 and the button goes on the right.
                if (physicalNode.ParentNode != null
                    && physicalNode.ParentNode.Location.X > physicalNode.Location.X)
                {
                    physicalNode.BackCtrl.Location = new Point(physicalNode.ExpendButton.Width, childMapReturnBtnYOffset);
                }
                else
                {
                    physicalNode.BackCtrl.Location = new Point(0, childMapReturnBtnYOffset);
                }

                // The text is centred horizontally within the box and sits the top padding below
                // the box's top, under the return button.
                int labelX = physicalNode.BackCtrl.Location.X + (physicalNode.BackCtrl.Width - physicalNode.TextBox.Width) / 2;
                int labelY = physicalNode.BackCtrl.Location.Y + physicalNode.BackCtrl.Padding.Top;
                physicalNode.TextBox.Location = new Point(labelX, labelY);
                physicalNode.SetContentLablePos(physicalNode.TextBox.TextAlign);

                int addNoteNodeX = physicalNode.BackCtrl.Left;
                // Both add buttons hang two pixels over the box's bottom edge. The add-note button
                // aligns with the box's left edge, and the add-normal button is flush with its
                // right edge.
                int addNoteNodeY = physicalNode.BackCtrl.Bottom - 2;
                physicalNode.AddNoteNodeBtn.Location = new Point(addNoteNodeX, addNoteNodeY);

                int addNodeX = physicalNode.BackCtrl.Right - physicalNode.AddNormalNodeBtn.Width;
                int addNodeY = physicalNode.BackCtrl.Bottom - 2;
                physicalNode.AddNormalNodeBtn.Location = new Point(addNodeX, addNodeY);

                int imageX = physicalNode.BackCtrl.Right - physicalNode.ChildMapSign.Width;
                int imageY = physicalNode.BackCtrl.Location.Y;
                // The child-map sign is inset 4 pixels left and 4 pixels down from the box's
                // top-right corner.
                physicalNode.ChildMapSign.Location = new Point(imageX - 4, imageY + 4);

                if (physicalNode.ParentNode != null)
                {
                    if (physicalNode.Location.X > physicalNode.ParentNode.Location.X)
                    {
                        int x = physicalNode.BackCtrl.Right;
                        // The expand button is centred vertically on the box. Example: a box at
                        // top 0 with height 32 and a button 15 high gives y = (32-15)/2 = 8.
                        int y = physicalNode.BackCtrl.Top + (physicalNode.BackCtrl.Height - physicalNode.ExpendButton.Height) / 2;
                        physicalNode.ExpendButton.Location = new Point(x, y);
                    }
                    else
                    {
                        int x = physicalNode.BackCtrl.Left - physicalNode.ExpendButton.Width;
                        int y = physicalNode.BackCtrl.Top + (physicalNode.BackCtrl.Height - physicalNode.ExpendButton.Height) / 2;
                        physicalNode.ExpendButton.Location = new Point(x, y);
                    }

                }
                else
                {
                    // The root has no parent to collapse toward, so its expand button is hidden.
                    // GetNodeSize also leaves that button's width out of the root's size.
                    physicalNode.ExpendButton.Hide();
                }
                if (physicalNode.HasChildMapReturnBtn)
                {
                    // The return button is centred horizontally over the box at the very top of
                    // the node.
                    int x = physicalNode.BackCtrl.Left + (physicalNode.BackCtrl.Width - physicalNode.ChildMapReturnBtn.Width) / 2;
                    int y = 0;

                    physicalNode.ChildMapReturnBtn.Location = new Point(x, y);
                }


            }

        }

        /// <summary>
        /// 传节点计算当前节点树 占多大范围
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        internal override Size GetTotalNeedsSizeForNode(MMBaseNode node)
        {
            // Recursively measures how much space a subtree needs and caches the result in the
            // node's layoutPosiUtil, creating that object on first use. The parent's totals are
            // built from the children's returned sizes. The layout methods later read
            // TotalNeedsSize, SubNeedsSize, LeftNeedsSize, RightNeedsSize and needHeight from the
            // cache.
            if (node.layoutPosiUtil == null)
            {
                node.layoutPosiUtil = new LayoutPostionUtil();
            }

            List<MMBaseNode> childNodes = node.Childs; //叶子节点

            // 累加的子节点高度
            int accumulativeSubNodesHeight = 0;
            int accumulativeSubNodesHeightLeft = 0;
            int accumulativeSubNodesHeightRight = 0;

            int accumulativeSubNodesWidth = 0;
            int accumulativeSubNodesWidthLeft = 0;
            int accumulativeSubNodesWidthRight = 0;

            int totalWidth = 0;
            int totalHeight = 0;
            int nodeXGap = 0;

            // Each non-root node's own cell gets NodeYGap added above and below. With the default
            // NodeYGap of 5 this adds 10 pixels in total.
            int BigOrSmallSpacing = NodeYGap * 2; // 确定第一级节点与第二级节点差值

            // The root's cell is just its own size. A child of the root adds NodeBigGap (50 by
            // default) to its width, and deeper nodes add NodeXGap (30 by default).
            if (node.ParentNode == null)
            {
                totalHeight = node.Height;
                totalWidth = node.Width;
            }
            else
            {
                if (node.ParentNode.ParentNode == null)
                {
                    nodeXGap = NodeBigGap;
                }
                else
                {
                    nodeXGap = NodeXGap;
                }
                totalWidth = node.Width + nodeXGap;
                totalHeight = node.Height + BigOrSmallSpacing;
            }

            // For the root, nodeXGap stays 0, so the root adds no gap of its own in the width sums
            // below.
            int tempHorGap = nodeXGap;

            if (childNodes.Count != 0
                && !node.IsFold)
            {
                int subChildMaxWidth = 0;
                if (node.ParentNode == null)
                {
                    // For the root, each side is measured on its own. Heights are summed down the
                    // column and the widest subtree is kept. Null entries in RightChilds are
                    // skipped. The two results are cached so that LayoutNodeAndSubnodes can centre
                    // each column on the root.
                    foreach (MMBaseNode item in node.RightChilds)
                    {
                        if (item != null)
                        {
                            Size size = GetTotalNeedsSizeForNode(item);
                            accumulativeSubNodesHeightRight += size.Height;
                            accumulativeSubNodesWidthRight = Math.Max(accumulativeSubNodesWidthRight, size.Width);
                        }
                    }

                    foreach (MMBaseNode item in node.LeftChilds)
                    {
                        Size size = GetTotalNeedsSizeForNode(item);
                        accumulativeSubNodesHeightLeft += size.Height;
                        accumulativeSubNodesWidthLeft = Math.Max(accumulativeSubNodesWidthLeft, size.Width);
                    }
                    node.layoutPosiUtil.RightNeedsSize = new Size(accumulativeSubNodesWidthRight, accumulativeSubNodesHeightRight);
                    node.layoutPosiUtil.LeftNeedsSize = new Size(accumulativeSubNodesWidthLeft, accumulativeSubNodesHeightLeft);
                }
                else
                {
                    // Below the root, children are measured as one column whatever side they are
                    // on, because a non-root node's subtree only grows in one direction.
                    foreach (MMBaseNode item in childNodes)
                    {
                        Size size = GetTotalNeedsSizeForNode(item);
                        accumulativeSubNodesHeight += size.Height;
                        // Keeps the widest child subtree, which SubNeedsSize stores as the width.
                        subChildMaxWidth = Math.Max(subChildMaxWidth, size.Width);
                    }
                    node.layoutPosiUtil.SubNeedsSize = new Size(subChildMaxWidth, accumulativeSubNodesHeight);
                }

                if (node.ParentNode == null)
                {
                    accumulativeSubNodesWidthRight = childNodes.Count > 0 ? (node.Width + tempHorGap * 2) + accumulativeSubNodesWidthRight : node.Width + accumulativeSubNodesWidthRight;
                    accumulativeSubNodesWidthLeft = childNodes.Count > 0 ? (node.Width + tempHorGap * 2) + accumulativeSubNodesWidthLeft : node.Width + accumulativeSubNodesWidthLeft;

                    // Each side is at least as tall as the root itself, so a short or empty column
                    // never makes the tree shorter than the root.
                    accumulativeSubNodesHeightLeft = Math.Max(accumulativeSubNodesHeightLeft, totalHeight);
                    accumulativeSubNodesHeightRight = Math.Max(accumulativeSubNodesHeightRight, totalHeight);
                    accumulativeSubNodesWidth = Math.Max(accumulativeSubNodesWidthLeft, accumulativeSubNodesWidthRight) * 2 - node.Width;

                    accumulativeSubNodesHeight = Math.Max(accumulativeSubNodesHeightRight, accumulativeSubNodesHeightLeft);
                }
                else
                {
                    // Example: a node 100 wide whose own gap is 30, with a widest child subtree of
                    // 130 (itself including that child's gap), needs 260. The height is the
                    // children's stacked height, but never less than the node's own cell.
                    accumulativeSubNodesWidth = childNodes.Count > 0 ? (node.Width + tempHorGap) + subChildMaxWidth : node.Width + subChildMaxWidth;
                    accumulativeSubNodesHeight = Math.Max(totalHeight, accumulativeSubNodesHeight);
                }
            }
            else
            {
                // A leaf or folded node needs only its own cell. The side and child sizes are
                // reset to zero so that values cached by an earlier pass, for example before the
                // node was folded, do not remain.
                accumulativeSubNodesWidth = totalWidth;
                accumulativeSubNodesHeight = totalHeight;
                node.layoutPosiUtil.SubNeedsSize = new Size(0, 0);
                node.layoutPosiUtil.LeftNeedsSize = new Size(0, 0);
                node.layoutPosiUtil.RightNeedsSize = new Size(0, 0);
            }

            node.layoutPosiUtil.TotalNeedsSize = new Size(accumulativeSubNodesWidth, accumulativeSubNodesHeight);
            // needHeight holds the node's own cell height, which is its height plus twice NodeYGap
            // for non-root nodes. LayoutNodeAndSubnodes uses it to remove that padding again when
            // placing the node.
            node.layoutPosiUtil.needHeight = totalHeight;

            return new Size(accumulativeSubNodesWidth, accumulativeSubNodesHeight);
        }

        /// <summary>
        ///  给节点以及节点后代 位置布局
        /// </summary>
        /// <param name="node"> 传入的节点如果是存根节点则不会影响存根节点的位置(存根节点的位置只受它本身控制，不受子节点影响)，所以传入时填写父节点的位置信息
        /// 根节点与普通节点用法统一
        /// </param>
        /// <param name="origin"></param>
        /// <param name="animated"></param>
        internal override void LayoutNodeAndSubnodes(MMBaseNode node, Point origin, bool animated)
        {
            // 当前节点所在页
            MindNetPage page = node.ParentPage;

            // Places a node and then its visible subtree top-down, reading sizes cached by
            // GetTotalNeedsSizeForNode. That pass must therefore have run on the tree first. The
            // animated flag is only passed on through the recursion here.
            Point nodeOrg = new Point(0, 0);

            if (node.ParentNode == null)
            {
                Size pageSize = page.PictureBox.Size;
                // The root ignores origin and is centred in the page's PictureBox. Example: a page
                // of 800x600 and a root of 120x50 give (340, 275).
                nodeOrg = new Point((pageSize.Width - node.Width) / 2, (pageSize.Height - node.Height) / 2);

            }
            else
            {
                // Example: a node 45 high with NodeYGap 5 has needHeight 55. Then (45-55)/2 = -5,
                // and y = origin.Y + 5 - 5 = origin.Y. The padding added in the size pass cancels
                // out, so the node's top lands on the origin the caller computed.
                nodeOrg = new Point(origin.X, origin.Y - (node.Height - node.layoutPosiUtil.needHeight) / 2 - NodeYGap);
            }


            List<MMBaseNode> childNodes = node.Childs;

            // Location is assigned before ReflushNodeInnerLayout because that method decides
            // control placement by comparing this location with the parent's.
            node.Location = nodeOrg;

            ReflushNodeInnerLayout(node);

            if (childNodes.Count > 0 && !node.IsFold)
            {
                Point nodeOrgCenter = centerOfRect(node.Bounds);
                int tempHorGap;
                int sunX = 0;
                int sunY = 0;
                if (node.ParentNode == null)
                {
                    // The right column starts NodeBigGap to the right of the root's right edge.
                    // Its top is half of RightNeedsSize's height above the root's centre. Example:
                    // a centre Y of 300 and a column height of 200 put the column top at 200.
                    tempHorGap = NodeBigGap;
                    sunX = node.Location.X + node.Width + tempHorGap;
                    sunY = nodeOrgCenter.Y - node.layoutPosiUtil.RightNeedsSize.Height / 2;

                    LayoutRightSubnodes(node, node.RightChilds, new Point(sunX, sunY), animated);

                    // For the left side, sunX is the right edge of the column. LayoutLeftSubnodes
                    // subtracts each child's width, so their right edges line up NodeBigGap left
                    // of the root.
                    sunX = node.Location.X - tempHorGap;
                    sunY = nodeOrgCenter.Y - node.layoutPosiUtil.LeftNeedsSize.Height / 2;

                    LayoutLeftSubnodes(node, node.LeftChilds, new Point(sunX, sunY), animated);
                }
                else
                {
                    //右子摆放
                    if (node.Location.X > page.RootNode.Location.X)
                    {

                        tempHorGap = NodeXGap;
                        sunX = node.Location.X + node.Width + tempHorGap;
                        sunY = nodeOrgCenter.Y - node.layoutPosiUtil.TotalNeedsSize.Height / 2;

                        LayoutRightSubnodes(node, node.Childs, new Point(sunX, sunY), animated);
                    }
                    else
                    {

                        tempHorGap = NodeXGap;
                        sunX = node.Location.X - tempHorGap;
                        sunY = nodeOrgCenter.Y - node.layoutPosiUtil.TotalNeedsSize.Height / 2;
                        LayoutLeftSubnodes(node, node.Childs, new Point(sunX, sunY), animated);
                    }
                }
            }
        }

        /// <summary>
        /// 叶子节点具体位置布局
        /// </summary>
        /// <param name="mapNode"></param>
        /// <param name="nodes"></param>
        /// <param name="origin"></param>
        /// <param name="animate"></param>
        internal void LayoutRightSubnodes(MMBaseNode mapNode, List<MMBaseNode> nodes, Point origin, bool animate)
        {
            // A folded parent places none of its children. With exactly one child, origin.Y is
            // ignored and the child is centred vertically on the parent. With several children,
            // each takes a band as tall as its TotalNeedsSize and sits centred inside that band,
            // top to bottom.
            if (mapNode.IsFold)
            {
                return;
            }

            int accumulativeWidth = origin.X;
            int accumulativeHeight = origin.Y;


            if (nodes.Count == 1)
            {
                Point mapNodeCenterPoint = centerOfRect(mapNode.Bounds);
                MMBaseNode node = nodes[0];
                // Example: a parent centre Y of 300 and a child 45 high put the child's top at 300
                // - 22 = 278.
                accumulativeHeight = mapNodeCenterPoint.Y - node.Height / 2;
                LayoutNodeAndSubnodes(node, new Point(accumulativeWidth, accumulativeHeight), animate);
            }
            else
            {
                foreach (MMBaseNode node in nodes)
                {
                    // Example: bands of 100 and 60 from origin Y 200, with nodes 45 high. The
                    // first node goes to 200 + 55/2 = 227 and the second to 300 + 15/2 = 307.
                    // LayoutNodeAndSubnodes keeps these Y values because its padding shift nets to
                    // zero.
                    LayoutNodeAndSubnodes(node, new Point(accumulativeWidth, accumulativeHeight + (node.layoutPosiUtil.TotalNeedsSize.Height - node.Height) / 2), animate);
                    accumulativeHeight += node.layoutPosiUtil.TotalNeedsSize.Height;
                }
            }
        }

        /// <summary>
        /// 叶子节点具体位置布局
        /// </summary>
        /// <param name="mapNode"></param>
        /// <param name="nodes"></param>
        /// <param name="origin"></param>
        /// <param name="animate"></param>
        internal void LayoutLeftSubnodes(MMBaseNode mapNode, List<MMBaseNode> nodes, Point origin, bool animate)
        {
            // Mirrors LayoutRightSubnodes, but origin.X is the column's right edge. Each node's X
            // is that edge minus the node's width, so siblings of different widths line up on
            // their right sides facing the parent.
            if (mapNode.IsFold)
            {
                return;
            }
            int accumulativeWidth = origin.X;
            int accumulativeHeight = origin.Y;


            if (nodes.Count == 1)
            {

                Point mapNodeCenterPoint = centerOfRect(mapNode.Bounds);
                MMBaseNode node = nodes[0];
                accumulativeHeight = mapNodeCenterPoint.Y - node.Height / 2;
                LayoutNodeAndSubnodes(node, new Point(accumulativeWidth - node.Width, accumulativeHeight), animate);
            }
            else
            {
                foreach (MMBaseNode node in nodes)
                {

                    LayoutNodeAndSubnodes(node, new Point(accumulativeWidth - node.Width, accumulativeHeight + (node.layoutPosiUtil.TotalNeedsSize.Height - node.Height) / 2), animate);
                    accumulativeHeight += node.layoutPosiUtil.TotalNeedsSize.Height;
                }
            }
        }

        /// <summary>
        /// 画连接线
        /// </summary>
        /// <param name="node"></param>
        /// <param name="g"></param>
        internal override void DrawConnetPath(MMBaseNode node, Color lineColor, Graphics g, MMLineType lineType)
        {
            // Draws one Bezier from each node to its parent, then repeats for the children of
            // unfolded nodes. A node that is being moved is skipped together with its whole
            // subtree, because the return comes before the recursion. The lineType value is only
            // passed along. Any exception, including one from the casts to MMNormalNode, is
            // rethrown wrapped in a new Exception with the same message.
            try
            {
                if (node == null)
                {
                    return;
                }
                if (node.IsOnMove)
                {
                    return;
                }
                if (node.ParentNode != null)
                {
                    GraphicsPath path1 = new GraphicsPath();
                    int startX = 0, startY = 0, endX = 0, endY = 0;

                    // For a node on the right, the line runs from the node's left edge to the
                    // parent's right edge. On the left side both edges swap. The parent end is
                    // taken at the vertical middle of the parent's box, with its BackCtrl offset
                    // included.
                    if (node.Location.X > node.ParentNode.Location.X)
                    {
                        startX = node.Left;
                        startY = node.Top + node.BackCtrl.Height / 2;
                        endX = node.ParentNode.Right;
                        endY = node.ParentNode.Top + ((MMNormalNode)node.ParentNode).BackCtrl.Top + ((MMNormalNode)node.ParentNode).BackCtrl.Height / 2;
                    }
                    else
                    {
                        startX = node.Right;
                        startY = node.Top + node.BackCtrl.Height / 2;
                        endX = node.ParentNode.Left;
                        endY = node.ParentNode.Top + ((MMNormalNode)node.ParentNode).BackCtrl.Top + ((MMNormalNode)node.ParentNode).BackCtrl.Height / 2;
                    }
                    Point p1 = new Point(startX, startY);
                    Point p4 = new Point(endX, endY);

                    // p1 and p4 are passed by reference, so the control points below are computed
                    // from whatever values AccuratePathPoints leaves in them.
                    AccuratePathPoints(ref p1, ref p4, false);

                    // The two inner control points sit the same fractions in from each end, so the
                    // curve is symmetric about its midpoint. With p1 (0,0), p4 (100,40) and
                    // factors f and g, p2 is (100f, 40g) and p3 is (100-100f, 40-40g).
                    int x2 = (int)(p1.X + (p4.X - p1.X) * LayoutHelper.xFactorH);
                    int y2 = (int)(p1.Y + (p4.Y - p1.Y) * LayoutHelper.yFactorH);
                    int x3 = (int)(p4.X - (p4.X - p1.X) * LayoutHelper.xFactorH);
                    int y3 = (int)(p4.Y - (p4.Y - p1.Y) * LayoutHelper.yFactorH);

                    Point p2 = new Point(x2, y2);
                    Point p3 = new Point(x3, y3);

                    path1.AddBezier(p1, p2, p3, p4);

                    // The pen is disposed by the using statement. The path is disposed separately
                    // once it has been drawn.
                    using (Pen pen = node.GetPen(lineColor)) g.DrawPath(pen, path1);
                    path1.Dispose();
                }
                if (!node.IsFold)
                {
                    foreach (MMBaseNode item in node.Childs)
                    {
                        DrawConnetPath(item, lineColor, g, lineType);
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message, ex);
            }
        }

        /// <summary>
        /// 带有加载与生长效果的延伸效果曲线
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        internal List<GraphicsPath> GetPathForNode(MMBaseNode node)
        {
            // Returns one path for each visible parent-child link in the subtree, in preorder,
            // with the node's own link first and nothing added for the children of a folded node.
            // The root contributes no path of its own. A link from the root is a single curve.
            // Deeper links use a step shape: out, along, a small bend, then a straight run.
            List<GraphicsPath> rtList = new List<GraphicsPath>();
            if (node.ParentNode != null)
            {
                Point startPosition = new Point(0, 0);
                Point endPosition = new Point(0, 0);
                Point spot0 = new Point(0, 0);
                Point spot1 = new Point(0, 0);
                Rectangle currentRect = new Rectangle(node.Location.X, node.Location.Y, node.Width, node.Height);
                Rectangle parentRect = new Rectangle(node.ParentNode.Location.X, node.ParentNode.Location.Y,
                                                     node.ParentNode.Width, node.ParentNode.Height);

                Point parentNodeCenter = centerOfRect(parentRect);
                Point currentNodeCenter = centerOfRect(currentRect);
                GraphicsPath path1 = new GraphicsPath();

                if (parentRect.X < currentRect.X)
                {
                    //ml的父节点为root节点
                    if (node.ParentNode.ParentNode == null)
                    {
                        // For a child of the root, the curve runs from the middle of the root's
                        // facing edge to the middle of the node's near edge. Example: a start of
                        // (200,100) and an end of (250,160) give spot0 at (200, (100-160)/3+160 =
                        // 140) and spot1 at (250 + (200-250)/3 = 234, 160).
                        startPosition.X = parentRect.X + parentRect.Width;
                        startPosition.Y = parentNodeCenter.Y;
                        endPosition.X = currentRect.X;
                        endPosition.Y = currentNodeCenter.Y;
                    }
                    else if (node.ParentNode.ParentNode.ParentNode == null)
                    {
                        // For a grandchild of the root, the path starts at the middle of the
                        // parent's right edge. It ends at the node's far (right) edge, yOffset
                        // above the node's bottom, so the final straight run crosses the node's
                        // width.
                        startPosition.X = parentRect.X + parentRect.Width;
                        startPosition.Y = parentNodeCenter.Y;
                        endPosition.X = currentRect.X + currentRect.Width;
                        endPosition.Y = currentRect.Y + currentRect.Height - yOffset;
                    }
                    else
                    {
                        // Deeper still, both ends sit yOffset above their boxes' bottoms: on the
                        // parent's right edge and on the node's right edge.
                        startPosition.X = parentRect.X + parentRect.Width;
                        startPosition.Y = parentRect.Y + parentRect.Height - yOffset;
                        endPosition.X = currentRect.X + currentRect.Width;
                        endPosition.Y = currentRect.Y + currentRect.Height - yOffset;
                    }

                    if (node.ParentNode.ParentNode == null)
                    {
                        spot0.X = startPosition.X;
                        spot0.Y = (startPosition.Y - endPosition.Y) / 3 + endPosition.Y;
                        spot1.X = endPosition.X + (startPosition.X - endPosition.X) / 3;
                        spot1.Y = endPosition.Y;
                        path1.AddBezier(startPosition, spot0, spot1, endPosition);
                    }
                    else
                    {
                        // The vertical gap is clamped to the range -5 to 5, and any value below 1
                        // that is not under -5 becomes 0. Example: 30 becomes 5, -30 becomes -5,
                        // -3 becomes 0, and 3 stays 3. The vertical segment stops this far from
                        // the end's Y so that the bend has room.
                        int offset = startPosition.Y - endPosition.Y;
                        if (offset > 5)
                        {
                            offset = 5;
                        }
                        else if (offset < -5)
                        {
                            offset = -5;
                        }
                        else if (offset < 1)
                        {
                            offset = 0;
                        }
                        // The step goes 10 pixels out horizontally and drops or rises vertically.
                        // It then bends through a curve to end level 15 pixels out, and the final
                        // line runs on to endPosition.
                        path1.AddLine(startPosition, new Point(startPosition.X + 10, startPosition.Y));
                        path1.AddLine(new Point(startPosition.X + 10, startPosition.Y),
                                      new Point(startPosition.X + 10, endPosition.Y + offset));
                        path1.AddBezier(new Point(startPosition.X + 10, endPosition.Y + offset),
                                        new Point(startPosition.X + 10, endPosition.Y),
                                        new Point(startPosition.X + 15, endPosition.Y),
                                        new Point(startPosition.X + 15, endPosition.Y));


                        path1.AddLine(new Point(startPosition.X + 15, endPosition.Y), endPosition);
                    }
                }
                else
                {
                    if (node.ParentNode.ParentNode == null)
                    {
                        // The left side mirrors the right. Connectors leave from the parent's left
                        // edge and, past the first level, end on the node's left edge.
                        startPosition.X = parentRect.X;
                        startPosition.Y = parentNodeCenter.Y;
                        endPosition.X = currentRect.X + currentRect.Width;
                        endPosition.Y = currentNodeCenter.Y;
                    }
                    else if (node.ParentNode.ParentNode.ParentNode == null)
                    {
                        startPosition.X = parentRect.X;
                        startPosition.Y = parentNodeCenter.Y;
                        endPosition.X = currentRect.X;
                        endPosition.Y = currentRect.Y + currentRect.Height - yOffset;
                    }
                    else
                    {
                        startPosition.X = parentRect.X;
                        startPosition.Y = parentRect.Y + parentRect.Height - yOffset;
                        endPosition.X = currentRect.X;
                        endPosition.Y = currentRect.Y + currentRect.Height - yOffset;
                    }

                    if (node.ParentNode.ParentNode == null)
                    {
                        spot0.X = startPosition.X;
                        spot0.Y = (startPosition.Y - endPosition.Y) / 3 + endPosition.Y;
                        spot1.X = endPosition.X + (startPosition.X - endPosition.X) / 3;
                        spot1.Y = endPosition.Y;
                        path1.AddBezier(startPosition, spot0, spot1, endPosition);
                    }
                    else
                    {
                        int offset = startPosition.Y - endPosition.Y;
                        if (offset > 5)
                        {
                            offset = 5;
                        }
                        else if (offset < -5)
                        {
                            offset = -5;
                        }
                        else if (offset < 1)
                        {
                            offset = 0;
                        }
                        // These are mirrored step offsets: the path goes 10 and then 15 pixels to
                        // the left of the parent's left edge.
                        path1.AddLine(startPosition, new Point(startPosition.X - 10, startPosition.Y));
                        path1.AddLine(new Point(startPosition.X - 10, startPosition.Y),
                                      new Point(startPosition.X - 10, endPosition.Y + offset));
                        path1.AddBezier(new Point(startPosition.X - 10, endPosition.Y + offset),
                                        new Point(startPosition.X - 10, endPosition.Y),
                                        new Point(startPosition.X - 15, endPosition.Y),
                                        new Point(startPosition.X - 15, endPosition.Y));


                        path1.AddLine(new Point(startPosition.X - 15, endPosition.Y), endPosition);
                    }
                }
                rtList.Add(path1);
            }
            if (node.Childs.Count > 0&&!node.IsFold)
            {
                foreach (MMBaseNode item in node.Childs)
                {
                    rtList.AddRange(GetPathForNode(item));
                }
            }
            return rtList;
        }
        /// <summary>
        /// Works out where a dragged node would land among its siblings. The index starts with all
        /// three positions at -1 and is filled with the node's current positions in the parent's
        /// left, right and full child lists. A position is changed only when the pointer has passed
        /// a sibling. The root itself gets the all -1 index back.
        /// </summary>
        internal override MMNodeIndex GetNodeInsertIndexWithMousePosition(MMBaseNode node, Point currentPosition, Point sourcePosition)
        {

            int totalIndex = -1;
            int leftIndex = -1;
            int rightIndex = -1;
            MMNodeIndex index = new MMNodeIndex(leftIndex, rightIndex, totalIndex);

            // 如果传的节点是根节点，则直接返回左右都未空节点的索引
            if (node.ParentNode != null)
            {

                MMBaseNode parentNode = node.ParentNode;

                if (parentNode.LeftChilds.Contains(node))
                {
                    index.LeftIndex = parentNode.LeftChilds.IndexOf(node);
                }

                if (parentNode.RightChilds.Contains(node))
                {
                    index.RightIndex = parentNode.RightChilds.IndexOf(node);
                }

                if (parentNode.Childs.Contains(node))
                {
                    index.TotalIndex = parentNode.Childs.IndexOf(node);
                }

                int movedOffset = 0;
                bool hasInsertIndex = false;
                bool rightRoot = false;
                List<MMBaseNode> tempNodesCache = new List<MMBaseNode>();//广度优先查找缓存
                int preIndex = 0;
                if (parentNode.ParentNode == null)
                {
                    // 根节点考虑将左右都查出来
                    if (sourcePosition.X > parentNode.Location.X)
                    {
                        //右
                        preIndex = parentNode.RightChilds.IndexOf(node);
                        if (currentPosition.X >= parentNode.Location.X)
                        {
                            //目标位置还是右
                            tempNodesCache.AddRange(parentNode.RightChilds);
                            movedOffset = sourcePosition.Y - currentPosition.Y;
                            rightRoot = true;
                        }
                        else
                        {
                            //目标位置变为左
                            index.RightIndex = -1;
                            tempNodesCache.AddRange(parentNode.LeftChilds);

                            // When the drag crosses to the other side, the first sibling whose top
                            // lies below the pointer gives the insertion index, and if there is
                            // none the node is appended. Example: tops at 100, 200 and 300 with
                            // the pointer at 250 give index 2, and the pointer at 350 gives 3.
                            for (int i = 0; i < tempNodesCache.Count; i++)
                            {
                                MMBaseNode tempNode = tempNodesCache[i];

                                int offset = tempNode.Location.Y - currentPosition.Y;
                                if (offset > 0)
                                {
                                    hasInsertIndex = true;
                                    index.LeftIndex = tempNodesCache.IndexOf(tempNode);
                                    break;
                                }
                            }
                            if (!hasInsertIndex)
                            {
                                index.LeftIndex = tempNodesCache.Count;
                            }
                            return index;
                        }
                    }
                    else
                    {
                        //左
                        preIndex = parentNode.LeftChilds.IndexOf(node);
                        if (currentPosition.X < parentNode.Location.X)
                        {
                            //目标位置左
                            tempNodesCache.AddRange(parentNode.LeftChilds);
                            movedOffset = sourcePosition.Y - currentPosition.Y;
                        }
                        else
                        {
                            index.LeftIndex = -1;
                            //目标位置右
                            tempNodesCache.AddRange(parentNode.RightChilds);
                            // rightRoot is set here, but this branch returns before that flag is
                            // read.
                            rightRoot = true;
                            for (int i = 0; i < tempNodesCache.Count; i++)
                            {
                                MMBaseNode tempNode = tempNodesCache[i];

                                int offset = tempNode.Location.Y - currentPosition.Y;
                                if (offset > 0)
                                {
                                    hasInsertIndex = true;
                                    index.RightIndex = tempNodesCache.IndexOf(tempNode);
                                    break;
                                }
                            }
                            if (!hasInsertIndex)
                            {
                                index.RightIndex = tempNodesCache.Count;
                            }
                            return index;
                        }
                    }
                }
                else
                {
                    //子节点在做节点树位置变更时不考虑左右
                    movedOffset = sourcePosition.Y - currentPosition.Y;

                    tempNodesCache.AddRange(parentNode.Childs);
                    preIndex = tempNodesCache.IndexOf(node);
                }

                // A positive movedOffset means the pointer moved up. Example: siblings with tops
                // at 100, 200 and 300, with the node at index 2 dragged from Y 320 to 150. Index 0
                // gives 100-150 < 0, index 1 gives 200-150 > 0, so the new index is 1.
                if (movedOffset > 0)
                {
                    try
                    {
                        // A node that is already first cannot move further up, so the index keeps
                        // its current positions.
                        if (preIndex == 0)
                        {
                            return index;
                        }
                        for (int i = 0; i < preIndex; i++)
                        {
                            MMBaseNode tempNode = tempNodesCache[i];

                            int offset = 0 - (currentPosition.Y - tempNode.Location.Y);
                            if (offset > 0)
                            {
                                hasInsertIndex = true;
                                // 得到插入的节点位置索引，判断是否原位置
                                int tempIndex = tempNodesCache.IndexOf(tempNode);
                                if (tempIndex != preIndex)
                                {
                                    if (parentNode.ParentNode == null)
                                    {
                                        if (rightRoot)
                                        {
                                            // For the root's children, the side the node stays on
                                            // gets the new index and the other side is set to -1.
                                            index.LeftIndex = -1;
                                            index.RightIndex = tempIndex;
                                        }
                                        else
                                        {
                                            index.RightIndex = -1;
                                            index.LeftIndex = tempIndex;
                                        }
                                    }
                                    else
                                    {
                                        index.TotalIndex = tempIndex;
                                    }
                                }
                                break;
                            }
                        }

                    }
                    catch (Exception ex)
                    {
                        // Any exception in the scan is written to debug output, and the index
                        // built up to that point is returned.
                        Debug.WriteLine(ex.Message);
                    }
                }
                else
                {
                    try
                    {
                        // Moving down or not moving at all scans from the last sibling back to the
                        // node's own index. The first sibling whose bottom is above the pointer
                        // becomes the target. Example: bottoms at 140, 240 and 340 with the
                        // pointer at 260 give 340-260 > 0 and then 240-260 < 0, so the index is 1.
                        if (preIndex == tempNodesCache.Count - 1)
                        {
                            return index;
                        }
                        for (int i = tempNodesCache.Count - 1; i >= preIndex; i--)
                        {
                            MMBaseNode tempNode = tempNodesCache[i];

                            int offset = tempNode.Location.Y + tempNode.Height - currentPosition.Y;
                            if (offset < 0)
                            {
                                hasInsertIndex = true;
                                // 得到插入的节点位置索引，判断是否原位置
                                int tempIndex = tempNodesCache.IndexOf(tempNode);
                                // If the matched sibling is the node itself, the index is left as
                                // it was, so the node keeps its place.
                                if (tempIndex != preIndex)
                                {
                                    if (parentNode.ParentNode == null)
                                    {
                                        if (rightRoot)
                                        {
                                            index.RightIndex = tempIndex;
                                            index.LeftIndex = -1;
                                        }
                                        else
                                        {
                                            index.LeftIndex = tempIndex;
                                            index.RightIndex = -1;
                                        }
                                    }
                                    else
                                    {
                                        index.TotalIndex = tempIndex;
                                    }
                                }
                                break;
                            }
                        }

                    }
                    catch (Exception ex)
                    {
                        Debug.WriteLine(ex.Message);
                    }
                }

            }
            // This is also reached when no sibling was passed, in which case the node's current
            // indices come back unchanged.
            return index;
        }
    }
}
