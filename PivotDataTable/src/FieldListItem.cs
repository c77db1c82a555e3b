/*
 * Shows one data column's name as a raised, single-line row in the field list, and lets the user
 * drag it onto the pivot control. A press records a small drag box. Moving out of it with the left
 * button held starts a drag, which puts a copying ColumnDropOperation on the parent panel's cube.
 * Later moves report screen positions to the cube's OnDragOver. Releasing the button calls the
 * cube's OnDragDrop. The parent must be a FieldListPanel, because each handler casts Parent to it.
 */
namespace PivotDataTable {
	using System;
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;
	using System.Data;
	
	/// <summary>
	/// Summary description for FieldListItem.
	/// </summary>
	internal class FieldListItem : BorderedControl {
		private IContainer components = null;
		private DataColumn dataColumn = null;
		private static readonly StringFormat textFormat;
		private Rectangle dragBox = Rectangle.Empty;
		private bool isDragging = false;
		private bool isSelected = false;
	
		public FieldListItem() {
			InitializeComponent();
			using(Graphics g = CreateGraphics()) {
				// Height is one line of text in the current font plus 6 pixels, room for the
				// raised border and 2-pixel padding.
				Height = Size.Ceiling(g.MeasureString("X", Font)).Height + 6;
			}
		}
		protected override void Dispose( bool disposing ) {
			if( disposing && components != null ) components.Dispose();
			base.Dispose( disposing );
		}
		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.BorderStyle = BorderStyle.Raised;
			this.DockPadding.Bottom = 2;
			this.DockPadding.Left = 2;
			this.DockPadding.Right = 2;
			this.DockPadding.Top = 2;
			this.Name = "FieldListItem";
			this.Size = new System.Drawing.Size(120, 32);
		}
		#endregion
		
		public System.Data.DataColumn DataColumn {
			get {
				return dataColumn;
			}
			set {
				dataColumn = value;
			}
		}
	
		/// <summary>
		/// One shared format for all items: left aligned, vertically centred, with no wrapping, so
		/// long names are cut off at the edge.
		/// </summary>
		static FieldListItem() {
			textFormat = (StringFormat)StringFormat.GenericDefault.Clone();
			textFormat.Alignment = StringAlignment.Near;
			textFormat.LineAlignment = StringAlignment.Center;
			textFormat.FormatFlags |= StringFormatFlags.NoWrap;
		}
		
		protected override void OnPaint(PaintEventArgs e) {
			base.OnPaint (e);
			// The clip is narrowed so text never draws over the border, then restored. The saved
			// region is disposed once reassigned.
			Region saved = e.Graphics.Clip;
			e.Graphics.IntersectClip(DisplayRectangle);
			e.Graphics.DrawString(DataColumn.ColumnName, Font, Brushes.Black, DisplayRectangle, textFormat);
			e.Graphics.Clip = saved;
			saved.Dispose();
		}
	
		protected override void OnGiveFeedback(GiveFeedbackEventArgs e) {
			e.UseDefaultCursors = false;
			Cursor.Current = PivotImages.MoveFieldCursor;
			base.OnGiveFeedback (e);
		}
		
		/// <summary>
		/// Cancels the drag as soon as the pointer leaves the pivot control's client area, compared
		/// in screen coordinates.
		/// </summary>
		protected override void OnQueryContinueDrag(QueryContinueDragEventArgs e) {
			FieldListPanel pFieldList = (FieldListPanel)Parent;
			PivotDataTableControl p = pFieldList.Cube.PivotControl;
			if(!p.RectangleToScreen(p.ClientRectangle).Contains(Control.MousePosition)) {
				e.Action = DragAction.Cancel;
			}
			base.OnQueryContinueDrag (e);
		}
	
		/// <summary>
		/// Clears the drag state before reporting the drop. The flag passed to OnDragDrop is true
		/// only for a left-button release.
		/// </summary>
		protected override void OnMouseUp(MouseEventArgs e) {
			dragBox = Rectangle.Empty;
			isDragging = false;
			bool drag = false;
			if(e.Button == MouseButtons.Left) {
				drag = true;
			}
			FieldListPanel pFieldList = (FieldListPanel)Parent;
			pFieldList.Cube.OnDragDrop(PointToScreen(new Point(e.X, e.Y)), drag);
			base.OnMouseUp (e);
		}
	
		/// <summary>
		/// A press records the drag box round the press point, which OnMouseMove tests.
		/// </summary>
		protected override void OnMouseDown(MouseEventArgs e) {
			dragBox = PaintHelper.GetDragBox(e.X, e.Y);
			base.OnMouseDown (e);
		}
	
		protected override void OnMouseLeave(EventArgs e) {
			dragBox = Rectangle.Empty;
			isDragging = false;
			base.OnMouseLeave (e);
		}
		
	
		protected override void OnMouseMove(MouseEventArgs e) {
			// A drag starts once, on the first left-button move that leaves the box recorded by
			// OnMouseDown. isDragging stops a second ColumnDropOperation for the same gesture.
			if((e.Button & MouseButtons.Left) == MouseButtons.Left && dragBox != Rectangle.Empty && !dragBox.Contains(e.X, e.Y) && !isDragging) {
				isDragging = true;
				Cursor.Current = PivotImages.MoveFieldCursor;
				FieldListPanel pFieldList = (FieldListPanel)Parent;
				pFieldList.Cube.DragItem = new ColumnDropOperation(pFieldList.Cube, DataColumn, true);
			}
	
			if(isDragging) {
				FieldListPanel pFieldList = (FieldListPanel)Parent;
				pFieldList.Cube.OnDragOver(PointToScreen(new Point(e.X, e.Y)));
			}		
	
			base.OnMouseMove (e);
		}
		public bool IsSelected {
			get {
				return isSelected;
			}
			set {
				if(isSelected != value) {
					isSelected = value;
				}
			}
		}
	}
}
