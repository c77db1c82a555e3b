namespace PivotDataTable {
	using System;
	
	/// <summary>
	/// Resizes a data column whose left edge is at left: the column of measure measureIndex, or
	/// every data cell when measureIndex is -1. The new width is CurrentX - left.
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
			if(measureIndex == -1) {
				cube.DataCellWidth = CurrentX - left;
			}
			else {
				cube.Measures[measureIndex].CaptionWidth = CurrentX - left;
			}
			cube.UpdateLayout();
		}
	}
}
