/*
 * Lays out a mind map sideways, with the root at the left, each node's children stacked in a
 * column to its right, and curved connecting lines. GetNodeSize sizes a node's body from its text
 * box, and ReflushNodeInnerLayout places the body and buttons inside the node.
 * GetTotalNeedsSizeForNode works out bottom-up how much space each subtree needs and stores it in
 * the node's layoutPosiUtil. LayoutNodeAndSubnodes then places nodes top-down from those stored
 * sizes, so the size pass must run on a subtree before it is laid out or passed to
 * GetFitMapRectangle. GetNodeInsertIndexWithMousePosition turns a vertical drag into a new index
 * among siblings.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using PririRo.View;

namespace PririRo.Inner
{
    /// <summary>
    /// MindMap 水平布局
    /// </summary>
    class HorizentalLayoutHelper : LayoutHelper
    {
        /// <summary>
        /// Sets the spacing for this layout: NodeXGap 30 separates a parent from its child column,
        /// and NodeYGap 5 pads each node vertically (doubled in the size pass).
        /// </summary>
        internal HorizentalLayoutHelper()
        {
            this.RootLabelTopGap = 10;

            this.RootLabelLeftGap = 10;

            this.MainLabelTopGap = 8;

            this.MainLabelLeftGap = 8;

            this.NormalLabelTopGap = 6;

            this.NormalLabelLeftGap = 6;

            this.NormalImageTopGap = 4;

            this.NormalImageLeftGap = 4;

            this.OutBorderWidth = 4;

            this.AddBtnSize = 15;

            this.BackBtnSize = 13;

            this.RootFontSize = 11;

            this.MainFontSize = 11;

            this.NormalFontSize = 11;

            this.NodeXGap = 30;

            this.NodeYGap = 5;
        }


        /// <summary>
        /// 根据指定位置获取当前插入位置 【位置相对于父节点的子节点而言】
        /// </summary>
        /// <param name="node"></param>
        /// <param name="currentPosition"></param>
        /// <returns></returns>
        internal override MMNodeIndex GetNodeInsertIndexWithMousePosition(MMBaseNode node, Point currentPosition, Point sourcePosition)
        {
            int leftIndex = -1;
            int rightIndex = -1;
            int totalIndex = -1;
            // All three indexes start at -1, meaning no new position. Only TotalIndex is ever
            // changed here, and a root node always gets this unchanged result.
            MMNodeIndex index = new MMNodeIndex(leftIndex, rightIndex, totalIndex);
            if (node.ParentNode != null)
            {
                MMBaseNode parentBase = node.ParentNode;
                {
                    int movedOffset = 0;
                    List<MMBaseNode> nodes = new List<MMBaseNode>();
                    int sourceIndex = 0;
                    // Screen Y grows downward, so a positive offset means the node was dragged
                    // upward; zero counts as downward.
                    movedOffset = sourcePosition.Y- currentPosition.Y;
                    nodes.AddRange(parentBase.Childs);
                    sourceIndex = nodes.IndexOf(node);
                    if (movedOffset > 0)
                    {
                        try
                        {
                            if (sourceIndex == 0)
                            {
                                //if it index is 0, there is no need to reindex
                                return index;
                            }
                            //从前到后 寻找新位置
                            for (int i = 0; i < sourceIndex; i++)
                            {
                                MMBaseNode subChildNode = nodes[i];
                                // Scanning from the top, the first earlier sibling whose top edge
                                // is below the pointer becomes the target. With sibling tops at 0,
                                // 40 and 80, the node at index 2 and the pointer at Y 30, index 0
                                // gives -30 and index 1 gives 10, so TotalIndex becomes 1.
                                int offset = -(currentPosition.Y - subChildNode.Location.Y);
                                if (offset > 0)
                                {
                                    int sindex = nodes.IndexOf(subChildNode);
                                    //如果新位置 和 原有位置相同
                                    if (sindex != sourceIndex)
                                        index.TotalIndex = sindex;
                                    break;
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // A failure is only written to debug output, and the index found so
                            // far is returned.
                            Debug.WriteLine(ex.Message);
                        }
                    }
                    else
                    {
                        try
                        {
                            // The last sibling cannot move further down, so the unchanged index is
                            // returned.
                            if (sourceIndex == nodes.Count - 1)
                            {
                                return index;
                            }

                            for (int i = nodes.Count - 1; i >= sourceIndex; i--)
                            {
                                MMBaseNode subChildNode = nodes[i];
                                // Scanning from the bottom, the first sibling whose bottom edge is
                                // above the pointer becomes the target. With tops at 0, 40 and 80,
                                // heights of 30, the node at index 0 and the pointer at Y 75,
                                // index 2 gives 35 and index 1 gives -5, so TotalIndex becomes 1.
                                // Reaching the node itself leaves the index unchanged.
                                int offset = subChildNode.Location.Y + subChildNode.Height - currentPosition.Y;
                                if (offset < 0)
                                {
                                    int sindex = nodes.IndexOf(subChildNode);
                                    if (sindex != sourceIndex)
                                        index.TotalIndex = sindex;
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
            }

            return index;
        }

        /// <summary>
        /// The sideways size counts the expand button to the right of the body, plus the add
        /// buttons below it and the return button above it when shown. The button rows overlap the
        /// body by 2 pixels, hence the -2.
        /// </summary>
        internal override Size GetNodeSize(MMBaseNode node)
        {
            if (node is MMNormalNode)
            {
                MMNormalNode normalbase = (MMNormalNode)node;
                int width, height;
                // The body is resized to fit the text box plus padding as a side effect. An 80 x
                // 20 text box with padding 5 on each side gives a 90 x 30 body, and
                // ReflushNodeInnerLayout later places controls from that size.
                int BackControlHeight = normalbase.TextBox.Height + normalbase.BackCtrl.Padding.Top + normalbase.BackCtrl.Padding.Bottom;
                int BackControlWidth = normalbase.TextBox.Width + normalbase.BackCtrl.Padding.Left + normalbase.BackCtrl.Padding.Right;
                normalbase.BackCtrl.Size = new Size(BackControlWidth, BackControlHeight);
                width = 0;
                height = 0;
                if (!normalbase.HasChildMapReturnBtn)
                {
                    width = normalbase.BackCtrl.Width + normalbase.ExpendButton.Width;
                    height = normalbase.BackCtrl.Height + normalbase.AddNoteNodeBtn.Height - 2;
                }
                else
                {
                    width = normalbase.BackCtrl.Width + normalbase.ExpendButton.Width;
                    height = normalbase.BackCtrl.Height + normalbase.AddNoteNodeBtn.Height + normalbase.ChildMapReturnBtn.Height - 2;
                }
                return new Size(width, height);
            }
            else if (node is MMImageNode)
            {
                // Image nodes keep their current size; any other node type gets Size.Empty.
                return node.Size;
            }

            return Size.Empty;
        }

        internal override void ReflushNodeInnerLayout(MMBaseNode node)
        {
            //设置内部控制层级
            if (node is MMNormalNode)
            {
                MMNormalNode normalNode = (MMNormalNode)node;

                // When present, the return button takes the top strip of the node, so the body
                // starts below it.
                int childMapReturnBtnHeight = 0;
                if (normalNode.HasChildMapReturnBtn)
                {
                    childMapReturnBtnHeight = normalNode.ChildMapReturnBtn.Height;
                }
                //BackControl的大小应该根据textBox改变而改变。
                normalNode.BackCtrl.Location = new Point(0, childMapReturnBtnHeight);
                int labelX, labelY;
                //相对于根节点
                labelX = (normalNode.BackCtrl.Width - normalNode.TextBox.Width) / 2;
                // The text box sits in the node, so the body's top offset is added to the padding.
                labelY = normalNode.BackCtrl.Padding.Top + normalNode.BackCtrl.Top;
                normalNode.TextBox.Location = new Point(labelX, labelY);
                normalNode.SetContentLablePos(normalNode.TextBox.TextAlign);

                //给节点添加按钮

                int X, Y;
                //左下角
                X = normalNode.BackCtrl.Left;
                Y = normalNode.BackCtrl.Bottom - 2;
                normalNode.AddNoteNodeBtn.Location = new Point(X, Y);
                //右下角
                normalNode.AddNormalNodeBtn.Location = new Point(normalNode.BackCtrl.Right - normalNode.AddNormalNodeBtn.Width, normalNode.BackCtrl.Bottom - 2);
                // The child map sign sits 4 pixels in from the body's top-right corner.
                normalNode.ChildMapSign.Location = new Point(
                    normalNode.BackCtrl.Right - normalNode.ChildMapSign.Width - 4
                    , normalNode.BackCtrl.Location.Y + 4);
                // The expand button is placed only for nodes with children. It goes at the body's
                // right edge, centred on its height, which is why GetNodeSize adds its width.
                if (normalNode.HasChildNode)
                {
                    normalNode.ExpendButton.Location = new Point(
                                normalNode.BackCtrl.Right,
                                normalNode.BackCtrl.Top + (normalNode.BackCtrl.Height - normalNode.ExpendButton.Height) / 2);
                }

                //设置返回按钮位置
                if (normalNode.HasChildMapReturnBtn)
                {
                    normalNode.ChildMapReturnBtn.Location =
                       new Point(
                           normalNode.BackCtrl.Left + (normalNode.BackCtrl.Width - normalNode.ChildMapReturnBtn.Width) / 2,
                                  0
                           );
                }

            }
        }

        /// <summary>
        /// Reads the root's TotalNeedsSize, so GetTotalNeedsSizeForNode must have run on the root
        /// first. The rectangle starts LeftMargin to the left of the root and is centred vertically
        /// on the root's centre, because children spread above and below it.
        /// </summary>
        internal override Rectangle GetFitMapRectangle(MMBaseNode rootNode)
        {
            //根节点
            int contextWidth = rootNode.layoutPosiUtil.TotalNeedsSize.Width
                + LayoutHelper.LeftMargin + LayoutHelper.RightMargin;
            int contextHeight = rootNode.layoutPosiUtil.TotalNeedsSize.Height
                + LayoutHelper.LeftMargin + LayoutHelper.RightMargin;
            return new Rectangle(rootNode.Left - LayoutHelper.LeftMargin,
                centerOfRect(rootNode.Bounds).Y - contextHeight / 2,
                contextWidth,
                contextHeight);
        }

        /// <summary>
        /// Computes bottom-up the space a node's subtree needs and stores it in layoutPosiUtil,
        /// creating that holder on first use.
        /// </summary>
        internal override Size GetTotalNeedsSizeForNode(MMBaseNode node)
        {
            if (node.layoutPosiUtil == null)
            {
                node.layoutPosiUtil = new LayoutPostionUtil();
            }
            List<MMBaseNode> subChildNodes = node.Childs;
            //横向排列，

            int TotalWidth = 0, TotalHeight = 0;
            Size maxSize = new Size();
            int selfWidth = node.Width;
            int selfHeitht = node.Height;
            //布局间距
            int xGap = NodeXGap;
            int yGap = 2 * NodeYGap;
            // Non-root nodes are padded by NodeXGap in width and twice NodeYGap in height; the
            // root is not. A leaf of 100 x 40 therefore needs 130 x 50.
            if (node.ParentNode != null)
            {
                selfWidth += xGap;
                selfHeitht += yGap;
            }
            int interhalRow = NodeXGap;
            // For an unfolded node, children stack vertically, so their needed heights add up and
            // the widest child sets the column width. With the node 100 wide and children needing
            // 150 x 40 and 120 x 50, TotalHeight is 90 and TotalWidth is 100 + 30 + 150 = 280.
            if (subChildNodes.Count > 0 && !node.IsFold)
            {
                //所有子孙节点中最大的width
                int subChildMaxWidth = 0;

                if (subChildNodes.Count > 0)
                {
                    foreach (MMBaseNode subNode in subChildNodes)
                    {
                        Size size = this.GetTotalNeedsSizeForNode(subNode);
                        TotalHeight += size.Height;
                        subChildMaxWidth = Math.Max(subChildMaxWidth, size.Width);
                    }
                }
                TotalWidth = subChildNodes.Count > 0 ? node.Width + interhalRow + subChildMaxWidth : node.Width + subChildMaxWidth;
            }
            else
            {
                // A folded node or a leaf needs only its own padded size, whatever its hidden
                // children need.
                TotalWidth = selfWidth;
                TotalHeight = selfHeitht;
            }

            // SubNeedsSize keeps the children's summed height, which LayoutNodeAndSubnodes uses to
            // centre the column. TotalNeedsSize takes the larger of that and the node's own padded
            // height, so a tall node with short children still reserves its own height.
            node.layoutPosiUtil.SubNeedsSize = new Size(TotalWidth, TotalHeight);
            node.layoutPosiUtil.TotalNeedsSize = new Size(TotalWidth, Math.Max(TotalHeight, selfHeitht));
            maxSize.Width = TotalWidth;
            maxSize.Height = node.layoutPosiUtil.TotalNeedsSize.Height;
            // Gap is the horizontal distance from the node to its child column.
            node.layoutPosiUtil.Gap = interhalRow;
            return maxSize;
        }

        /// <summary>
        /// Places a node and recurses into its unfolded children. It reads layoutPosiUtil, so
        /// GetTotalNeedsSizeForNode must have run first; animated is only passed down.
        /// </summary>
        internal override void LayoutNodeAndSubnodes(MMBaseNode node, Point origin, bool animated)
        {
            MindNetPage ParentPage = node.ParentPage;
            Point nodePoint = new Point(0, 0);
            if (node.ParentNode == null)
            {
                Size pboxSize = ParentPage.PictureBox.Size;
                // The root is put LeftMargin pixels from the left edge and centred vertically in
                // the picture box.
                nodePoint = new Point(LayoutHelper.LeftMargin, (pboxSize.Height - node.Height) / 2);
            }
            else
            {
                // Non-root nodes take origin as their top-left corner, as computed by the parent's
                // call.
                nodePoint = new Point(origin.X, origin.Y);
            }

            node.Location = nodePoint;

            // The node's own controls are placed before its children, so every visited node gets
            // its inner layout refreshed.
            ReflushNodeInnerLayout(node);

            List<MMBaseNode> subChildNodes = new List<MMBaseNode>();

            subChildNodes = node.Childs;

            if (subChildNodes.Count > 0 && !node.IsFold)
            {
                Point nodeCenter = centerOfRect(new Rectangle(node.Location.X, node.Location.Y, node.Width, node.Height));

                // Children start Gap pixels to the right of the node. The first band starts half
                // the children's summed height above the node's centre, which centres the column
                // on the node.
                int xPoint = 0;
                int yPoint = 0;

                //主节点高度的中间位置---右对其
                xPoint = node.Location.X + node.Width + node.layoutPosiUtil.Gap;

                //next sub child's y point
                yPoint = nodeCenter.Y - node.layoutPosiUtil.SubNeedsSize.Height / 2;

                // A single child is centred on the parent's centre using its own height, not its
                // band.
                if (subChildNodes.Count == 1)
                {
                    //让孩子在正中间
                    MMBaseNode sub = subChildNodes[0];
                    yPoint = nodeCenter.Y - sub.Height / 2;

                    this.LayoutNodeAndSubnodes(sub, new Point(xPoint, yPoint), animated);

                }
                else//多个节点
                {

                    foreach (MMBaseNode subNode in subChildNodes)
                    {
                        // Each child is centred within its band of TotalNeedsSize height, and the
                        // next band starts below it. With the node's centre at Y 200, bands of 40
                        // and 50 and children 30 high, yPoint starts at 155, the first child goes
                        // to 160 and the second to 195 + 5 = 200.
                        this.LayoutNodeAndSubnodes(subNode, new Point(xPoint, yPoint + (subNode.layoutPosiUtil.TotalNeedsSize.Height - subNode.Height) / 2), animated);

                        yPoint += subNode.layoutPosiUtil.TotalNeedsSize.Height;
                    }

                }
            }
        }

        /// <summary>
        /// Draws the line from each node to its parent and then recurses, so a call on the root
        /// draws the whole visible tree.
        /// </summary>
        internal override void DrawConnetPath(MMBaseNode node, Color lineColor, Graphics g, MMLineType lineType)
        {
            try
            {
                if (node == null) return;
                // A node being moved draws no line, and neither do its descendants, because the
                // method returns before recursing.
                if (node.IsOnMove) return;
                if (node.ParentNode != null)
                {
                    GraphicsPath path = new GraphicsPath();
                    int startX = 0, startY = 0, endX = 0, endY = 0;
                    // The curve runs from the node's left edge, at its body's vertical middle, to
                    // the parent's right edge, at the parent body's middle.
                    startX = node.Left;
                    startY = node.Top + node.BackCtrl.Top + node.BackCtrl.Height / 2;
                    endX = node.ParentNode.Right;
                    endY = node.ParentNode.Top + node.ParentNode.BackCtrl.Top + node.ParentNode.BackCtrl.Height / 2;


                    Point sp = new Point(startX, startY);
                    Point ep = new Point(endX, endY);
                    //sp,ep调整至合适范围  
                    AccuratePathPoints(ref sp, ref ep, false);
                    // The control points lie xFactorH and yFactorH of the way in from each end, so
                    // the Bezier is symmetric about its midpoint.
                    int pc1X, pc1Y, pc2X, pc2Y;
                    pc1X = (int)(sp.X + (ep.X - sp.X) * xFactorH);
                    pc1Y = (int)(sp.Y + (ep.Y - sp.Y) * yFactorH);
                    pc2X = (int)(ep.X - (ep.X - sp.X) * xFactorH);
                    pc2Y = (int)(ep.Y - (ep.Y - sp.Y) * yFactorH);
                    Point pc1 = new Point(pc1X, pc1Y);
                    Point pc2 = new Point(pc2X, pc2Y);

                    path.AddBezier(sp, pc1, pc2, ep);
                    using (Pen pen = node.GetPen(lineColor)) g.DrawPath(pen, path);
                    path.Dispose();
                }
                // Children of a folded node are hidden, so their lines are skipped.
                if (!node.IsFold)
                {
                    foreach (MMBaseNode subNode in node.Childs)
                    {
                        this.DrawConnetPath(subNode, lineColor, g, lineType);
                    }
                }

            }
            catch (Exception ex)
            {
                // Any drawing failure is thrown again as an Exception that carries the first one.
                throw new System.Exception(ex.Message, ex);
            }
        }

        /// <summary>
        /// Splits a node's children between two lists. The first two always go right, and each
        /// later child goes left only while lefts is shorter than rights. With five children,
        /// indexes 0, 1 and 4 go right and indexes 2 and 3 go left. The lists are appended to, not
        /// cleared.
        /// </summary>
        internal void SortLeftAndRightChildrenForNode(MMBaseNode node, List<MMBaseNode> lefts, List<MMBaseNode> rights)
        {
            int index = 0;
            foreach (MMBaseNode subNode in node.Childs)
            {
                if (index > 1 && lefts.Count < rights.Count)
                {
                    lefts.Add(subNode);
                }
                else
                {
                    rights.Add(subNode);
                }
                index++;
            }
        }
    }
}
