namespace PivotDataTable {
	using System;
	using System.Collections;
	using System.Windows.Forms;
	
	/// <summary>
	/// Keeps KeyItems sorted so that lookup by key value is a binary search, not a scan.
	/// </summary>
	internal class KeyItemCollection : CollectionBase {
		public KeyItemCollection() : base() {
		}
		public KeyItem AddKey(object value) {
			KeyItem item = new KeyItem(value);
			// The list stays sorted by AscendingComparer. An existing equal key throws CubeException.
			int index = base.InnerList.BinarySearch(value, PaintHelper.AscendingComparer);
			if(index >= 0) {
				throw new CubeException("DuplicateKeyValue");
			}
			// A negative search result is the bitwise complement of the insertion point. For
			// example, -3 gives 2, which keeps the list in order.
			index = ~index;
			base.InnerList.Insert(index, item);
			return item;
		}
		/// <summary>
		/// Returns null rather than throwing when no item has this key.
		/// </summary>
		public KeyItem this[object key] {
			get {
				int index = base.InnerList.BinarySearch(key, PaintHelper.AscendingComparer);
				if(index < 0) {
					return null;
				}
				return (KeyItem)base.InnerList[index];
			}
		}
		public KeyItem this[int index] {
			get {
				return (KeyItem)base.InnerList[index];
			}
		}
	}
}
