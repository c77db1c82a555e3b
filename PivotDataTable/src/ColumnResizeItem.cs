namespace PivotDataTable {
	using System;
	
	/// <summary>
	/// Resizes a data column whose left edge is at left: the column of measure measureIndex, or
	/// every data cell when measureIndex is -1. The new width is CurrentX - left, but never less
	/// than the 5-pixel divider strip it is grabbed by, so it can always be widened again.
	/// </summary>
	internal class ColumnResizeItem : ActionBase {
		private CubeView cube = null;
		private int measureIndex = -1;
		private int left = 0;
		private int currentX = 0;
		internal ColumnResizeItem(CubeView cube, int startX, int measureIndex, int left) {
			this.cube = cube;
			this.currentX = startX;
			this.measureIndex = measureIndex;
			this.left = left;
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
			int width = Math.Max(5, CurrentX - left);
			if(measureIndex == -1) {
				cube.DataCellWidth = width;
			}
			else {
				cube.Measures[measureIndex].CaptionWidth = width;
			}
			cube.UpdateLayout();
		}
	}
}
