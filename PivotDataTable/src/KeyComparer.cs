namespace PivotDataTable {
	using System;
	using System.Collections;
	
	/// <summary>
	/// Orders list entries (a CubeItem by its key's value, or a KeyItem by its value) against a
	/// searched key (a KeyItem or a raw column value), in ascending or descending order. DBNull
	/// sorts before every other value.
	/// </summary>
	internal class KeyComparer : IComparer {
		private bool ascending = true;
		public KeyComparer(bool ascending) {
			this.ascending = ascending;
		}
		private static object GetValue(object o) {
			if(o is CubeItem) {
				return ((CubeItem)o).Key.Value;
			}
			if(o is KeyItem) {
				return ((KeyItem)o).Value;
			}
			return o;
		}
		public int Compare(object x, object y) {
			object a = GetValue(x);
			object b = GetValue(y);
			int result;
			if(a == DBNull.Value || b == DBNull.Value) {
				result = (a == DBNull.Value ? 0 : 1) - (b == DBNull.Value ? 0 : 1);
			}
			else {
				result = Comparer.Default.Compare(a, b);
			}
			return ascending ? result : -result;
		}
	}
}
