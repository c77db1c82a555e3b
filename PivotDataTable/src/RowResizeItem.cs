namespace PivotDataTable {
	using System;
	
	/// <summary>
	/// Resizes a row field, or the measures header when Field is null, by the distance the
	/// pointer moved from StartX to CurrentX. Neither gets narrower than its natural width.
	/// </summary>
	internal class RowResizeItem : ActionBase {
		private CubeView cube = null;
		private CubeField field = null;
		private int startX = 0;
		private int currentX = 0;
		internal RowResizeItem(CubeView cube) {
			this.cube = cube;
		}
		internal CubeField Field {
			get {
				return field;
			}
			set {
				field = value;
			}
		}
		internal int StartX {
			get {
				return startX;
			}
			set {
				startX = value;
				currentX = value;
			}
		}
		internal int CurrentX {
			get {
				return currentX;
			}
			set {
				currentX = value;
			}
		}
		internal override void Execute() {
			int delta = CurrentX - StartX;
			if(field != null) {
				field.Width = Math.Max(field.MinWidth, field.Width + delta);
			}
			else {
				cube.Measures.CurrentWidth = Math.Max(cube.Measures.DefaultWidth, cube.Measures.CurrentWidth + delta);
			}
			cube.UpdateLayout();
		}
	}
}
