using System;
using System.Collections;
using System.Data;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace PivotDataTable 
{
	/// <summary>
	/// Specifies a collection of Measure objects
	/// </summary>
	public partial class MeasureCollection : CollectionBase
	{
		private CubeView cube;
		private Rectangle buttonBounds;
		private MouseEventForwarder handler;
		private Rectangle dragBox;
		private FieldOrientation orientation = FieldOrientation.Column;
		private int minWidth = 0;
		private int width = 0;
		private int dataWidth = 0;

		/// <summary>
		/// Creates a new MeasureCollection
		/// </summary>
		/// <param name="cube">The cube to which the collection belongs</param>
		internal MeasureCollection(CubeView cube)
		{
			handler = new MouseEventForwarder(this);
			this.cube = cube;
			Graphics G = cube.CreateGraphics();
			// The default width is fixed here from the "Data" label; later changes to the font or
			// row height do not update DefaultWidth.
			minWidth = width = this.Measure(G);
			G.Dispose();
		}

		/// <summary>
		/// Gets the cube to which this collection belongs
		/// </summary>
		internal CubeView Cube
		{
			get
			{
				return cube;
			}
		}

		/// <summary>
		/// Adds a new Measure to the list
		/// </summary>
		/// <param name="dataColumn">A data column to use for the measure</param>
		/// <param name="aggType">The aggregation type</param>
		/// <returns>The Measure added</returns>
		public Measure Add(DataColumn dataColumn, AggregationType aggType)
		{
			if (PaintHelper.GetEnumIndex(aggType) < 0)
			{
				throw new CubeException(ResourceText.GetErrorMessage("InvalidAggType"));
			}

			// A column from another table is rejected. When Cube.Table is null, any column that
			// belongs to a table also fails this check.
			if (dataColumn.Table != Cube.Table)
			{
				throw new CubeException(ResourceText.GetErrorMessage("DataColumnNotInTable"));
			}

			Measure m = new Measure(Cube, this, dataColumn, aggType);
			// Adding through List raises OnInsertComplete, which inserts the measure into the cell
			// index and updates the total width.
			this.List.Add(m);
			return m;
		}

		/// <summary>
		/// Adds a new Measure to the list
		/// </summary>
		/// <param name="columnName">The name of the data column</param>
		/// <param name="aggType">The aggregation type</param>
		/// <returns>The Measure added</returns>
		public Measure Add(string columnName, AggregationType aggType)
		{
			if (PaintHelper.GetEnumIndex(aggType) < 0)
			{
				throw new CubeException(ResourceText.GetErrorMessage("InvalidAggType"));
			}

			if (Cube.Table == null)
			{
				throw new CubeException(ResourceText.GetErrorMessage("NoDataTable"));
			}

			// The DataColumnCollection indexer returns null for an unknown name rather than
			// throwing, which the next check relies on.
			DataColumn column = Cube.Table.Columns[columnName];
			if (column == null)
			{
				throw new CubeException(ResourceText.GetErrorMessage("DataColumnNotFound"));
			}

			return Add(column, aggType);
		}

		/// <summary>
		/// Adds the measure to the end of the collection
		/// </summary>
		/// <param name="measure">The measure to add</param>
		/// <remarks>This method does not provide the normal argument checking. For internal use only!</remarks>
		internal void AddInternal(Measure measure)
		{
			// This still goes through List, so the insert hooks run, but the aggregation and table
			// checks of Add are skipped.
			this.List.Add(measure);
		}

		/// <summary>
		/// Gets a Measure object in the collection
		/// </summary>
		public Measure this[int index]
		{
			get
			{
				return (Measure)this.InnerList[index];
			}
		}

		internal event CollectionChangeEventHandler CollectionChanged;

		protected override void OnClearComplete()
		{
			// Listeners are told first, before the cell index and widths are updated, so a handler
			// that reads TotalWidth sees the old value.
			if(CollectionChanged != null)
			{
				CollectionChanged(this, new CollectionChangeEventArgs(CollectionChangeAction.Refresh, null));
			}

			// Clearing the cell index keeps it in step with the now empty list, and the total
			// width becomes zero.
			Cube.CellIndex.ResetMeasureValues();
			this.RecalculateTotalWidth();
			base.OnClearComplete ();
		}

		protected override void OnInsertComplete(int index, object value)
		{
			if(CollectionChanged != null)
			{
				CollectionChanged(this, new CollectionChangeEventArgs(CollectionChangeAction.Add, value));
			}
			
			// The cell index is kept in the same order as the list, so measures are matched by
			// position.
			Cube.CellIndex.AddMeasure(index, (Measure)value);
			this.RecalculateTotalWidth();
			base.OnInsertComplete (index, value);
		}

		protected override void OnRemoveComplete(int index, object value)
		{
			if(CollectionChanged != null)
			{
				CollectionChanged(this, new CollectionChangeEventArgs(CollectionChangeAction.Remove, value));
			}

			Cube.CellIndex.RemoveMeasure(index, (Measure)value);
			this.RecalculateTotalWidth();
			base.OnRemoveComplete (index, value);
		}

		/// <summary>
		/// Finds the index of a Measure corresponding to the specified column
		/// </summary>
		/// <param name="dataColumn">A data column</param>
		/// <returns>The index, or -1 if the column is not found</returns>
		internal int IndexOfColumn(DataColumn dataColumn)
		{
			for (int i = 0; i < this.Count; i++)
			{
				if (this[i].DataColumn == dataColumn)
				{
					return i;
				}
			}

			return -1;
		}

		/// <summary>
		/// Gets/Sets the orientation of the measures on the table
		/// </summary>
		/// <remarks>This can only be set to FieldOrientation.Row or FieldOrientation.Column</remarks>
		public FieldOrientation Orientation
		{
			get
			{
				return orientation;
			}
			set
			{
				if (value != FieldOrientation.Row && value != FieldOrientation.Column)
				{
					throw new CubeException(ResourceText.GetErrorMessage("InvalidPosForMeasures"));
				}

				if (orientation != value)
				{
					orientation = value;
					cube.UpdateLayout();
					cube.Invalidate();
				}
			}
		}

		/// <summary>
		/// Computes the minimum amount of space needed to allow for the measures
		/// </summary>
		/// <param name="D">A graphics object</param>
		/// <returns>The width of the Measures</returns>
		internal int Measure(Graphics D)
		{
			// This uses the same row-height margin and padding as Measure.ComputeWidth, applied to
			// the "Data" label instead of a caption.
			int cellMinimum = this.Cube.RowHeight - 4;
			string s = ResourceText.GetString("Data");
			Size labelSize = System.Drawing.Size.Ceiling(D.MeasureString(s, this.Cube.Font));
			return labelSize.Width + 2 + 4 + cellMinimum;
		}

		/// <summary>
		/// Gets the default width
		/// </summary>
		internal int DefaultWidth
		{
			get
			{
				return minWidth;
			}
		}

		/// <summary>
		/// Gets/Sets the current width
		/// </summary>
		internal int CurrentWidth
		{
			get
			{
				return width;
			}
			set
			{
				width = value;
			}
		}

		/// <summary>
		/// Computes the total data width
		/// </summary>
		internal void RecalculateTotalWidth()
		{
			// This local variable shadows the width field; only dataWidth is updated here, never
			// CurrentWidth.
			int width = 0;

			for(int i = 0; i < this.Count; ++i)
			{
				// Only CaptionWidth is summed, without the row-height margin that TotalWidth of
				// each measure adds.
				width += this[i].CaptionWidth;
			}

			dataWidth = width;
		}

		/// <summary>
		/// Gets the total width needed by the data headers
		/// </summary>
		internal int TotalWidth
		{
			get
			{
				return dataWidth;
			}
		}

		/// <summary>
		/// Gets/Sets the bounds of dropdown
		/// </summary>
		internal Rectangle Bounds
		{
			get
			{
				return buttonBounds;
			}
			set
			{
				buttonBounds = value;
			}
		}

		/// <summary>
		/// Gets the bounds of dropdown's button
		/// </summary>
		internal Rectangle DropButtonBounds
		{
			get
			{
				Rectangle boundsCopy = Bounds;
				// After the 2 pixel inset, the drop button is a square as wide as the remaining
				// height, flush with the right edge.
				boundsCopy.Inflate(-2, -2);
				int sizeHeight = boundsCopy.Height;
				return new Rectangle(boundsCopy.Right - sizeHeight, boundsCopy.Top, sizeHeight, sizeHeight);
			}
		}

		/// <summary>
		/// Gets the bounds of the dropdown's content area
		/// </summary>
		internal Rectangle TextBounds
		{
			get
			{
				Rectangle boundsCopy = Bounds;
				boundsCopy.Inflate(-2, -2);
				int sizeHeight = boundsCopy.Height;
				Rectangle rect = new System.Drawing.Rectangle(boundsCopy.Left, boundsCopy.Top, boundsCopy.Width - sizeHeight, boundsCopy.Height);
				// The text area ends where the button starts and is inset one more pixel on each
				// side.
				rect.Inflate(-1, -1);
				return rect;
			}
		}

		/// <summary>
		/// Gets the collection's mouse message handler
		/// </summary>
		internal MouseEventForwarder MouseRelay
		{
			get
			{
				return handler;
			}
		}

		/// <summary>
		/// Called when the mouse is moved over a measure
		/// </summary>
		/// <param name="e">Event args</param>
		internal void OnMouseMove(MouseEventArgs e)
		{
			// A drag starts only while the left button is held and the pointer leaves
			// dragBox. An empty dragBox means no press is being tracked.
			if((e.Button & System.Windows.Forms.MouseButtons.Left) ==
				System.Windows.Forms.MouseButtons.Left && dragBox != Rectangle.Empty &&
				!dragBox.Contains(e.X, e.Y))
			{
				Cursor.Current = PivotImages.MoveFieldCursor;

				// A new drag operation is assigned on every move that passes this test, not just
				// once per press.
				Cube.DragItem = new MeasureDragItem(Cube);
			}
		}

		/// <summary>
		/// Called when a mouse button is pressed over the measures
		/// </summary>
		/// <param name="e">Event args</param>
		internal void OnMouseDown(MouseEventArgs e)
		{
			if (DropButtonBounds.Contains(e.X, e.Y))
			{
				ShowSettings();
				return;
			}

			// The drag box round the press point is what OnMouseMove tests.
			this.dragBox = PaintHelper.GetDragBox(e.X, e.Y);
		}

		/// <summary>
		/// Shows the measure settings just under the header, one page per measure, modal to the
		/// cube. OK applies each remaining page to its measure and removes the measures whose
		/// pages were removed; Cancel changes nothing.
		/// </summary>
		private void ShowSettings()
		{
			using (PopupForm form = new PopupForm())
			{
				TabControl tabs = new TabControl();
				tabs.Dock = DockStyle.Fill;
				// Focus leaving a removed page must not pass through the tabs: Mono's TabControl
				// still points at the removed page then.
				tabs.TabStop = false;
				foreach (Measure measure in this)
				{
					MeasureConfigCtrl config = new MeasureConfigCtrl();
					config.Measure = measure;
					config.Dock = DockStyle.Fill;
					TabPage page = new TabPage(measure.Caption);
					page.Controls.Add(config);
					tabs.TabPages.Add(page);
				}
				Button ok = new Button();
				ok.Text = ResourceText.GetString("OK");
				ok.DialogResult = DialogResult.OK;
				ok.Dock = DockStyle.Bottom;
				Button cancel = new Button();
				cancel.Text = ResourceText.GetString("Cancel");
				cancel.DialogResult = DialogResult.Cancel;
				cancel.Dock = DockStyle.Bottom;
				form.Controls.AddRange(new Control[] { tabs, ok, cancel });
				form.AcceptButton = ok;
				form.CancelButton = cancel;
				form.ClientSize = new Size(240, 200);
				form.Location = Cube.PointToScreen(new Point(Bounds.Left, Bounds.Bottom));

				// The pages are read while the form still stands: a page never shown has not
				// loaded its lists, and its measure stays as it is.
				form.FormClosing += delegate(object sender, FormClosingEventArgs e)
				{
					if (form.DialogResult != DialogResult.OK)
					{
						return;
					}
					ArrayList kept = new ArrayList();
					foreach (TabPage page in tabs.TabPages)
					{
						MeasureConfigCtrl config = (MeasureConfigCtrl)page.Controls[0];
						if (config.Created)
						{
							config.Measure.Aggregation = config.Aggregation;
							config.Measure.NumberFormat = config.Format;
							config.Measure.DecimalPlaces = config.DecimalPlaces;
						}
						kept.Add(config.Measure);
					}
					for (int i = this.Count - 1; i >= 0; i--)
					{
						if (!kept.Contains(this[i]))
						{
							this.RemoveAt(i);
						}
					}
				};
				form.ShowDialog(Cube);
			}
		}

		/// <summary>
		/// Called when the left mouse button is released
		/// </summary>
		/// <param name="e">Event args</param>
		internal void OnMouseUp(MouseEventArgs e)
		{
			// Resetting dragBox on release or leave stops later moves from starting a drag.
			this.dragBox = Rectangle.Empty;
		}

		/// <summary>
		/// Called when the mouse leaves the cube
		/// </summary>
		/// <param name="e">Event args</param>
		internal void OnMouseLeave(EventArgs e)
		{
			this.dragBox = Rectangle.Empty;
		}

		/// <summary>
		/// Draws the measures
		/// </summary>
		/// <param name="G"></param>
		internal void Paint(Graphics G)
		{
			// draw headers
			G.FillRectangle(Brushes.Yellow, Bounds);
			PaintHelper.DrawBorderColor(G,
				Bounds,
				Border3DStyle.Bump,
				this.Cube.BackColor);

			// A single measure shows its own caption; zero or several show the "Data" label.
			if (Count == 1)
			{
				G.DrawString(this[0].Caption,
					this.Cube.Font,
					Brushes.Black,
					TextBounds);
			}
			else
			{
				G.DrawString(ResourceText.GetString("Data"),
					this.Cube.Font,
					Brushes.Black,
					TextBounds);
			}

			ControlPaint.DrawComboButton(G,
				DropButtonBounds,
				ButtonState.Normal);
		}

		/// <summary>
		/// Gets the index corresponding to the specified Measure object
		/// </summary>
		/// <param name="measure">The Measure object</param>
		/// <returns>The index, or -1 if not found</returns>
		public int IndexOf(Measure measure)
		{
			return this.List.IndexOf(measure);
		}

		/// <summary>
		/// Removes all members of the collection
		/// </summary>
		public new void Clear()
		{
			base.Clear();
		}

		/// <summary>
		/// Removes the member at the specified index
		/// </summary>
		/// <param name="index">The index of the member to remove</param>
		public new void RemoveAt(int index)
		{
			base.RemoveAt (index);
		}

		/// <summary>
		/// Gets the number of members in the collection
		/// </summary>
		public new int Count
		{
			get
			{
				return base.Count;
			}
		}

		/// <summary>
		/// Gets the collection's enumerator
		/// </summary>
		/// <returns>An enumerator</returns>
		public new IEnumerator GetEnumerator()
		{
			return base.GetEnumerator();
		}

		/// <summary>
		/// Removes a measure from the list
		/// </summary>
		/// <param name="measure">The measure object to remove</param>
		public void Remove(Measure measure)
		{
			// Removing a measure that is not in the list does nothing and raises no remove hook.
			this.List.Remove(measure);
		}
	}
}
