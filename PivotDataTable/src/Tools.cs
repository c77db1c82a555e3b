/*
 * Holds the supporting types of the cube view. These are resource text lookup, a bordered control
 * and the bottom panel built on it, header fields and their collections, and a store of cells with
 * computed measures. A field collection accepts a column only if it belongs to the cube's table
 * and sits in none of the page, row or column areas. Public inserts, removes and clears in a
 * collection then call Cube.RefreshCube. CellStore reaches each cell through nested hashtables,
 * one level per item. In every cell, the MeasureValues at a given index belong to the same
 * measure, so adding, updating or removing a measure by index reaches every cell and then calls
 * Cube.RefreshLayout.
 */
namespace PivotDataTable
{
	using System;
	using System.Resources;
	using System.Collections;
	using System.ComponentModel;
	using System.Data;
	using System.Windows.Forms;
	using System.Drawing;

	/// <summary>
	/// Reads display text from one embedded table and error text from another, formatting it only
	/// when arguments are given.
	/// </summary>
	internal sealed class ResourceText
	{
		private ResourceText()
		{
		}

		private static ResourceManager _rm = new ResourceManager("PivotDataTable.Resources.Strings",System.Reflection.Assembly.GetExecutingAssembly());
		/// <summary>
		/// With no arguments the text is returned as stored, so braces in it are not read as format
		/// items. An unknown name gives null, which is returned as it is.
		/// </summary>
		public static string GetString(string name,params object[] parms) 
		{	
			string msg = _rm.GetString(name);
			if((parms != null) && (parms.Length > 0))
				msg = string.Format(msg,parms);
			return msg;
		}

		private static ResourceManager _errm = new ResourceManager("PivotDataTable.Resources.ErrorMessages",System.Reflection.Assembly.GetExecutingAssembly());
		/// <summary>
		/// Works like GetString but reads the error-message table. CubeFieldCollection and
		/// CellStore pass ErrorKeys names here to build CubeException messages.
		/// </summary>
		public static string GetErrorMessage(string name,params object[] parms) 
		{	
			string msg = _errm.GetString(name);
			if((parms != null) && (parms.Length > 0))
				msg = string.Format(msg,parms);
			return msg;
		}
	}

	internal abstract class ActionBase
	{
		internal abstract void Execute();

		internal ActionBase()
		{
		}
	}

	/// <summary>
	/// Draws a 3D border on chosen sides and keeps a 2-pixel dock padding on each bordered side, so
	/// docked children do not cover the border.
	/// </summary>
	internal class BorderedControl:UserControl
	{
		// Fields
		private System.ComponentModel.Container components = null;
		private BorderStyle borderStyle = BorderStyle.Etched;
		private Border3DSide border3DSide = Border3DSide.All;
		#region Code
		public BorderedControl()
		{
			InitializeComponent();
			// The border follows the edges of ClientRectangle, so a resize has to repaint the
			// whole control.
			SetStyle(ControlStyles.ResizeRedraw, true);
			// The setters call UpdateBorder only when a value changes, so the padding for the
			// default Etched style on all sides is applied here.
			UpdateBorder();
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
			this.Name = "BorderedControl";
			this.Size = new System.Drawing.Size(416, 304);
		}


		protected override void OnPaint(PaintEventArgs e)
		{
			// The border is drawn before the base painting runs.
			if(borderStyle!=BorderStyle.None)
				ControlPaint.DrawBorder3D(e.Graphics, ClientRectangle, PaintHelper.ToBorder3DStyle(borderStyle), border3DSide);

			base.OnPaint (e);
		}


		/// <summary>
		/// Each side flag is tested on its own. Example: Left | Top gives padding 2 on the left and
		/// top and 0 on the right and bottom. Style None clears all four sides, whatever the flags
		/// are.
		/// </summary>
		private void UpdateBorder()
		{
			SuspendLayout();

			if(borderStyle == BorderStyle.None)
				DockPadding.All = 0;
			else
			{
				if((border3DSide & Border3DSide.Left) == Border3DSide.Left)
					DockPadding.Left = 2;
				else
					DockPadding.Left = 0;

				if((border3DSide & Border3DSide.Right) == Border3DSide.Right)
					DockPadding.Right = 2;
				else
					DockPadding.Right = 0;

				if((border3DSide & Border3DSide.Top) == Border3DSide.Top)
					DockPadding.Top = 2;
				else
					DockPadding.Top = 0;

				if((border3DSide & Border3DSide.Bottom) == Border3DSide.Bottom)
					DockPadding.Bottom = 2;
				else
					DockPadding.Bottom = 0;
			}
	
			
			ResumeLayout();
			// The drawn border changes even when the padding does not, so the control is
			// repainted.
			Invalidate();
		}


		#endregion
		[DefaultValue(BorderStyle.Etched)]
		public BorderStyle BorderStyle
		{
			set
			{
				if(borderStyle != value)
				{
					borderStyle = value;
					UpdateBorder();
				}
			}

			get
			{
				return borderStyle;
			}
		}

		[DefaultValue(Border3DSide.All)]
		public Border3DSide BorderSides
		{
			set
			{
				if(border3DSide != value)
				{
					border3DSide = value;
					UpdateBorder();
				}
			}

			get
			{
				return border3DSide;
			}
		}
	}


	/// <summary>
	/// Shows a top-bordered panel whose cube view fills the space left of a splitter and a field
	/// list. Both the splitter and the field list are docked right and start hidden.
	/// </summary>
	internal class BottomPanel : BorderedControl
	{
		// Fields
		private FieldListPanel fieldList;
		private Splitter splitter;
		private CubeView cubeViewInternal;

		private System.ComponentModel.IContainer components = null;

		#region Code
		public BottomPanel()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing)
		{
			if(disposing && (components != null))
				components.Dispose();

			base.Dispose( disposing );
		}

		/// <summary>
		/// Docked controls added later are laid out first, so the field list takes the far right
		/// edge, the splitter sits just left of it, and the cube view fills the rest.
		/// </summary>
		private void InitializeComponent()
		{
			fieldList = new FieldListPanel();
			splitter = new Splitter();
			cubeViewInternal = new CubeView();
			this.SuspendLayout();
			
			// 
			// fieldList
			// 
			
			fieldList.AutoScroll = true;
			fieldList.BorderSides = Border3DSide.Left;
			fieldList.Cube = null;
			fieldList.Dock = System.Windows.Forms.DockStyle.Right;
			fieldList.DockPadding.Left = 2;
			fieldList.Location = new System.Drawing.Point(384, 2);
			fieldList.Name = "fieldList";
			fieldList.Size = new System.Drawing.Size(120, 318);
			fieldList.TabIndex = 0;
			fieldList.Visible = false;
			
			// 
			// splitter
			// 
			
			splitter.Dock = System.Windows.Forms.DockStyle.Right;
			splitter.Location = new System.Drawing.Point(381, 2);
			splitter.Name = "splitter";
			splitter.Size = new System.Drawing.Size(3, 318);
			splitter.TabIndex = 1;
			splitter.TabStop = false;
			splitter.Visible = false;
			
			// 
			// cubeViewInternal
			// 
			
			cubeViewInternal.BorderSides = Border3DSide.Right;
			cubeViewInternal.BorderStyle = BorderStyle.None;
			cubeViewInternal.PivotControl = null;
			cubeViewInternal.Dock = System.Windows.Forms.DockStyle.Fill;
			cubeViewInternal.BorderColor = System.Drawing.Color.Black;
			cubeViewInternal.Location = new System.Drawing.Point(0, 2);
			cubeViewInternal.Name = "cubeViewInternal";
			cubeViewInternal.Size = new System.Drawing.Size(381, 318);
			cubeViewInternal.TabIndex = 2;
			cubeViewInternal.Table = null;

			// 
			// BottomPanel
			// 
			
			this.BorderSides = Border3DSide.Top;
			this.Controls.Add(cubeViewInternal);
			this.Controls.Add(splitter);
			this.Controls.Add(fieldList);
			this.DockPadding.Top = 2;
			this.Name = "BottomPanel";
			this.Size = new System.Drawing.Size(504, 320);
			this.ResumeLayout(false);
		}
		#endregion




		/// <summary>
		/// The splitter and field list start with Visible false. Showing them is left to whoever
		/// holds the panel.
		/// </summary>
		public Splitter Splitter
		{
			get
			{
				return splitter;
			}
		}

		public FieldListPanel FieldList
		{
			get
			{
				return fieldList;
			}
		}

		public CubeView CubeView
		{ 
			get
			{
				return cubeViewInternal;
			}
		}

	}



	/// <summary>
	/// Pairs one measure with the value computed for one cell. The value stays 0 until CellStore
	/// sets it.
	/// </summary>
	internal class MeasureValue
	{
		// Fields
		private Measure measure;
		private double measureValue;

		public MeasureValue(Measure measure)
		{
			this.measure = measure;
		}

		public Measure Measure
		{
			get
			{
				return measure;
			}
		}

		public double Value
		{
			set
			{
				measureValue = value;
			}

			get
			{
				return measureValue;
			}
		}
	}


	internal class MeasureValueCollection: CollectionBase
	{
		#region Code
		public MeasureValueCollection()
		{
		}

		public MeasureValue AddMeasure(Measure measure)
		{
			MeasureValue myMeasure = new MeasureValue(measure);
			InnerList.Add(myMeasure);
			return myMeasure;
		}

		/// <summary>
		/// The index must lie between 0 and Count, or ArrayList throws ArgumentOutOfRangeException.
		/// </summary>
		public MeasureValue InsertMeasure(int index, Measure measure)
		{
			MeasureValue myMeasure = new MeasureValue(measure);
			InnerList.Insert(index,myMeasure);
			return myMeasure;
		}

	
		#endregion

		public MeasureValue this[int index]
		{
			get
			{
				return (MeasureValue)InnerList[index];
			}
		}
	}


	/// <summary>
	/// Holds the source rows that fall into one combination of cube items and the measure values
	/// computed from those rows.
	/// </summary>
	internal class CubeCell 
	{
		private DataRowCollection innerRows = new DataRowCollection();
		private MeasureValueCollection measures = new MeasureValueCollection();

		public CubeCell()
		{
		}

		public DataRowCollection Rows
		{
			get
			{ 
				return innerRows;
			}
		}

		public MeasureValueCollection MeasureValues
		{
			get
			{ 
				return measures;
			}
		}
	}


	internal class DataRowCollection: CollectionBase
	{
		public DataRowCollection()
		{
		}

		/// <summary>
		/// Setting the capacity ahead avoids regrowing the list while rows are added.
		/// </summary>
		public DataRowCollection(int initialCapacity)
		{
			InnerList.Capacity = initialCapacity;
		}

		public int Add(System.Data.DataRow row)
		{
			return InnerList.Add(row);
		}

		public DataRow this[int index]
		{
			get
			{
				return (DataRow)InnerList[index];
			}
		}
	}


	/// <summary>
	/// Thrown with localized ErrorKeys text when a field or aggregation request is invalid.
	/// </summary>
	public class CubeException : ApplicationException
	{
		public CubeException(string message):base(message)
		{
		}
	}


	/// <summary>
	/// Passes each mouse event straight to the field it was created for.
	/// </summary>
	internal class CubeFieldMouseHandler : IMouseHandler
	{
		private CubeField field;
		public CubeFieldMouseHandler(CubeField field)
		{
			this.field = field;
		}

		public void MouseDown(MouseEventArgs e)
		{
			field.OnMouseDown(e);
		}
		public void MouseMove(MouseEventArgs e)
		{
			field.OnMouseMove(e);
		}
		public void MouseLeave(EventArgs e)
		{
			field.OnMouseLeave(e);
		}
		public void MouseUp(MouseEventArgs e)
		{
			field.OnMouseUp(e);
		}
	}


	/// <summary>
	/// A table column placed in a layout area. It keeps its keys, members, sort direction, widths
	/// and on-screen rectangle, and it paints its own header and starts drags and the field
	/// chooser.
	/// </summary>
	public class CubeField
	{
		// Fields
		private PivotLayout dimension;
		private DataColumn dataColumn;
		private int position = 0;
		private KeyItemCollection keys = new KeyItemCollection();
		private FieldItemCollection members = new FieldItemCollection();

		private bool ascending = true;
		private int naturalWidth = 0;
		private int width = 0;
		private Rectangle cellRectangle;
		private CubeFieldMouseHandler cubeFieldMouseHandler;
		private Rectangle dragRect = Rectangle.Empty;

		/// <summary>
		/// Measuring reads Cube, which is Dimension.Cube, so a non-null column needs a dimension
		/// that already has a cube. A null column skips measuring and leaves both widths at 0.
		/// </summary>
		internal CubeField(PivotLayout dimension, System.Data.DataColumn dataColumn)
		{
			cubeFieldMouseHandler = new CubeFieldMouseHandler(this);
			this.dimension = dimension;
			this.dataColumn = dataColumn;
			if(dataColumn != null)
			{
				using(Graphics gr = Cube.CreateGraphics())
				{
					this.width = naturalWidth = this.Measure(gr);
				}
			}
		}

		internal PivotLayout Dimension
		{
			set
			{
				dimension = value;
			}

			get
			{
				return dimension;
			}
		}

		internal CubeView Cube
		{
			get
			{
				return Dimension.Cube;
			}
		}

		public DataColumn DataColumn
		{
			get
			{
				return dataColumn;
			}
		}

		internal int Position
		{
			get
			{
				return position;
			}
			set
			{
				position = value;
			}
		}

		internal KeyItemCollection Keys
		{
			get
			{
				return keys;
			}
		}

		internal FieldItemCollection Members
		{
			get
			{
				return members;
			}
		}

		public bool Ascending
		{
			set
			{
				// A page field's values are never laid out in the grid, so it has no sort to
				// change.
				if(ascending != value && Cube.PageFields.IndexOf(this) < 0)
				{
					ascending = value;
					// Reverses the SubItems of every member of the field just before this one
					// (Position - 1). The layout is then rebuilt from that new order.
					CubeField prevField = Dimension.GetFieldAt(this.Position-1);
					for(int i=0;i<prevField.Members.Count;i++)
					{
						prevField.Members[i].SubItems.Reverse();
					}

					Dimension.RebuildLayout();
					Cube.UpdateLayout();
				}
			}

			get
			{
				return ascending;
			}
		}

		/// <summary>
		/// The width is the column name's text width rounded up, plus 6, plus RowHeight - 4.
		/// Example: text 50.3 px with RowHeight 20 gives 51 + 6 + 16 = 73. RowHeight - 4 matches
		/// the drop button's side when the header is RowHeight tall.
		/// </summary>
		internal int Measure(Graphics D)
		{
			int gutter = Cube.RowHeight-4;
			return Size.Ceiling(D.MeasureString(this.DataColumn.ColumnName, Cube.Font)).Width + 2 +4 + gutter;
		}

		/// <summary>
		/// This is the width measured at creation. Width can be changed later, but MinWidth never
		/// changes.
		/// </summary>
		internal int MinWidth
		{
			get
			{
				return naturalWidth;
			}
		}

		internal int Width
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

		internal Rectangle Bounds
		{
			get
			{
				return cellRectangle;
			}

			set
			{
				cellRectangle = value;
			}
		}

		/// <summary>
		/// Forms a square at the right end of Bounds, inset by 2. Example: Bounds (0,0,100,20) is
		/// inset to (2,2,96,16), which gives a button at (82,2,16,16).
		/// </summary>
		internal Rectangle DropButtonBounds
		{
			get
			{
				Rectangle rect = Bounds;
				rect.Inflate(-2,-2);
				int side = rect.Height;
				return new Rectangle(rect.Right-side,rect.Top,side,side);
			}
		}

		/// <summary>
		/// Takes the inset area left of the drop button and shrinks it by 1 more. With Bounds
		/// (0,0,100,20) this gives (2,2,80,16) and then (3,3,78,14).
		/// </summary>
		internal Rectangle TextBounds
		{
			get
			{
				Rectangle rect = Bounds;
				rect.Inflate(-2,-2);
				int side = rect.Height;
                                Rectangle r = new Rectangle(rect.Left, rect.Top, rect.Width-side, rect.Height);
                                r.Inflate(-1,-1);
				return r;
			}
		}


		internal void Paint(Graphics D)
		{
			PaintHelper.DrawBorderColor(D,Bounds,Border3DStyle.Bump, Cube.BackColor);

			ControlPaint.DrawComboButton(D, DropButtonBounds, ButtonState.Normal);
			D.DrawString(DataColumn.ColumnName, Cube.Font, Brushes.Black, TextBounds);
		}

		internal CubeFieldMouseHandler MouseHandler
		{
			get
			{
				return cubeFieldMouseHandler;

			}
		}




		/// <summary>
		/// A press on the drop button opens the field chooser just under the header, modal to
		/// the cube. Any other press records the drag box round the press point, which
		/// OnMouseMove tests.
		/// </summary>
		internal void OnMouseDown(MouseEventArgs e)
		{
			if(DropButtonBounds.Contains(e.X, e.Y))
			{
				using(FieldChooser chooser = new FieldChooser())
				{
					chooser.TargetField = this;
					chooser.Location = Cube.PointToScreen(new Point(Bounds.Left, Bounds.Bottom));
					chooser.ShowDialog(Cube);
				}
				return;
			}
			dragRect = PaintHelper.GetDragBox(e.X, e.Y);
		}

		internal void OnMouseLeave(System.EventArgs e)
		{
			dragRect = Rectangle.Empty;
		}

		internal void OnMouseUp(MouseEventArgs e)
		{
			dragRect = Rectangle.Empty;
		}

		internal void OnMouseMove(MouseEventArgs e)
		{
			// A drag starts only while the left button is held and the pointer has left the box
			// recorded on press. Mouse up or leave empties that box.
			if(((e.Button & MouseButtons.Left) == MouseButtons.Left) && (dragRect!=Rectangle.Empty) && (!dragRect.Contains(e.X,e.Y)))
			{
				Cursor.Current = PivotImages.MoveFieldCursor;
				ColumnDropOperation moveField = new ColumnDropOperation(Cube,DataColumn, false);
				Cube.DragItem = moveField;
			}
			// For row fields, a 2-pixel strip at the right edge of the header only changes the
			// cursor to the resize cursor.
			if(Cube.RowFields.IndexOf(this)>=0)
			{
				Rectangle r = new Rectangle(Bounds.Right-2, Bounds.Top, 2, Bounds.Height);
				if(r.Contains(e.X,e.Y))
				{
					Cursor.Current = System.Windows.Forms.Cursors.SizeWE;

				}
			}			
		}

		/// <summary>
		/// Marks every member as expanded, then rebuilds this layout and the cube view's layout.
		/// </summary>
		public void Expand()
		{
			for(int i=0;i<Members.Count;i++)
			{
				Members[i].IsExpanded = true;
			}
			Dimension.RebuildLayout();
			Cube.UpdateLayout();
		}

		public void Collapse()
		{
			for(int i=0;i<Members.Count;i++)
			{
				Members[i].IsExpanded = false;
			}
			Dimension.RebuildLayout();
			Cube.UpdateLayout();
		}
	}


	/// <summary>
	/// Holds the fields of one layout area. Changes made through List raise CollectionChanged and
	/// refresh the cube, while changes made through InnerList do neither.
	/// </summary>
	public class CubeFieldCollection : CollectionBase
	{	
		#region Code
		private PivotLayout dimension;
		private System.ComponentModel.CollectionChangeEventHandler collectionChanged;
		private bool visible = true; 
		
		internal CubeFieldCollection(PivotLayout dimension)
		{
			this.dimension = dimension;
		}	
		
		internal PivotLayout Dimension
		{
			get
			{
				return dimension;
			}
		}

		internal CubeView Cube
		{
			get
			{
				return Dimension.Cube;
			}
		}

		/// <summary>
		/// Unlike Add, this does no table or duplicate check.
		/// </summary>
		internal CubeField Insert(int index, System.Data.DataColumn dataColumn)
		{
			CubeField field = new CubeField(Dimension,dataColumn);
			List.Insert(index,field);
			return field;
		}

		/// <summary>
		/// Rejects a column from another table, or one already placed as a page, row or column
		/// field. Example: adding a column that is already in RowFields throws with the
		/// DataColumnInRowFields message.
		/// </summary>
		public CubeField Add(System.Data.DataColumn dataColumn)
		{
			if(dataColumn.Table != Cube.Table)
				throw new CubeException(ResourceText.GetErrorMessage(ErrorKeys.DataColumnNotInTable));
			
			// Check consistency between the collection's owner (dimension) and the other dimensions
			for(int i=0;i<Cube.PageFields.Count;i++)
			{
				if(dataColumn == Cube.PageFields[i].DataColumn)
					throw new CubeException(ResourceText.GetErrorMessage(ErrorKeys.DataColumnInPageFields));
			}

			for(int i=0;i<Cube.RowFields.Count;i++)
			{
				if(dataColumn == Cube.RowFields[i].DataColumn)
					throw new CubeException(ResourceText.GetErrorMessage(ErrorKeys.DataColumnInRowFields));
			}

			for(int i=0;i<Cube.ColumnFields.Count;i++)
			{
				if(dataColumn == Cube.ColumnFields[i].DataColumn)
					throw new CubeException(ResourceText.GetErrorMessage(ErrorKeys.DataColumnInColumnFields));
			}

			CubeField f = new CubeField(Dimension,dataColumn);
			List.Add(f);
			return f;
		}

		/// <summary>
		/// Throws NoDataTable if the cube has no table yet. The column indexer returns null for an
		/// unknown name, which leads to DataColumnNotFound.
		/// </summary>
		public CubeField Add(string columnName)
		{
			if(Cube.Table == null)
				throw new CubeException(ResourceText.GetErrorMessage(ErrorKeys.NoDataTable));
			
			DataColumn dataColumn;
			dataColumn = Cube.Table.Columns[columnName];
			
			if(dataColumn == null)
				throw new CubeException(ResourceText.GetErrorMessage(ErrorKeys.DataColumnNotFound));

			CubeField f = Add(dataColumn);
			return f;
		}


		/// <summary>
		/// Goes through List, so the change event fires and the cube refreshes. The field's
		/// Dimension is left unchanged.
		/// </summary>
		internal void AddFieldInternal(CubeField field)
		{
			List.Add(field);
		}

		/// <summary>
		/// Goes through InnerList, so no event fires and no refresh happens.
		/// </summary>
		internal void AddFieldToList(CubeField field)
		{
			InnerList.Add(field);
		}

		/// <summary>
		/// The Dimension is reset first, so the field's Cube resolves through its new owner when
		/// the insert hooks run.
		/// </summary>
		internal void InsertFieldInternal(int index, CubeField field)
		{
			field.Dimension = Dimension;
			List.Insert(index, field);
		}

		/// <summary>
		/// Empties the list without an event or a refresh, unlike Clear.
		/// </summary>
		internal void ClearFields()
		{
			InnerList.Clear();
		}
		
		#endregion

		public CubeField this[int index]
		{
			get
			{
				return (CubeField)InnerList[index];
			}
		}

		#region Code
		internal event System.ComponentModel.CollectionChangeEventHandler CollectionChanged
		{
			add
			{
				collectionChanged += value;
			}

			remove
			{
				collectionChanged -= value;
			}
		}
		
		/// <summary>
		/// A clear is reported as Refresh with a null element, since there is no single item to
		/// report.
		/// </summary>
		protected override void OnClearComplete()
		{
			if(collectionChanged != null)
				collectionChanged(this, new System.ComponentModel.CollectionChangeEventArgs(System.ComponentModel.CollectionChangeAction.Refresh,null));
			Cube.RefreshCube();

			base.OnClearComplete ();
		}

		protected override void OnInsertComplete(int index, object value)
		{			
			if(collectionChanged != null)
				collectionChanged(this, new System.ComponentModel.CollectionChangeEventArgs(System.ComponentModel.CollectionChangeAction.Add,value));
			Cube.RefreshCube();

			base.OnInsertComplete(index, value);
		}

		protected override void OnRemoveComplete(int index, object value)
		{
			if(collectionChanged != null)
				collectionChanged(this, new System.ComponentModel.CollectionChangeEventArgs(System.ComponentModel.CollectionChangeAction.Remove,value));
			Cube.RefreshCube();

			base.OnRemoveComplete (index, value);
		}

		/// <summary>
		/// Compares columns by reference and returns the first match, or -1 if there is none.
		/// </summary>
		internal int IndexOfDataColumn(System.Data.DataColumn dataColumn)
		{
		    for(int i=0; i<Count;i++)
                {
                   if(this[i].DataColumn == dataColumn)
                   return i;
               }
               return -1;
		}

		/// <summary>
		/// Only a real change triggers UpdateLayout.
		/// </summary>
		internal bool Visible
		{
			get
			{
				return visible;
			}
			set
			{
				if(visible != value)
				{
					visible = value;
					Cube.UpdateLayout();
				}
			}
		}

		#endregion
		#region Custom Code
		/// <summary>
		/// Clear and RemoveAt pass through to CollectionBase, so the complete hooks fire the event
		/// and refresh the cube.
		/// </summary>
		public void Clear()
		{
			base.Clear();
		}

		public void RemoveAt(int index)
		{
			base.RemoveAt(index);
		}

		public int Count
		{
			get
			{
				return this.InnerList.Count;
			}
		}
    
		public System.Collections.IEnumerator GetEnumerator()
		{
			return this.InnerList.GetEnumerator();
		}

		/// <summary>
		/// Returns -1 for a field that is not in the list. Remove also goes through List, so
		/// OnRemoveComplete runs.
		/// </summary>
		public int IndexOf(CubeField field)
		{
			return this.List.IndexOf(field);
		}
    
		public void Remove(CubeField field)
		{
			this.List.Remove(field);
		}
		#endregion

	}


	/// <summary>
	/// Maps an ordered list of cube items to a cell through nested hashtables, one level for each
	/// item but the last. A given path must always be used with the same number of items. Otherwise
	/// a CubeCell is found where a Hashtable is expected, and the cast throws.
	/// </summary>
	internal class CellStore
	{
		private CubeView host;
		private Hashtable table = new Hashtable();

		public CellStore(CubeView cube)
		{
			this.host = cube;
		}

		public CubeView Cube
		{
			get
			{
				return host;
			}
		}

		/// <summary>
		/// Only reads and never creates anything. It returns null for an empty list or at the first
		/// missing level. Example: for (a,b,c) it looks up table[a], then that[b], then the cell at
		/// [c].
		/// </summary>
		public CubeCell this[params CubeItem[] items]
		{
			get
			{
				if(items.Length == 0)	// Default node
					return null;

				Hashtable hashTable = table;
				int curIndex ; 
				for(curIndex = 0; curIndex < items.Length-1; curIndex++) 
				{
					Hashtable h = (Hashtable)hashTable[items[curIndex]];
					if(h == null)
						return null;
					hashTable = h;
				}
				return (CubeCell)hashTable[items[items.Length-1]];
			}
		}


		/// <summary>
		/// Creates any missing levels and the cell itself. A new cell starts with no rows and no
		/// measure values.
		/// </summary>
		public CubeCell GetOrCreateCell(params CubeItem[] items)
		{
			if(items.Length == 0)	// Default node
				return null;

			Hashtable hashTable = table;
			int curIndex ; 
			for(curIndex = 0; curIndex < items.Length-1; curIndex++) 
			{
				Hashtable h = (Hashtable)hashTable[items[curIndex]];
				if(h == null)
				{
					h = new Hashtable();
					hashTable.Add(items[curIndex], h);
				}
				hashTable = h;
			}
			CubeCell cell = (CubeCell)hashTable[items[items.Length-1]];
			if(cell == null)
			{
				cell = new CubeCell();
				hashTable.Add(items[items.Length-1], cell);
			}                   
			return cell;
		}



		public void ClearCells()
		{
			table.Clear();
		}

		private double CalculateMeasureValue(CubeCell cell, MeasureValue measure)
		{
			if(measure.Measure.Aggregation == AggregationType.Average || measure.Measure.Aggregation == AggregationType.Total)
			{
				double sum = 0;
				int count = 0;
				foreach(System.Data.DataRow row in cell.Rows)
				{
					// A null value is left out, here and from Maximum and Minimum.
					if(row.IsNull(measure.Measure.DataColumn))
						continue;
					sum += Convert.ToDouble(row[measure.Measure.DataColumn]);
					count++;
				}
				// With no values, Total is 0. Average is 0/0, which gives NaN in double arithmetic
				// rather than throwing.
				if(measure.Measure.Aggregation == AggregationType.Total)
					return sum;
				else	// Average
					return sum/count;
			}
			if(measure.Measure.Aggregation == AggregationType.Count)
			{
				return cell.Rows.Count;

			}
			if(measure.Measure.Aggregation == AggregationType.Maximum)
			{
				double max = double.MinValue;
				foreach(System.Data.DataRow row in cell.Rows)
				{
					if(!row.IsNull(measure.Measure.DataColumn))
						max = Math.Max(max,Convert.ToDouble(row[measure.Measure.DataColumn]));
				}
				return max;
			}
			if(measure.Measure.Aggregation == AggregationType.Minimum)
			{
				double min = double.MaxValue;
				foreach(System.Data.DataRow row in cell.Rows)
				{
					if(!row.IsNull(measure.Measure.DataColumn))
						min = Math.Min(min,Convert.ToDouble(row[measure.Measure.DataColumn]));
				}
				return min;
			}
			
			if(measure.Measure.Aggregation == AggregationType.DistinctCount)
			{
				// Creates an hashtable with all the observed aggregated values and counts the items
				Hashtable tempHashTable = new Hashtable();
				foreach(System.Data.DataRow row in cell.Rows)
				{
					// Trick to avoid value duplication into the hashtable 
					tempHashTable[row[measure.Measure.DataColumn]] = null;
				}
				return tempHashTable.Count;
			}
			// Any aggregation not handled above ends here.
			throw new CubeException(ResourceText.GetErrorMessage(ErrorKeys.InvalidAggType));
		}

		/// <summary>
		/// Walks every level and recomputes each existing measure value in place. The set and order
		/// of measures stay the same.
		/// </summary>
		private void RecursiveRecalc(Hashtable hashTable)
		{
			foreach(object entry in hashTable.Values)
			{
				if(entry is System.Collections.Hashtable)
				{
					RecursiveRecalc((Hashtable)entry);
				}
				else if(entry is CubeCell)
				{
					CubeCell cell = (CubeCell)entry;
					for(int i=0;i<cell.MeasureValues.Count;i++)
					{
						MeasureValue m = cell.MeasureValues[i];
						m.Value = CalculateMeasureValue(cell,m);
					}
				}
			}
		}

		/// <summary>
		/// Unlike the other public operations here, this does not refresh the cube's layout.
		/// </summary>
		public void Recalculate()
		{
			RecursiveRecalc(table);
		}

		private void RecursiveClearCachedTable(Hashtable hashTable)
		{
			foreach(object entry in hashTable.Values)
			{
				if(entry is System.Collections.Hashtable)
				{
					RecursiveClearCachedTable((Hashtable)entry);
				}
				else if(entry is CubeCell)
				{
					CubeCell cell = (CubeCell)entry;
					cell.MeasureValues.Clear();
				}					
			}
		}

	
		/// <summary>
		/// Empties every cell's MeasureValues but keeps the cells and their rows, then refreshes
		/// the layout.
		/// </summary>
		public void ResetMeasureValues()
		{
			RecursiveClearCachedTable(table);
			Cube.RefreshLayout();
		}


		/// <summary>
		/// The new MeasureValue goes in at the same index in every cell, which keeps
		/// MeasureValues[i] aligned with the same measure across cell. Its value is computed at
		/// once from the cell's rows.
		/// </summary>
		private void RecursiveInsertNewMeasureColumn(Hashtable hashTable, int index, Measure measure)
		{
			foreach(object entry in hashTable.Values)
			{
				if(entry is System.Collections.Hashtable)
				{
					RecursiveInsertNewMeasureColumn((Hashtable)entry, index, measure);
				}
				else if(entry is CubeCell)
				{
					CubeCell cell = (CubeCell)entry;
					MeasureValue myMeasure = cell.MeasureValues.InsertMeasure(index, measure);
					myMeasure.Value = CalculateMeasureValue(cell,myMeasure);
				}					
			}
		}

		/// <summary>
		/// Recomputes only the value at the given index, which must exist in every cell.
		/// </summary>
		private void RecursiveRecalcMeasureColumn(Hashtable hashTable, int index, Measure measure)
		{
			foreach(object entry in hashTable.Values)
			{
				if(entry is System.Collections.Hashtable)
				{
					RecursiveRecalcMeasureColumn((Hashtable)entry, index, measure);
				}
				else if(entry is CubeCell)
				{
					CubeCell cell = (CubeCell)entry;
					MeasureValue myMeasure = cell.MeasureValues[index];
					myMeasure.Value = CalculateMeasureValue(cell,myMeasure);                
				}					
		}
		}
		

		public void UpdateMeasure(int index, Measure measure)
		{
			RecursiveRecalcMeasureColumn(table, index, measure);
			Cube.RefreshLayout();
		}

		/// <summary>
		/// Reaches only the cells that exist now. The index must lie between 0 and each cell's
		/// Count.
		/// </summary>
		public void AddMeasure(int index, Measure measure)
		{
			RecursiveInsertNewMeasureColumn(table, index, measure);
			Cube.RefreshLayout();
		}



		/// <summary>
		/// RemoveAt shifts the later measures down by one in every cell, so they stay aligned
		/// across cells. An index that is out of range throws ArgumentOutOfRangeException.
		/// </summary>
		private void RecursiveRemoveMeasureColumn(Hashtable hashTable, int index, Measure measure)
		{
			foreach(object entry in hashTable.Values)
			{
				if(entry is System.Collections.Hashtable)
				{
					RecursiveRemoveMeasureColumn((Hashtable)entry, index, measure);
				}
				else if(entry is CubeCell)
				{
					CubeCell cell = (CubeCell)entry;
					cell.MeasureValues.RemoveAt(index);					               
				}					
			}
		}

		public void RemoveMeasure(int index, Measure measure)
		{
			RecursiveRemoveMeasureColumn(table, index, measure);
			Cube.RefreshLayout();
		}




	}
}
