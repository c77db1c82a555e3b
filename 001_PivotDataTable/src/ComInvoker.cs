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
		public static object SetProperty(object target, string name, params object[] args) {
			return target.GetType().InvokeMember(name, BindingFlags.SetProperty, null, target, args);
		}
		public static object InvokeMethod(object target, string name, params object[] args) {
			return target.GetType().InvokeMember(name, BindingFlags.InvokeMethod, null, target, args);
		}
	}
}
