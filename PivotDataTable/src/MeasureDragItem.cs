namespace PivotDataTable {
	using System;
	
	/// <summary>
	/// A drag of the measures header. Orientation is where they would land: Row or Column moves
	/// them there, Page keeps them as they are, and None removes them. It starts where the
	/// measures are, so a drop without a move changes nothing. Setting another orientation marks
	/// the operation as moved until ClearMoved.
	/// </summary>
	internal class MeasureDragItem : ActionBase {
		private CubeView cube = null;
		private FieldOrientation orientation;
		private bool isMoved = false;
		internal MeasureDragItem(CubeView cube) {
			this.cube = cube;
			orientation = cube.Measures.Count == 1 ? FieldOrientation.Page : cube.Measures.Orientation;
		}
		internal FieldOrientation Orientation {
			get {
				return orientation;
			}
			set {
				if(orientation != value) {
					orientation = value;
					isMoved = true;
				}
			}
		}
		internal bool IsMoved {
			get {
				return isMoved;
			}
		}
		internal void ClearMoved() {
			isMoved = false;
		}
		internal override void Execute() {
			if(Orientation == FieldOrientation.None) {
				cube.Measures.Clear();
			}
			else if(Orientation != FieldOrientation.Page) {
				cube.Measures.Orientation = Orientation;
			}
		}
	}
}
