/*
 * Keeps CubeItem objects in insertion order; AddItem returns the new item's position and the
 * indexer casts back to CubeItem.
 */
namespace PivotDataTable {
	using System.Collections;
	using System.Windows.Forms;
	
	internal class FieldItemCollection : CollectionBase {
	
		public FieldItemCollection() : base() {
		}
		public int AddItem(CubeItem value) {
			return List.Add(value);
		}
	
		public CubeItem this[int index] {
			get {
				return (CubeItem)List[index];
			}
		}
	}
}
