/*
 * Records and applies one drag-and-drop of a data column onto the pivot layout. The drag code sets
 * the target collection, the insert index and the measure flag while the pointer moves. Each
 * setter marks the operation dirty only when its value really changes. Execute then adds the
 * column as a measure, moves an existing field between or within collections, removes it when
 * there is no target, or inserts a new field. Multi-step moves run between SuspendConfig and
 * ResumeConfig.
 */
namespace PivotDataTable {
	using System;
	using System.Windows.Forms;
	using System.Data;
	
	internal class ColumnDropOperation : ActionBase {
		private CubeView cube = null;
		private DataColumn dataColumn = null;
		/// <summary>
		/// When true, a column dropped as a measure keeps its existing row, column or page field
		/// instead of being moved out of it.
		/// </summary>
		private bool isCopy = false;
		/// <summary>
		/// Set by every setter that changes a value and cleared only by ClearDirty, so callers can
		/// tell whether the drop target changed since they last looked.
		/// </summary>
		private bool isDirty = false;
		
		/// <summary>
		/// Collection the field is dropped into; null means the drop removes the field from its
		/// current collection.
		/// </summary>
		private CubeFieldCollection targetFields = null;
		private int targetIndex = 0;
		private bool isReordering = false;
		private bool isActive = true;
		private bool isMeasure = false;
		internal ColumnDropOperation(CubeView cube, DataColumn dataColumn, bool isCopy) {
			this.cube = cube;
			this.dataColumn = dataColumn;
			this.isCopy = isCopy;
		}
		internal CubeView Cube {
			get {
				return cube;
			}
		}
		internal DataColumn DataColumn {
			get {
				return dataColumn;
			}
		}
		internal bool IsCopy {
			get {
				return isCopy;
			}
		}
		internal bool IsDirty {
			get {
				return isDirty;
			}
		}
		internal void ClearDirty() {
			isDirty = false;
		}
		internal CubeFieldCollection TargetFields {
			get {
				return targetFields;
			}
			set {
				if(targetFields != value) {
					targetFields = value;
					isDirty = true;
				}
			}
		}
		internal int TargetIndex {
			get {
				return targetIndex;
			}
			set {
				if(targetIndex != value) {
					isDirty = true;
					targetIndex = value;
				}
			}
		}
		internal bool IsReordering {
			get {
				return isReordering;
			}
			set {
				if(isReordering != value) {
					isDirty = true;
					isReordering = value;
				}
			}
		}
		internal bool IsActive {
			get {
				return isActive;
			}
			set {
				if(isActive != value) {
					isDirty = true;
					isActive = value;
				}
			}
		}
		
		internal bool IsMeasure {
			get {
				return isMeasure;
			}
			set {
				if(isMeasure != value) {
					isDirty = true;
					isMeasure = value;
				}
			}
		}
		/// <summary>
		/// Applies the drop. A measure drop adds the column only if it is not already a measure,
		/// using Total for numeric types and Count otherwise. A field drop finds the column's
		/// current collection and index first and branches on that.
		/// </summary>
		internal override void Execute() {
			CubeFieldCollection fromCollection = null;
			int index = 0;
			if(IsMeasure) {
				if(Cube.Measures.IndexOfColumn(DataColumn) < 0) {
					if(PaintHelper.IsNumericType(DataColumn.DataType)) {
						Cube.Measures.Add(DataColumn, AggregationType.Total);
					}
					else {
						Cube.Measures.Add(DataColumn, AggregationType.Count);
					}
					// A move rather than a copy also takes the column out of whichever field
					// collection held it.
					if(!IsCopy) {
						Cube.FindFieldByColumn(DataColumn, out fromCollection, out index);
						if(fromCollection != null) {
							fromCollection.RemoveAt(index);
						}
					}
				}
			}
			else {
				Cube.FindFieldByColumn(DataColumn, out fromCollection, out index);
				if(fromCollection != null) {
					// No target means the field was dragged off the layout, so it is only removed.
					if(TargetFields == null) {
						fromCollection.RemoveAt(index);
					}
					else {
						if(fromCollection != TargetFields) {
							// The field is read before any change, while index still points at it.
							CubeField field = fromCollection[index];
	
							Cube.SuspendConfig();
								TargetFields.InsertFieldInternal(TargetIndex, field);
								fromCollection.RemoveAt(index);
							Cube.ResumeConfig();
						}
						else {
							if(index != TargetIndex) {
								// Dropping just after itself leaves the order unchanged, so
								// nothing is done.
								if(index + 1== TargetIndex) {
									return;
								}
								// Inserting after the source leaves index valid for the removal.
								// Example: A B C D, drag A (0) to 2: insert gives A B A C D,
								// removing 0 gives B A C D.
								if(index < TargetIndex) {
									CubeField field = fromCollection[index];
							
									Cube.SuspendConfig();
										TargetFields.InsertFieldInternal(TargetIndex, field);
										fromCollection.RemoveAt(index);
									Cube.ResumeConfig();								
								}
								else {
									CubeField field = fromCollection[index];
							
									Cube.SuspendConfig();
										fromCollection.RemoveAt(index);
										TargetFields.InsertFieldInternal(TargetIndex, field);
									Cube.ResumeConfig();
								}				
							}
						}
					}
				}
				else {
					// A column that is not yet a field becomes a new field at the target index. If
					// there is no target, nothing happens.
					if(TargetFields != null) {
						TargetFields.Insert(TargetIndex, DataColumn);
					}
				}
			}
		}
	}
}
