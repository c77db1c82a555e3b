/*
 * Lists every column of the cube's table as a FieldListItem and shows in bold the columns already
 * used as a row, column or page field or as a measure. Assigning Cube moves the CollectionChanged
 * handlers from the old cube's four collections to the new one's, so any change there re-runs the
 * font update. RebuildItems recreates all items from the table. UpdateItemFonts only restyles the
 * existing items.
 */
namespace PivotDataTable {
	using System;
	using System.Drawing;
	using System.Collections;
	using System.ComponentModel;
	using System.Windows.Forms;
	using System.Data;
	
	/// <summary>
	/// Summary description for FieldList.
	/// </summary>
	internal class FieldListPanel : BorderedControl {
		private CubeView cube = null;
		/// <summary>
		/// Both fonts derive from the panel's Font and are rebuilt on FontChanged, so items follow
		/// font changes made after construction.
		/// </summary>
		private Font boldFont = null;
		private Font regularFont = null;
	
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
	
		public FieldListPanel() {
			InitializeComponent();
			CreateFonts();
		}
	
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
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
			this.AutoScroll = true;
			this.DockPadding.Bottom = 2;
			this.DockPadding.Left = 2;
			this.DockPadding.Right = 2;
			this.DockPadding.Top = 2;
			this.Name = "FieldList";
			this.Size = new System.Drawing.Size(120, 288);
			this.FontChanged += new System.EventHandler(delegate(object sender, EventArgs e) {
				CreateFonts();
			});
		}
		#endregion
	
		public CubeView Cube {
			get {
				return cube;
			}
			// Handlers are removed with new delegates of the same method and target, which compare
			// equal, so the old cube stops calling this panel.
			set {
				if(cube != null) {
					cube.RowFields.CollectionChanged -= new CollectionChangeEventHandler(OnFieldsChanged);
					cube.ColumnFields.CollectionChanged -= new CollectionChangeEventHandler(OnFieldsChanged);
					cube.PageFields.CollectionChanged -= new CollectionChangeEventHandler(OnFieldsChanged);
					cube.Measures.CollectionChanged -= new CollectionChangeEventHandler(OnFieldsChanged);
				}
				cube = value;
				if(cube != null) {
					cube.RowFields.CollectionChanged += new CollectionChangeEventHandler(OnFieldsChanged);
					cube.ColumnFields.CollectionChanged += new CollectionChangeEventHandler(OnFieldsChanged);
					cube.PageFields.CollectionChanged += new CollectionChangeEventHandler(OnFieldsChanged);
					cube.Measures.CollectionChanged += new CollectionChangeEventHandler(OnFieldsChanged);
				}
			}
		}
		private void CreateFonts() {
			boldFont = new Font(this.Font, this.Font.Style | FontStyle.Bold);
			regularFont = new Font(this.Font, this.Font.Style & ~FontStyle.Bold);
		}
		
		/// <summary>
		/// Needs Cube to be set, since Cube.Table is read directly. With no table the panel is left
		/// empty.
		/// </summary>
		public void RebuildItems() {
			SuspendLayout();
			Controls.Clear();
			if(Cube.Table != null) {
				ArrayList al = new ArrayList();
				FieldListItem fi;
				CubeFieldCollection fCollection;
				int index;
				bool found;
		
				foreach(DataColumn c in Cube.Table.Columns) {
					fi = new FieldListItem();
					fi.Dock = DockStyle.Top;
					fi.DataColumn = c;
		
					// A column counts as in use when it is found in any field collection or,
					// failing that, among the measures.
					found = Cube.FindFieldByColumn(c, out fCollection, out index);
					if(!found) {
						found = Cube.FindMeasure(c) != null;
					}
		
					if(found) {
						fi.Font = boldFont;
					}
					else {
						fi.Font = regularFont;
					}
		
					al.Add(fi);
				}
				// All items are added in one call while layout is suspended, so docking is
				// computed once.
				Controls.AddRange((Control[])al.ToArray(typeof(Control)));
			}
			ResumeLayout();
			PerformLayout();
		}
		private void UpdateItemFonts() {
			CubeFieldCollection fCollection;
			int index;
			bool found;
			// Every child control is assumed to be a FieldListItem, which holds when RebuildItems
			// created them.
			foreach(FieldListItem fi in Controls) {
				found = Cube.FindFieldByColumn(fi.DataColumn, out fCollection, out index);
				if(!found) {
					found = Cube.FindMeasure(fi.DataColumn) != null;
				}
				if(found) {
					fi.Font = boldFont;
				}
				else {
					fi.Font = regularFont;
				}
			}
		}
		private void OnFieldsChanged(object sender, CollectionChangeEventArgs e) {
			UpdateItemFonts();
		}
	}
}
