/*
 * Lays out a mind map top-down, with the root at the top, each node's children in a row below it,
 * and straight or elbowed connecting lines. It runs the same passes as HorizentalLayoutHelper:
 * GetNodeSize sizes the body from the text box, and ReflushNodeInnerLayout places controls inside
 * a node. GetTotalNeedsSizeForNode stores each subtree's needed size in layoutPosiUtil bottom-up,
 * and LayoutNodeAndSubnodes places nodes top-down from those sizes, so the size pass must come
 * first. The gap above a wide row of children grows, which keeps the connecting lines from getting
 * too flat.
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
    /// 垂直布局帮助类
    /// </summary>
    class VerticalLayoutHelper : LayoutHelper
    {
        /// <summary>
        /// Upper limit that needBiggerHeight applies to the ratio of horizontal spread to vertical
        /// gap; it is a ratio, not an angle.
        /// </summary>
        internal static int MaxDegress = 10;
         
        internal VerticalLayoutHelper()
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

            // The gaps are swapped compared with the sideways layout: NodeYGap 30 separates a
            // parent from its child row, and NodeXGap 5 pads each node horizontally (doubled in
            // the size pass).
            this.NodeXGap = 5;

            this.NodeYGap = 30;
        }

        /// <summary>
        /// 根据指定位置获取当前插入位置 【位置相对于父节点的子节点而言】
        /// </summary>
        /// <param name="node"></param>
        /// <param name="currentPosition"></param>
        /// <returns></returns>
        internal override MMNodeIndex GetNodeInsertIndexWithMousePosition(MMBaseNode node, Point currentPosition,Point sourcePosition)
        {
            int leftIndex = -1;
            int rightIndex = -1;
            int totalIndex = -1;
            // Starts with -1 in all three indexes, then fills in the node's current left, right
            // and overall positions. Unlike the sideways layout, the result therefore names the
            // current slot when no new one is found.
            MMNodeIndex index = new MMNodeIndex(leftIndex, rightIndex, totalIndex);
            if (node.ParentNode != null)
            {
                MMBaseNode parentBase = node.ParentNode;
                if (parentBase.LeftChilds.Contains(node))
                {
                    index.LeftIndex = parentBase.LeftChilds.IndexOf(node);
                }
                if (parentBase.RightChilds.Contains(node))
                {
                    index.RightIndex = parentBase.RightChilds.IndexOf(node);
                }
                if (parentBase.Childs.Contains(node))
                {
                    index.TotalIndex = parentBase.Childs.IndexOf(node);
                }
                    int movedOffset = 0;
                    List<MMBaseNode> nodes = new List<MMBaseNode>();
                    int sourceIndex = 0;
                    // Here the drag is measured along X: a positive offset means the node was
                    // dragged left, and zero counts as rightward.
                    movedOffset = sourcePosition.X - currentPosition.X;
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
                                // From the first sibling on, the first one whose left edge lies to
                                // the right of the pointer becomes the target. With lefts at 0, 60
                                // and 120, the node at index 2 and the pointer at X 40, index 0
                                // gives -40 and index 1 gives 20, so TotalIndex becomes 1.
                                int offset = subChildNode.Location.X - currentPosition.X;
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
                            Debug.WriteLine(ex.Message);
                        }
                    }
                    else
                    {
                        try
                        {
                            // The last sibling, when dragged right, returns its current indexes.
                            if (sourceIndex == nodes.Count - 1)
                            {
                                return index;
                            }

                            for (int i = nodes.Count - 1; i >= sourceIndex; i--)
                            {
                                MMBaseNode subChildNode = nodes[i];
                                // From the last sibling backward, the first one whose right edge
                                // lies to the left of the pointer becomes the target. Reaching the
                                // node itself keeps its current TotalIndex.
                                int offset = subChildNode.Location.X + subChildNode.Width - currentPosition.X;
                                if (offset < 0)
                                {
                                    int sindex = nodes.IndexOf(subChildNode);
                                    if(sindex != sourceIndex)
                                        index.TotalIndex = sindex;
                                    break;
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // Failures in either scan are only written to debug output, and the
                            // index as filled so far is returned.
                            Debug.WriteLine(ex.Message);
                        }
                    }
            }

            return index;
        }

        /// <summary>
        /// 获取启动组件应该拥有的整体大小
        /// </summary>
        /// <returns></returns>
        internal override Rectangle GetFitMapRectangle(MMBaseNode rootNode)
        {
            //根节点
            int contextWidth = rootNode.layoutPosiUtil.TotalNeedsSize.Width + LayoutHelper.LeftMargin + LayoutHelper.RightMargin;
            int contextHeight = rootNode.layoutPosiUtil.TotalNeedsSize.Height + LayoutHelper.LeftMargin + LayoutHelper.RightMargin;
            // Reads the root's TotalNeedsSize, so the size pass must have run. The rectangle is
            // centred horizontally on the root's centre and starts TopMargin above the root,
            // because children spread sideways below it.
            return new Rectangle(centerOfRect(rootNode.Bounds).X - contextWidth / 2,
                rootNode.Location.Y - LayoutHelper.TopMargin,
                contextWidth,
                contextHeight);
        }

        /// <summary>
        /// Unlike the sideways layout, the width leaves out the expand button, because that button
        /// sits below the body here.
        /// </summary>
        internal override Size GetNodeSize(MMBaseNode node)
        {
            if(node is MMNormalNode)
            {
                MMNormalNode normalbase = (MMNormalNode)node;
                int width, height;
                // As in the sideways layout, the body is resized here to the text box plus
                // padding, and ReflushNodeInnerLayout places controls from that size.
                int BackControlHeight = normalbase.TextBox.Height + normalbase.BackCtrl.Padding.Top + normalbase.BackCtrl.Padding.Bottom;
                int BackControlWidth = normalbase.TextBox.Width + normalbase.BackCtrl.Padding.Left + normalbase.BackCtrl.Padding.Right;
                normalbase.BackCtrl.Size = new Size(BackControlWidth, BackControlHeight);
                width = 0;
                height = 0;
                if (!normalbase.HasChildMapReturnBtn)
                {
                    width = normalbase.BackCtrl.Width;
                    height = normalbase.BackCtrl.Height + normalbase.AddNoteNodeBtn.Height - 2;
                }
                else
                {
                    width = normalbase.BackCtrl.Width;
                    height = normalbase.BackCtrl.Height + normalbase.AddNoteNodeBtn.Height + normalbase.ChildMapReturnBtn.Height - 2;
                }
                return new Size(width, height);
            }
            else if(node is MMImageNode)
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
                
                // When the node has a return button, the body is pushed down by that button's
                // height, leaving the top strip for it.
                int childMapReturnBtnHeight = 0;
                if(normalNode.HasChildMapReturnBtn)
                {
                    childMapReturnBtnHeight = normalNode.ChildMapReturnBtn.Height;
                }
                //BackControl的大小应该根据textBox改变而改变。
                normalNode.BackCtrl.Location = new Point(0, childMapReturnBtnHeight);
                int labelX, labelY;
                //相对于backctrl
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

                normalNode.ChildMapSign.Location = new Point(
                    normalNode.BackCtrl.Right - normalNode.ChildMapSign.Width -4
                    , normalNode.BackCtrl.Location.Y +4);

                // The expand button, shown only for nodes with children, is centred under the body
                // at its bottom edge. Its x uses the body width alone because the body starts at x
                // 0.
                if (normalNode.HasChildNode)
                {
                    normalNode.ExpendButton.Location = new Point(
                                
                               (normalNode.BackCtrl.Width - normalNode.ExpendButton.Width) / 2,
                                normalNode.BackCtrl.Bottom);


                }

                //设置返回按钮位置
                if (normalNode.HasChildMapReturnBtn)
                {
                    // The return button is made visible if hidden, then centred horizontally in
                    // the top strip.
                    if(!normalNode.ChildMapReturnBtn.Visible)
                         normalNode.ChildMapReturnBtn.Show();    
                    normalNode.ChildMapReturnBtn.Location =
                        new Point(
                            normalNode.BackCtrl.Left + (normalNode.BackCtrl.Width - normalNode.ChildMapReturnBtn.Width) / 2,
                                0
                            );
                }
                
            }
        }

        /// <summary>
        /// Computes bottom-up the space a subtree needs. Children sit side by side, so their needed
        /// widths add up and the tallest child sets the row height.
        /// </summary>
        internal override Size GetTotalNeedsSizeForNode(MMBaseNode node)
        {
            if (node.layoutPosiUtil == null)
            {
                node.layoutPosiUtil = new LayoutPostionUtil();
            }

            LayoutPostionUtil layoutUtil = node.layoutPosiUtil;

            int TotalWidth = 0, TotalHeight = 0, subHeight = 0, subWidth = 0;

            Size maxSize = new Size(0, 0);
            //nodewidth与节点间距之和
            int selfWidth = node.Width;
            int selfHeitht = node.Height;
            //布局间距
            int xGap = 2 * NodeXGap;
            int yGap = NodeYGap ;

            //当线的偏移过大时，调整间距
            int interhalRow = yGap;
            // Non-root nodes are padded by twice NodeXGap in width and by NodeYGap in height; the
            // root is not.
            if (node.ParentNode != null)
            {
                selfWidth = node.Width + xGap;
                selfHeitht = node.Height + yGap;
            }


            if (node.Childs.Count != 0 && !node.IsFold)
            {
                //所有节点中最大的Height
                int subChildMaxHeight = 0;

                foreach (MMBaseNode subNode in node.Childs)
                {
                    //获取孩子节点整体需求大小
                    Size size = this.GetTotalNeedsSizeForNode(subNode);
                    TotalWidth += size.Width;
                    subChildMaxHeight = Math.Max(subChildMaxHeight, size.Height);

                }
                //当线的偏移过大时，调整间距
                bool biggerHeight = needBiggerHeight(new Point(selfWidth / 2, 0), new Point(TotalWidth / 2, interhalRow));
                if (biggerHeight)
                {
                    //修改Y间距，使结果趋于所允许的角度
                    interhalRow = (int)(TotalWidth / 2d / VerticalLayoutHelper.MaxDegress);
                }

                // Needed height is the node, the gap and the tallest child. SubNeedsSize keeps the
                // row's width and height for LayoutNodeAndSubnodes and stays 0 x 0 for a folded
                // node or leaf.
                TotalHeight = node.Height + interhalRow + subChildMaxHeight;
                subHeight = subChildMaxHeight;
                subWidth = TotalWidth;
            }
            else
            {
                TotalWidth = selfWidth;
                TotalHeight = selfHeitht;
            }
            // The needed width is at least the node's own padded width, so a wide node over a
            // narrow row keeps its width.
            maxSize.Width = Math.Max(TotalWidth, selfWidth);
            maxSize.Height = TotalHeight;
            layoutUtil.TotalNeedsSize = maxSize;
            layoutUtil.SubNeedsSize = new Size(subWidth, subHeight);
            // Gap is the vertical distance from the node's bottom edge to its child row.
            layoutUtil.Gap = interhalRow;
            return maxSize;
        }

        /// <summary>
        /// Places a node at origin and recurses into unfolded children, reading sizes stored by the
        /// size pass; animated is only passed down.
        /// </summary>
        internal override void LayoutNodeAndSubnodes(MMBaseNode node, Point origin, bool animated)
        {
            MindNetPage ParentPage = node.ParentPage;
            Point nodePoint ;
            if (node.ParentNode == null)
            {

                int x = 0;

                int pageWidth = ParentPage.MainPageWidth;
                if (pageWidth < node.Width)
                {
                    x = 0;
                }
                else
                {
                    // The root is centred on the page plus the default left margin; if the page is
                    // narrower than the root, the root starts at x 0. Either way it is TopMargin
                    // pixels from the top.
                    x = (pageWidth - node.Width) / 2 + MindNetPage.defLeftMargin;
                }

                nodePoint = new Point(x, LayoutHelper.TopMargin);
            }
            else
            {
                nodePoint = new Point(origin.X,origin.Y);
            }

            node.Location =nodePoint;

            ReflushNodeInnerLayout(node);

            if (node.Childs.Count > 0 && !node.IsFold)
            {
                // The row start works out to the node's centre X minus half the SubNeedsSize
                // width, so the row is centred under the node. Children start Gap pixels below the
                // node.
                Point nodeCenter = centerOfRect(new Rectangle(new Point(node.Location.X, node.Location.Y), new Size(node.Width, node.Height)));
                //左对齐
                int xPoint = nodeCenter.X - node.layoutPosiUtil.TotalNeedsSize.Width / 2 + (node.layoutPosiUtil.TotalNeedsSize.Width - node.layoutPosiUtil.SubNeedsSize.Width) / 2;
                int yPoint = node.Location.Y + node.Height + node.layoutPosiUtil.Gap;

                foreach(MMBaseNode subNode in node.Childs)
                {
                    // Each child is centred in its band of TotalNeedsSize width. With the node's
                    // centre at X 500 and a 300-wide row, xPoint starts at 350; a child with a 120
                    // band and 80 width goes to 370, and the next band starts at 470.
                    LayoutNodeAndSubnodes(subNode, new Point(xPoint + (subNode.layoutPosiUtil.TotalNeedsSize.Width - subNode.Width) / 2, yPoint), animated);

                    xPoint += subNode.layoutPosiUtil.TotalNeedsSize.Width;
                }
            }
        }

        /// <summary>
        /// Draws each node's line to its parent and then recurses into unfolded children; a node
        /// being moved, together with its subtree, is skipped.
        /// </summary>
        internal override void DrawConnetPath(MMBaseNode node, Color lineColor, Graphics g,MMLineType lineType)
        {
            try
            {

                if (node == null) return;
                if (node.IsOnMove) return;
                if (node.ParentNode != null)
                {
                    GraphicsPath path = new GraphicsPath();
                    // The line runs from the parent's ConnectLineStartPoint to this node's
                    // ConnectLineEndPoint, passed to AccuratePathPoints with the flag set to true.
                    Point sp = node.ParentNode.ConnectLineStartPoint;
                    Point ep = node.ConnectLineEndPoint;
                    AccuratePathPoints(ref sp, ref ep, true);
                    // Poly draws an elbow: down a third of the height, across, then down. From sp
                    // (100, 50) to ep (200, 110), the bends are at (100, 70) and (200, 70). Any
                    // other line type draws a straight line.
                    if (lineType == MMLineType.Poly)
                    {
                        Point line0 = new Point(sp.X, (ep.Y - sp.Y) / 3 + sp.Y);
                        Point line1 = new Point(ep.X, (ep.Y - sp.Y) / 3 + sp.Y);
                        path.AddLine(sp, line0);
                        path.AddLine(line0, line1);
                        path.AddLine(line1, ep);
                    }
                    else
                    {
                        path.AddLine(sp, ep);
                    }
                    using (Pen pen = node.GetPen(lineColor)) g.DrawPath(pen, path);
                    path.Dispose();
                }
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

                // A failure is only written to debug output. Each recursive call catches its own
                // failures, so the caller goes on with the remaining siblings; the sideways layout
                // rethrows instead.
                Debug.WriteLine("VerticalLayoutHelper:DrawConnetPath" + ex.Message);
            }
        }

        //调整size
        private bool needBiggerHeight(Point first, Point second)
        {

            // Returns true when the horizontal distance divided by the vertical distance between
            // the two points, computed as a float, exceeds MaxDegress.
            float width = second.X - first.X;
            float height = second.Y - first.Y;
            float currDegress = width / height;
            bool bigger = false;
            if (currDegress > VerticalLayoutHelper.MaxDegress)
            {
                bigger = true;
            }
            return bigger;
        }
    }
}
