namespace PivotDataTable {
	using System;
	using System.Reflection;
	
	/// <summary>
	/// Late-bound calls on COM automation objects.
	/// </summary>
	internal sealed class ComInvoker {
		private ComInvoker() {
		}
		public static object GetProperty(object target, string name, params object[] args) {
			return target.GetType().InvokeMember(name, BindingFlags.GetProperty, null, target, args);
		}
		/// <summary>
		/// Assigns value; any further arguments are the property's own. A late-bound put takes
		/// those first and the assigned value last.
		/// </summary>
		public static object SetProperty(object target, string name, object value, params object[] args) {
			object[] all = new object[args.Length + 1];
			args.CopyTo(all, 0);
			all[args.Length] = value;
			return target.GetType().InvokeMember(name, BindingFlags.SetProperty, null, target, all);
		}
		public static object InvokeMethod(object target, string name, params object[] args) {
			return target.GetType().InvokeMember(name, BindingFlags.InvokeMethod, null, target, args);
		}
	}
}
