/*
 * Describes a node's slot among its parent's children as left-side, right-side and overall
 * indexes. The layout helpers use -1 for no slot, and EqualsTo compares all three values.
 */
namespace PririRo.Inner
{
    class MMNodeIndex
    {
        internal int LeftIndex { get; set; }
        internal int RightIndex { get; set; }
        //总的相对于父节点的排序
        internal int TotalIndex { get; set; }

        public MMNodeIndex()
        {
        }

        public MMNodeIndex(int leftIndex, int rightIndex, int subIndex)
        {

            this.LeftIndex = leftIndex;
            this.RightIndex = rightIndex;
            this.TotalIndex = subIndex;
        }

        public bool EqualsTo(MMNodeIndex nodeIndex)
        {
            return (nodeIndex.TotalIndex == this.TotalIndex 
                && nodeIndex.LeftIndex == this.LeftIndex
                && nodeIndex.RightIndex == this.RightIndex);
        }
    }
}
