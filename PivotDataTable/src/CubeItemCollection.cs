 /*
  * Keeps a CubeItem's children in an ArrayList sorted by key, ascending or descending per call.
  * Insertion and lookup by key are both binary searches with the PaintHelper comparers. Callers
  * must pass the direction the list was built in, because the search assumes that order. A
  * separate search by vertical position uses each item's Bounds.Top to map a y coordinate to a
  * slot.
  */
 using System;
using System.Collections;
using System.Windows.Forms;

namespace PivotDataTable
{
	internal class CubeItemCollection : CollectionBase
	{
        /// <summary>
        /// Shared by every collection; it compares an item's Bounds.Top with an int and holds no
        /// state.
        /// </summary>
        private static TopComparer comparer = new TopComparer();

        private CubeItem m_Owner;	//父节点

        public CubeItemCollection(CubeItem parent){
            m_Owner = parent;
        }
        //父节点
        public CubeItem Owner {
            get {
                return m_Owner;
            }
        }

        /// <summary>
        /// A key already present throws CubeException. For example, with ascending keys [1,3,5] and
        /// key 4, BinarySearch returns -3, so ~(-3) = 2 and the new node lands before 5.
        /// </summary>
        public CubeItem Add(KeyItem key, bool sortAscending) {
            CubeItem node = new CubeItem(m_Owner, key);
            int index;
            if (sortAscending) {
                index = base.InnerList.BinarySearch(key, PaintHelper.AscendingComparer);
            }
            else {
                index = base.InnerList.BinarySearch(key, PaintHelper.DescendingComparer);
            }
            if (index >= 0) {
                throw new CubeException(ResourceText.GetErrorMessage("DuplicateKeyValue", new object[0]));
            }
            // A failed BinarySearch returns the complement of the insertion point, so ~index is
            // where the key keeps the list sorted.
            index = ~index;
            base.InnerList.Insert(index, node);
            return node;
        }

        public CubeItem Add(KeyItem key) {
            return this.Add(key, true);
        }

        /// <summary>
        /// The node is inserted as given; its Parent is not changed to this collection's owner.
        /// </summary>
        public void Add(CubeItem node, bool sortAscending) {
            int index;
            if (sortAscending) {
                index = base.InnerList.BinarySearch(node.Key, PaintHelper.AscendingComparer);
            }
            else {
                index = base.InnerList.BinarySearch(node.Key, PaintHelper.DescendingComparer);
            }
            if (index >= 0) {
                throw new CubeException(ResourceText.GetErrorMessage("DuplicateKeyValue", new object[0]));
            }
            index = ~index;
            base.InnerList.Insert(index, node);
        }

        public void Add(CubeItem node) {
            this.Add(node, true);
        }

        /// <summary>
        /// Returns null for an absent key instead of throwing.
        /// </summary>
        public CubeItem this[KeyItem key, bool sortAscending] {
            get {
                int index;
                if (sortAscending) {
                    index = base.InnerList.BinarySearch(key, PaintHelper.AscendingComparer);
                }
                else {
                    index = base.InnerList.BinarySearch(key, PaintHelper.DescendingComparer);
                }
                if (index < 0) {
                    return null;
                }
                return (CubeItem) base.InnerList[index];
            }
        }

        public CubeItem this[KeyItem key] {
            get {
                return this[key, true];
            }
        }

        public CubeItem this[int index] {
            get {
                return (CubeItem)base.InnerList[index];
            }
        }
        /// <summary>
        /// An exact Top match returns that index. Otherwise the search steps back to the item above
        /// y, and moves past it if y is at or below its Bottom. For example, with items spanning
        /// 0-20 and 20-40, y = 25 gives ~2, then 2, back to 1, and 25 &lt; 40 returns 1; y = 45
        /// returns 2, one past the end. An empty list returns 0.
        /// </summary>
        public int FindInsertIndex(int y) {
            int index = base.InnerList.BinarySearch(y, CubeItemCollection.comparer);
            if (index < 0) {
                index = ~index;
                if (index > 0) {
                    index--;
                }
                if (index < base.Count) {
                    if (y >= this[index].Bounds.Bottom) {
                        index++;
                    }
                }
            }
            return index;
        }

        /// <summary>
        /// After reversing an ascending list, key searches must pass sortAscending false.
        /// </summary>
        public void Reverse() {
            base.InnerList.Reverse();
        }
    }
}
