/*
 * Wraps one key value with an enabled flag, displaying DBNull as a localized text from the
 * resources.
 */
namespace PivotDataTable {
	using System;
	using System.Windows.Forms;
	using System.Data;
	
	internal class KeyItem {
		private object value = null;
		private bool isEnabled = true;
		public KeyItem(object value) {
			this.value = value;
		}
		public object Value {
			get {
				return value;
			}
		}
		public bool IsEnabled {
			get {
				return isEnabled;
			}
			set {
				if(isEnabled != value) {
					isEnabled = value;
				}
			}
		}
		public override string ToString() {
			if(value == System.DBNull.Value) {
				return ResourceText.GetString("DBNull", new object[0]);
			}
			return value.ToString();
		}
	}
}
