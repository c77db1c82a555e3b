/*
 * Shows a DataTable as a pivot grid: rows and columns are nested field items with subtotals, and
 * each cell holds aggregated measures. The grid can also be printed page by page and exported to
 * HTML or, through COM automation, to an Excel workbook. RebuildCube reads every table row,
 * registers field keys and item trees for each axis, skips rows whose keys are disabled, and adds
 * each remaining row to every combination of its items and their ancestors in the cell store;
 * UpdateLayout then recomputes metrics, regions and scroll ranges before a repaint. Painting, hit
 * testing, printing and both exports address cells the same way: data row and column indexes index
 * the axes' visible item lists, widened by the measure count on the side the measures run along,
 * and cells are looked up with the two items in axis order. SuspendConfig and ResumeConfig nest,
 * and refresh requests made in between are deferred to one rebuild when the count returns to zero.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;
using System.Reflection;
using System.IO;
using System.Drawing.Drawing2D;
using System.Text;
using System.Data.OleDb;
using System.Runtime.InteropServices;
using System.Drawing.Printing;
using System.Net;

namespace PivotDataTable
{
	/// <summary>
	/// OLAP-like view which presents data with multiple dimensions.
	/// </summary>
	internal partial class CubeView : BorderedControl
	{
        /// <summary>
        /// Both scroll bars count data rows and data columns, not pixels; their values are the
        /// first row and the first column drawn in the data area.
        /// </summary>
        private System.Windows.Forms.HScrollBar hScrollBar;
        private System.Windows.Forms.VScrollBar vScrollBar;
        private System.ComponentModel.Container components = null;

        private PivotDataTableControl m_pivotDataTableCtrl;
        private System.Data.DataTable m_dataTableContent;
        /// <summary>
        /// Pixel height of one grid row, derived from the font; every header, caption and data row
        /// uses it.
        /// </summary>
        private int m_rowHeight;
        /// <summary>
        /// Pixel width of one data column whenever measures are not laid out across the columns.
        /// </summary>
        private int m_dataCellWidth;
        private LayoutMetrics m_layoutMetrics;
        /// <summary>
        /// Screen rectangles of the page, field, row header and data areas, recomputed by
        /// ComputeLayout whenever size, font or layout changes.
        /// </summary>
        private GridLayout m_regions;
        /// <summary>
        /// Set by InitLayout so that OnLayout does not compute regions before the control's first
        /// layout.
        /// </summary>
        private bool m_isLayoutInitialized = false;
        /// <summary>
        /// Header handler that received the last press on a field or measure header; move and
        /// release events go to it until the release, a mouse leave or Escape clears it.
        /// </summary>
        private IMouseHandler m_mouseHandler = null;
        /// <summary>
        /// Indexes into Axes of the row and column axes. SwitchAxis swaps them, and cell lookups
        /// always put the axis-0 item first, so the cells need no rebuild after a swap.
        /// </summary>
        private int m_rowIndex = 0;
        private int m_colIndex = 1;
        private PivotLayoutCollection m_axes;
        /// <summary>
        /// Page fields have their own layout outside Axes, so they filter rows but never become
        /// part of a cell key.
        /// </summary>
        private CubeFieldCollection m_pageFields;
        private MeasureCollection m_dataFields;
        /// <summary>
        /// Cells keyed by one item per axis, in Axes order.
        /// </summary>
        private CellStore m_cellIndex;
        private Color m_lineColor = Color.Black;
        /// <summary>
        /// Current drag, drop or resize operation, exposed as DragItem; null when none is in
        /// progress.
        /// </summary>
        private ActionBase m_lastOperation;
        /// <summary>
        /// Set when a refresh is requested while configuration is suspended, so that the outermost
        /// ResumeConfig runs RefreshCube.
        /// </summary>
        private bool m_isNeedFireing = false;
        /// <summary>
        /// Nesting depth of SuspendConfig calls. It is changed only through NumberOfSuspends, so
        /// the scroll bars hide and reappear with it.
        /// </summary>
        private int m_suspendCount = 0;

        /// <summary>
        /// One print document serves printing, preview and page setup; the constructor binds all
        /// three dialogs to it.
        /// </summary>
        private PrintDocument m_printDocument = new PrintDocument();
        private PrintDialog m_printDialog = new PrintDialog();
        private PrintPreviewDialog m_printPreview = new PrintPreviewDialog();
        private PageSetupDialog m_pageSetup = new PageSetupDialog();
        /// <summary>
        /// Paging state of the print run in progress. It is created on the run's first page and
        /// cleared when the run ends.
        /// </summary>
        private PrintPager m_lastPage;

        /// <summary>
        /// Measures the row height and cell width from the default font, creates two axes (index 0
        /// for rows and 1 for columns, matching m_rowIndex and m_colIndex), creates the page,
        /// measure and cell collections, and computes an initial layout.
        /// </summary>
        public CubeView()
        {
            InitializeComponent();

            CalculateDataCellWidth();
            CalculateRowHeight();

            // Double buffering with all painting in WM_PAINT avoids flicker. ResizeRedraw repaints
            // the whole grid on a resize because the regions depend on the client size.
            SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            SetStyle(ControlStyles.UserPaint, true);
            SetStyle(ControlStyles.DoubleBuffer, true);
            SetStyle(ControlStyles.ResizeRedraw, true);

            // Exactly two axes are created. Paint, print and export build two-item cell keys, so
            // they rely on this count.
            m_axes = new PivotLayoutCollection(this);
            Axes.AddLayout();
            Axes.AddLayout();

            // The page fields get a separate layout object that is never added to Axes.
            PivotLayout pageDimension = new PivotLayout(this);
            m_pageFields = new CubeFieldCollection(pageDimension);
            m_dataFields = new MeasureCollection(this);
            m_cellIndex = new CellStore(this);
            m_layoutMetrics = new LayoutMetrics(this);
            m_regions = new GridLayout(this);

            // UpdateLayout reads the metrics and regions objects, so it may only run after they
            // have been created.
            UpdateLayout();

            // Each printed page draws the header, the field header rows, the row and column
            // headers and the data cells into the rectangles of the current PrintPager, passing
            // the pager's first row and column and how many of each fit.
            m_printDocument.PrintPage += delegate(object sender, PrintPageEventArgs e)
            {
                // The pager is built from the first page's margins only, so every later page of
                // the run uses that same layout.
                if (m_lastPage == null)
                {
                    m_lastPage = new PrintPager(this, e.MarginBounds);
                }

                if (!PaintHelper.IsEmptySize(m_lastPage.HeaderRectangle))
                {
                    PrintPageNumber(e.Graphics, m_lastPage.HeaderRectangle);
                }

                if (!PaintHelper.IsEmptySize(m_lastPage.RowFieldsRectangle))
                {
                    PrintRowFieldHeader(e.Graphics, m_lastPage.RowFieldsRectangle);
                }

                if (!PaintHelper.IsEmptySize(m_lastPage.ColumnFieldsRectangle))
                {
                    PrintColumnFieldHeader(e.Graphics, m_lastPage.ColumnFieldsRectangle);
                }

                if (!PaintHelper.IsEmptySize(m_lastPage.RowsRectangle))
                {
                    // Row headers receive the page's first data row and its row count, so only
                    // that band of rows is printed.
                    PrintRowFieldData(e.Graphics, m_lastPage.RowsRectangle,
                        m_lastPage.FirstRowIndex, m_lastPage.RowsPerPage);
                }

                if (!PaintHelper.IsEmptySize(m_lastPage.ColumnsRectangle))
                {
                    // Column headers likewise receive the page's first data column and its span;
                    // the span varies from page to page when measures run across columns.
                    PrintColumnFieldData(e.Graphics, m_lastPage.ColumnsRectangle,
                        m_lastPage.FirstColumnIndex, m_lastPage.ColumnSpan);
                }

                // Without measures there are no values, so the data area is left empty.
                if (!PaintHelper.IsEmptySize(m_lastPage.DataRectangle)
                    && Measures.Count > 0)
                {
                    // Data cells use both bands, which matches the headers printed around them.
                    PrintAggregateData(e.Graphics, m_lastPage.DataRectangle,
                        m_lastPage.FirstRowIndex, m_lastPage.RowsPerPage,
                        m_lastPage.FirstColumnIndex, m_lastPage.ColumnSpan);
                }

                // AdvanceToNextPage moves the pager to the next page and returns false after the
                // last one, which ends the print job.
                e.HasMorePages = m_lastPage.AdvanceToNextPage();
                if (!e.HasMorePages)
                {
                    // The next run, such as printing from the preview window, starts anew.
                    m_lastPage = null;
                }
            };

            // The three dialogs share one document, so settings chosen in page setup also apply to
            // preview and print.
            m_printDialog.Document = m_printDocument;
            m_printPreview.Document = m_printDocument;
            m_pageSetup.Document = m_printDocument;
        }

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// The print document and dialogs come from field initialisers rather than from
			// components, so they are disposed explicitly here.
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
				m_printDocument.Dispose();
				m_printDialog.Dispose();
				m_printPreview.Dispose();
				m_pageSetup.Dispose();
			}
			base.Dispose( disposing );
		}

        #region Component Designer generated code
        private void InitializeComponent()
        {
            this.hScrollBar = new System.Windows.Forms.HScrollBar();
            this.vScrollBar = new System.Windows.Forms.VScrollBar();
            this.SuspendLayout();
            // 
            // hScrollBar
            // 
            this.hScrollBar.Enabled = false;
            this.hScrollBar.Location = new System.Drawing.Point(0, 176);
            this.hScrollBar.Name = "hScrollBar";
            this.hScrollBar.Size = new System.Drawing.Size(240, 16);
            this.hScrollBar.TabIndex = 0;
            this.hScrollBar.ValueChanged += new System.EventHandler(this.hScrollBar_ValueChanged);
            // 
            // vScrollBar
            // 
            this.vScrollBar.Enabled = false;
            this.vScrollBar.Location = new System.Drawing.Point(240, 0);
            this.vScrollBar.Name = "vScrollBar";
            this.vScrollBar.Size = new System.Drawing.Size(16, 176);
            this.vScrollBar.TabIndex = 1;
            this.vScrollBar.ValueChanged += new System.EventHandler(this.vScrollBar_ValueChanged);
            // 
            // CubeViewInternal
            // 
            this.Controls.Add(this.vScrollBar);
            this.Controls.Add(this.hScrollBar);
            this.DockPadding.Bottom = 2;
            this.DockPadding.Left = 2;
            this.DockPadding.Right = 2;
            this.DockPadding.Top = 2;
            this.Name = "CubeViewInternal";
            this.Size = new System.Drawing.Size(256, 192);
            this.ResumeLayout(false);
        }
        #endregion

        /// <summary>
        /// The scroll values feed straight into OnPaint's first row and column, so a repaint is all
        /// that a change needs.
        /// </summary>
        private void hScrollBar_ValueChanged(object sender, EventArgs e)
        {
            Invalidate();
        }

        private void vScrollBar_ValueChanged(object sender, EventArgs e)
        {
            Invalidate();
        }

		/// <summary>
		/// Exposed so that other parts of the control can read or adjust the scroll position
		/// directly.
		/// </summary>
		public System.Windows.Forms.HScrollBar HScrollBar
		{
			get 
			{
			    return hScrollBar;
			}
		}
		
		public System.Windows.Forms.VScrollBar VScrollBar
		{
			get 
			{
			    return vScrollBar;
			}
		}

        /// <summary>
        /// PivotDataTable Control.
        /// </summary>
        public PivotDataTableControl PivotControl
        {
            get { return m_pivotDataTableCtrl; }
            set
            {
                m_pivotDataTableCtrl = value;
            }
        }

        /// <summary>
        /// Table to view.
        /// </summary>
        public System.Data.DataTable Table
        {
            get { return m_dataTableContent; }
            set
            {
                // Assigning the same table again does nothing, so the current field layout
                // survives.
                if (m_dataTableContent != value)
                {
                    // Suspending while the old configuration is cleared turns any refresh those
                    // calls request into one RefreshCube at ResumeConfig, which by then sees the
                    // new table.
                    SuspendConfig();

                    m_dataTableContent = value;

                    // Unused references to columns in removed table will cause problem...
                    Axes.ResetLayouts();
                    PageFields.Clear();
                    Measures.Clear();
                    CellIndex.ClearCells();

                    ResumeConfig();

                    // The field list is rebuilt after resuming so that it shows the new table's
                    // columns; this requires PivotControl to have been set.
                    PivotControl.MainPanel.Bottom.FieldList.RebuildItems();
                }
            }
        }

        /// <summary>
        /// Rebuilds the cube from the table and refreshes the layout.
        /// </summary>
        public void RefreshCube()
        {
            // While suspended, the request is only remembered; the outermost ResumeConfig carries
            // it out.
            if (NumberOfSuspends > 0)
            {
                m_isNeedFireing = true;
                return;
            }

            // With no table there is nothing to aggregate, and the current layout is left as it
            // is.
            if (m_dataTableContent == null)
                return;

            RebuildCube();
            UpdateLayout();
        }

        /// <summary>
        /// Rebuilds the cells from the already known items and refreshes the layout.
        /// </summary>
        public void RefreshCubeFiltered()
        {
            // Unlike RefreshCube, this does not check the suspend count. It reuses the keys
            // gathered by the last RebuildCube, so it suits changes to key enable flags but needs
            // a full rebuild to have run first.
            if (m_dataTableContent == null)
                return;

            RebuildCubeFiltered();
            UpdateLayout();
        }

        /// <summary>
        /// Collects the items of every field from the table and aggregates the visible rows into cells.
        /// </summary>
        public void RebuildCube()
        {
            // Callers must make sure a table is set; RefreshCube checks this before calling.
            DataTable table = Table;

            // Axis nodes and all cells are cleared before the scan, so nothing from an earlier
            // layout or table survives.
            for (int i = 0; i < Axes.Count; i++)
            {
                Axes[i].ClearNodes();
            }

            CellIndex.ClearCells();

            // Both path arrays are reused for every row; AccumulateDataRow overwrites each entry
            // before it is read.
            CubeItem[] itemPath = new CubeItem[Axes.Count];
            CubeItem[] cellPath = new CubeItem[Axes.Count];

            for (int rowNumber = 0; rowNumber < table.Rows.Count; rowNumber++)
            {
                DataRow dataRow = table.Rows[rowNumber];

                // Register the items of all axis fields.
                for (int axisIndex = 0; axisIndex < Axes.Count; axisIndex++)
                {
                    // Every row, hidden or not, extends the key lists and the full child-item
                    // tree, so disabled values stay listed and can be enabled again later.
                    PivotLayout axis = Axes[axisIndex];
                    if (axis.Fields.Count > 0)
                    {
                        CubeItem parentItem = axis.RootNode;
                        for (int fieldIndex = 0; fieldIndex < axis.Fields.Count; fieldIndex++)
                        {
                            // Each distinct column value gets one KeyItem; the lookup returns null
                            // for a value not seen before.
                            object o = dataRow[axis.Fields[fieldIndex].DataColumn];
                            KeyItem itemKey = axis.Fields[fieldIndex].Keys[o];
                            if (itemKey == null)
                            {
                                itemKey = axis.Fields[fieldIndex].Keys.AddKey(o);
                            }

                            // ChildItems holds one child per key under each parent, so rows with
                            // equal value paths share one node. The child records its field, which
                            // captions and printed widths read later.
                            CubeItem childItem = parentItem.ChildItems[itemKey];
                            if (childItem == null)
                            {
                                childItem = parentItem.ChildItems.Add(itemKey);
                                childItem.Field = axis.Fields[fieldIndex];
                            }
                            // Going down one level per field builds a tree as deep as the axis has
                            // fields; for example, fields Region then City give root, region item,
                            // city item.
                            parentItem = childItem;
                        }
                    }
                }

                // Register the items of the page fields.
                for (int i = 0; i < PageFields.Count; i++)
                {
                    // Page fields only collect keys; they build no item tree because they filter
                    // rows rather than lay them out.
                    object o = dataRow[PageFields[i].DataColumn];
                    KeyItem itemKey = PageFields[i].Keys[o];
                    if (itemKey == null)
                    {
                        itemKey = PageFields[i].Keys.AddKey(o);
                    }
                }

                // Only rows whose values are all enabled reach the cells; hidden rows have still
                // registered their keys above.
                bool isNeedSkip = IsRowHidden(dataRow);
                if (!isNeedSkip)
                {
                    AccumulateDataRow(dataRow, itemPath, cellPath);
                }
            }

            // Recalculate runs once every visible row sits in its cells. After that, each axis
            // rebuilds its layout from the items that received visible rows.
            CellIndex.Recalculate();

            for (int i = 0; i < Axes.Count; i++)
            {
                Axes[i].RebuildLayout();
            }
        }

        /// <summary>
        /// Aggregates a row into every combination of its items and their ancestors.
        /// </summary>
        public void AccumulateRow(CubeItem[] itemPath, CubeItem[] cellPath, int level, DataRow dataRow)
        {
            // Walks every combination of each axis's item and its ancestors, up to the root whose
            // Parent is null. At the last axis it adds the row to the cell for the current
            // combination; at earlier axes it recurses. A row item at depth 2 and a column item at
            // depth 1 give chains of 3 and 2 nodes, so the row lands in 6 cells, subtotals and
            // grand total included.
            cellPath[level] = itemPath[level];
            while (cellPath[level] != null)
            {
                if (level == cellPath.Length - 1)
                {
                    // A new cell gets one measure value slot per measure, in Measures order.
                    // Painting and export use the same order when they index MeasureValues by
                    // measureIndex.
                    CubeCell cell = CellIndex[cellPath];
                    if (cell == null)
                    {
                        cell = CellIndex.GetOrCreateCell(cellPath);
                        for (int i = 0; i < Measures.Count; i++)
                        {
                            cell.MeasureValues.AddMeasure(Measures[i]);
                        }
                    }
                    // The cell keeps its source rows so that they can be aggregated later.
                    cell.Rows.Add(dataRow);
                }
                else
                {
                    AccumulateRow(itemPath, cellPath, level + 1, dataRow);
                }
                // Moving to the parent after each pass makes every level try its leaf first and
                // the root last; the loop ends at the root's null parent.
                cellPath[level] = cellPath[level].Parent;
            }
        }

        /// <summary>
        /// Recomputes the layout unless configuration refreshes are suspended.
        /// </summary>
        public void RefreshLayout()
        {
            // Same deferral as RefreshCube. Note that the deferred request is carried out by a
            // full RefreshCube at resume time.
            if (NumberOfSuspends > 0)
            {
                m_isNeedFireing = true;
                return;
            }

            UpdateLayout();
        }

        /// <summary>
        /// Aggregates the visible rows into cells without collecting new field items.
        /// </summary>
        public void RebuildCubeFiltered()
        {
            DataTable table = Table;

            // Here axes are reset with ResetLayout rather than ClearNodes, and no keys are
            // registered, so AccumulateDataRow must find every row value among the keys of an
            // earlier full rebuild.
            for (int i = 0; i < Axes.Count; i++)
            {
                Axes[i].ResetLayout();
            }

            CellIndex.ClearCells();

            CubeItem[] itemPath = new CubeItem[Axes.Count];
            CubeItem[] cellPath = new CubeItem[Axes.Count];

            for (int rowNumber = 0; rowNumber < table.Rows.Count; rowNumber++)
            {
                DataRow dataRow = table.Rows[rowNumber];

                if (!IsRowHidden(dataRow))
                {
                    AccumulateDataRow(dataRow, itemPath, cellPath);
                }
            }

            CellIndex.Recalculate();

            for (int i = 0; i < Axes.Count; i++)
            {
                Axes[i].RebuildLayout();
            }
        }

        /// <summary>
        /// A row is hidden when any axis field or page field maps its value to a disabled key. A
        /// value without a key never hides the row, and checking stops at the first disabled key
        /// found.
        /// </summary>
        private bool IsRowHidden(DataRow dataRow)
        {
            for (int axisIndex = 0; axisIndex < Axes.Count; axisIndex++)
            {
                PivotLayout axis = Axes[axisIndex];
                for (int fieldIndex = 0; fieldIndex < axis.Fields.Count; fieldIndex++)
                {
                    object o = dataRow[axis.Fields[fieldIndex].DataColumn];
                    KeyItem itemKey = axis.Fields[fieldIndex].Keys[o];
                    if (itemKey != null && !itemKey.IsEnabled)
                    {
                        return true;
                    }
                }
            }

            for (int i = 0; i < PageFields.Count; i++)
            {
                object o = dataRow[PageFields[i].DataColumn];
                KeyItem itemKey = PageFields[i].Keys[o];
                if (itemKey != null && !itemKey.IsEnabled)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Finds the row's leaf item on each axis, adds items to the visible SubItems lists and to
        /// the field's Members the first time a visible row reaches them, then adds the row to all
        /// cell combinations.
        /// </summary>
        private void AccumulateDataRow(DataRow dataRow, CubeItem[] itemPath, CubeItem[] cellPath)
        {
            for (int axisIndex = 0; axisIndex < Axes.Count; axisIndex++)
            {
                PivotLayout axis = Axes[axisIndex];
                // Each axis starts at its root; an axis without fields keeps the root, so all of
                // its cells are totals.
                itemPath[axisIndex] = axis.RootNode;
                if (axis.Fields.Count > 0)
                {
                    CubeItem parentItem = Axes[axisIndex].RootNode;
                    for (int fieldIndex = 0; fieldIndex < axis.Fields.Count; fieldIndex++)
                    {
                        object o = dataRow[axis.Fields[fieldIndex].DataColumn];
                        // The key must already exist: RebuildCube registered it earlier in the
                        // same pass, and RebuildCubeFiltered relies on an earlier full rebuild.
                        KeyItem itemKey = axis.Fields[fieldIndex].Keys[o];
                        // SubItems receives only items reached by visible rows, while ChildItems
                        // holds all of them. The ChildItems node is reused, so both lists share
                        // one item object per key.
                        CubeItem item = parentItem.SubItems[itemKey, axis.Fields[fieldIndex].Ascending];
                        if (item == null)
                        {
                            item = parentItem.ChildItems[itemKey];
                            parentItem.SubItems.Add(item, axis.Fields[fieldIndex].Ascending);
                            // Members gets one entry per item node the first time a visible row
                            // reaches it under its parent.
                            axis.Fields[fieldIndex].Members.AddItem(item);
                        }
                        parentItem = item;
                    }
                    // For an axis with fields the path ends at the deepest item, which fixes the
                    // leaf end of that axis's chain in AccumulateRow.
                    itemPath[axisIndex] = parentItem;
                }
            }

            AccumulateRow(itemPath, cellPath, 0, dataRow);
        }

        public void UpdateVerticalScroll()
        {
            // DataSize.Height counts data rows and is already multiplied by the measure count when
            // measures run in rows.
            int rowCount = LayoutMetrics.DataSize.Height;
            // With fewer than two rows there is nothing to scroll, so the bar is disabled and
            // reset to the top.
            if (rowCount < 2)
            {
                vScrollBar.Enabled = false;
                vScrollBar.Value = 0;
                return;
            }

            vScrollBar.Minimum = 0;
            // A scroll bar's highest reachable value is Maximum - LargeChange + 1, so this makes
            // rowCount - 1 the last first row. With 10 rows and LargeChange 10, Maximum is 18 and
            // Value tops out at 9.
            vScrollBar.Maximum = rowCount - 2 + vScrollBar.LargeChange;
            if (vScrollBar.Value > rowCount - 1)
            {
                vScrollBar.Value = rowCount - 1;
            }
            vScrollBar.Enabled = true;
        }

        public void UpdateHorizontalScroll()
        {
            // Same scheme as the vertical bar, over data columns; these include one column per
            // measure when measures run across columns.
            int columnCount = LayoutMetrics.DataSize.Width;
            if (columnCount < 2)
            {
                hScrollBar.Enabled = false;
                hScrollBar.Value = 0;
                return;
            }

            hScrollBar.Minimum = 0;
            hScrollBar.Maximum = columnCount - 2 + hScrollBar.LargeChange;
            if (hScrollBar.Value > columnCount - 1)
            {
                hScrollBar.Value = columnCount - 1;
            }
            hScrollBar.Enabled = true;
        }

		public int RowHeight 
		{
			get 
			{
				return m_rowHeight;
			}
		}
		
		public int DataCellWidth 
		{
			get 
			{
				return m_dataCellWidth;
			}
			set
			{
				m_dataCellWidth = value;
			}
		}

        /// <summary>
        /// Visible row items in display order. An item's index here is its data row index before
        /// measure expansion, and the last entry is the grand total's position.
        /// </summary>
        public ArrayList RowItems
        {
            get 
            {
                return RowAxis.VisibleNodes;
            }
        }
		
        /// <summary>
        /// Visible column items, indexed the same way as RowItems but along the columns.
        /// </summary>
        public ArrayList ColumnItems
        {
            get 
            {
                return ColumnAxis.VisibleNodes;
            }
        }

        public LayoutMetrics LayoutMetrics
        {
            get
            {
                return m_layoutMetrics;
            }
        }

        public GridLayout Regions
        {
            get
            {
                return m_regions;
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // Drawing errors are kept out of the paint message, and base.OnPaint still runs
            // afterwards so Paint subscribers are called.
            try
            {
                OnPaint(e.Graphics);
            }
            catch (Exception)
            {
            }
            finally
            {
                base.OnPaint(e);
            }
        }

        /// <summary>
        /// Paints in this order: background, region rules, page fields, column and row field
        /// headers, row item headers, column item headers, data cells, and finally drag feedback on
        /// top. Each section narrows the clip to its region and restores the previous clip
        /// afterwards, so drawing in one section cannot spill into another.
        /// </summary>
        private void OnPaint(Graphics g)
        {
            using (SolidBrush backBrush = new SolidBrush(this.BackColor))
            {
                g.FillRectangle(backBrush, ClientRectangle);
            }

            // While configuration is suspended, only a notice is drawn and none of the collections
            // are read.
            if (NumberOfSuspends > 0)
            {
                g.DrawString(ResourceText.GetString("ConfigSuspended"), this.Font, Brushes.Black, this.DisplayRectangle);
                return;
            }

            // Etched separators between regions: horizontal rules draw their bottom edge and
            // vertical rules their right edge, and zero-size rules are skipped.
            foreach (Rectangle rule in Regions.HorizontalRules)
            {
                if (rule.Width > 0)
                {
                    PaintHelper.DrawBorderSides(g, rule, Border3DStyle.Etched, Border3DSide.Bottom);
                }
            }

            foreach (Rectangle rule in Regions.VerticalRules)
            {
                if (rule.Height > 0)
                {
                    PaintHelper.DrawBorderSides(g, rule, Border3DStyle.Etched, Border3DSide.Right);
                }
            }

            Region clip;

            // Page fields.
            if (PageFields.Visible)
            {
                clip = g.Clip;
                g.IntersectClip(Regions.PageArea);
                // A single measure is shown among the page fields; several measures sit with the
                // row or column field headers, depending on their orientation.
                if (LayoutMetrics.PageLevels > 0)
                {
                    for (int i = 0; i < PageFields.Count; i++)
                    {
                        PageFields[i].Paint(g);
                    }
                    if (Measures.Count == 1)
                    {
                        Measures.Paint(g);
                    }
                }
                else
                {
                    // With no page fields, a placeholder caption marks the page area as a drop
                    // target.
                    DrawCaption(g, Regions.PageArea, ResourceText.GetString("Page Fields"));
                }
                g.Clip = clip;
            }

            // Column fields.
            clip = g.Clip;
            g.IntersectClip(Regions.ColumnFieldArea);
            if (LayoutMetrics.ColumnLevels > 0)
            {
                for (int i = 0; i < ColumnFields.Count; i++)
                {
                    ColumnFields[i].Paint(g);
                }
                // Two or more measures get their own header beside the fields of the axis they run
                // along.
                if (Measures.Count > 1 && Measures.Orientation == FieldOrientation.Column)
                {
                    Measures.Paint(g);
                }
            }
            else if (Measures.Count == 0)
            {
                DrawCaption(g, Regions.ColumnFieldArea, ResourceText.GetString("Column Fields"));
            }
            g.Clip = clip;

            // Row fields.
            if (LayoutMetrics.RowLevels > 0)
            {
                clip = g.Clip;
                g.IntersectClip(Regions.RowFieldArea);
                for (int i = 0; i < RowFields.Count; i++)
                {
                    RowFields[i].Paint(g);
                }
                if (Measures.Count > 1 && Measures.Orientation == FieldOrientation.Row)
                {
                    Measures.Paint(g);
                }
                g.Clip = clip;
            }
            else if (Measures.Count == 0)
            {
                // With no row fields and no measures, the placeholder runs vertically. The origin
                // moves to the area's bottom-left corner and turns by -90 degrees, so a rectangle
                // with width and height swapped covers the area; an area 120 wide and 300 high
                // becomes a 300 by 120 rectangle. The transform is restored afterwards.
                Matrix transform = g.Transform;
                g.TranslateTransform(Regions.BottomLeftArea.Left, Regions.BottomLeftArea.Bottom);
                g.RotateTransform(-90f);
                Rectangle rotatedRect = new Rectangle(0, 0, Regions.BottomLeftArea.Height, Regions.BottomLeftArea.Width);
                clip = g.Clip;
                g.IntersectClip(rotatedRect);
                DrawCaption(g, rotatedRect, ResourceText.GetString("Row Fields"));
                g.Clip = clip;
                g.Transform = transform;
            }

            // Row items.
            Rectangle rowArea = Regions.BottomLeftArea;
            // The row header section is skipped entirely when its area has no size.
            if (rowArea.Width > 0 && rowArea.Height > 0)
            {
                clip = g.Clip;
                g.IntersectClip(rowArea);
                if (LayoutMetrics.RowLevels > 0)
                {
                    int x = rowArea.Left;
                    // Item positions are measured from the unscrolled top, shifted up by the
                    // scroll value in rows; with RowHeight 20 and scroll value 5, the origin lies
                    // 100 pixels above the area.
                    int y = rowArea.Top - vScrollBar.Value * RowHeight;
                    bool isDone = false;
                    // Dividing by MeasureRows turns the first data row into an item row, and
                    // FindInsertIndex gives the first top-level item to paint from there.
                    int firstIndex = RowRootNode.SubItems.FindInsertIndex(vScrollBar.Value / LayoutMetrics.MeasureRows);
                    // Top-level items are painted until one of them reports that the area bottom
                    // has been reached.
                    for (int i = firstIndex; i < RowRootNode.SubItems.Count; i++)
                    {
                        PaintRowItem(g, RowRootNode.SubItems[i], x, y, ref isDone);
                        if (isDone)
                        {
                            break;
                        }
                    }

                    // If the items did not fill the area, the grand total 'All' caption goes on
                    // the last item row and spans all row field levels. With 6 row items, two
                    // measures in rows and RowHeight 20, it sits 5 * 2 * 20 = 200 pixels below the
                    // origin and is 40 pixels high.
                    if (!isDone && RowFields.Count > 0)
                    {
                        Rectangle totalRect = new Rectangle(x,
                            y + (RowItems.Count - 1) * LayoutMetrics.MeasureRows * RowHeight,
                            RowFields[RowFields.Count - 1].Bounds.Right - RowFields[0].Bounds.Left,
                            LayoutMetrics.MeasureRows * RowHeight);
                        DrawRowTotalCaption(g, totalRect, RowRootNode);
                    }

                    // Measure captions run down the measure column, one per data row: row r shows
                    // measure r % count of item r / count, so with 3 measures row 7 is measure 1
                    // of item 2. Captions start at the area top because the loop starts at the
                    // scrolled row.
                    if (LayoutMetrics.MeasuresInRows)
                    {
                        y = rowArea.Top;
                        for (int row = vScrollBar.Value; row < LayoutMetrics.DataSize.Height; row++)
                        {
                            CubeItem rowItem = (CubeItem)RowItems[row / Measures.Count];
                            int measureIndex = row % Measures.Count;
                            Rectangle cellRect = new Rectangle(Measures.Bounds.Left, y, Measures.Bounds.Width, RowHeight);
                            // An item counts as a total when it is the root or sits above the
                            // deepest row field level; its rows are shaded with the group brush.
                            if (rowItem.Depth == 0 || rowItem.Depth != RowFields.Count)
                            {
                                g.FillRectangle(PivotControl.GroupBrush, cellRect);
                            }
                            // The left line is left out when the measure column starts at the
                            // area's left edge.
                            if (cellRect.Left == rowArea.Left)
                            {
                                PaintHelper.DrawSideLines(g, cellRect, BorderColor, Border3DSide.Bottom);
                            }
                            else
                            {
                                PaintHelper.DrawSideLines(g, cellRect, BorderColor, Border3DSide.Left | Border3DSide.Bottom);
                            }
                            DrawCaption(g, cellRect, Measures[measureIndex].Caption);
                            // Stops after the first caption that reaches the area bottom; the clip
                            // hides any overflow.
                            if (cellRect.Bottom >= rowArea.Bottom)
                            {
                                break;
                            }
                            y += RowHeight;
                        }
                    }
                }
                else if (Measures.Count > 0)
                {
                    // Without row fields but with measures, the row header holds a single grand
                    // total caption.
                    Rectangle totalRect = new Rectangle(rowArea.Left, rowArea.Top, rowArea.Width, RowHeight);
                    DrawRowTotalCaption(g, totalRect, RowRootNode);
                }
                g.Clip = clip;
            }

            // Column items.
            Rectangle columnArea = Regions.ColumnFieldArea;
            if (columnArea.Width > 0 && columnArea.Height > 0)
            {
                clip = g.Clip;
                g.IntersectClip(columnArea);
                if (LayoutMetrics.ColumnLevels > 0)
                {
                    int x = columnArea.Left;
                    // Column items start one row below the area top, leaving room for the column
                    // field headers painted into the same area.
                    int y = columnArea.Top + RowHeight;
                    int scrollOffset = 0;
                    // The scroll value counts data columns. With measures in columns, each
                    // column's width depends on its measure: full measure groups add TotalWidth
                    // and the remainder adds single caption widths, so widths 50, 60 and 70 with
                    // scroll value 5 give 180 + 50 + 60 = 290 pixels.
                    if (LayoutMetrics.MeasuresInColumns)
                    {
                        int groupCount = hScrollBar.Value / Measures.Count;
                        scrollOffset = Measures.TotalWidth * groupCount;
                        for (int i = 0; i < hScrollBar.Value - groupCount * Measures.Count; i++)
                        {
                            scrollOffset += Measures[i].CaptionWidth;
                        }
                    }
                    else
                    {
                        scrollOffset = DataCellWidth * hScrollBar.Value;
                    }
                    x -= scrollOffset;

                    bool isDone = false;
                    // MeasureColumns turns the first data column into an item column before the
                    // first top-level item to paint is found.
                    int firstIndex = ColumnRootNode.SubItems.FindInsertIndex(hScrollBar.Value / LayoutMetrics.MeasureColumns);
                    for (int i = firstIndex; i < ColumnRootNode.SubItems.Count; i++)
                    {
                        PaintColumnItem(g, ColumnRootNode.SubItems[i], x, y, ref isDone);
                        if (isDone)
                        {
                            break;
                        }
                    }

                    // If the items ran out before the right edge, the grand total 'All' header
                    // goes into the last item column across all column field levels. With 4 column
                    // items and DataCellWidth 70, it starts 210 pixels right of the scrolled
                    // origin.
                    if (!isDone && ColumnFields.Count > 0)
                    {
                        int totalX = x;
                        if (LayoutMetrics.MeasuresInColumns)
                        {
                            totalX += Measures.TotalWidth * (ColumnItems.Count - 1);
                        }
                        else
                        {
                            totalX += DataCellWidth * (ColumnItems.Count - 1);
                        }
                        int totalWidth;
                        if (LayoutMetrics.MeasuresInColumns)
                        {
                            totalWidth = Measures.TotalWidth;
                        }
                        else
                        {
                            totalWidth = DataCellWidth;
                        }
                        Rectangle totalRect = new Rectangle(totalX, y, totalWidth, ColumnFields.Count * RowHeight);
                        DrawColumnTotalCaption(g, totalRect, ColumnRootNode);
                    }

                    // The bottom row of the column area holds one measure caption per data column
                    // from the scrolled column on. Column c shows measure c % count of item c /
                    // count, and total columns are shaded.
                    if (LayoutMetrics.MeasuresInColumns)
                    {
                        x = columnArea.Left;
                        y = columnArea.Bottom - RowHeight;
                        for (int column = hScrollBar.Value; column < LayoutMetrics.DataSize.Width; column++)
                        {
                            CubeItem columnItem = (CubeItem)ColumnItems[column / Measures.Count];
                            int measureIndex = column % Measures.Count;
                            Rectangle cellRect = new Rectangle(x, y, Measures[measureIndex].CaptionWidth, RowHeight);
                            if (columnItem.Depth == 0 || columnItem.Depth != ColumnFields.Count)
                            {
                                g.FillRectangle(PivotControl.GroupBrush, cellRect);
                            }
                            PaintHelper.DrawSideLines(g, cellRect, BorderColor, Border3DSide.Top | Border3DSide.Right);
                            DrawCaption(g, cellRect, Measures[measureIndex].Caption);
                            if (cellRect.Right >= columnArea.Right)
                            {
                                break;
                            }
                            // Measure widths differ, so x advances by this caption's width.
                            x += Measures[measureIndex].CaptionWidth;
                        }
                    }
                }
                else if (Measures.Count > 0)
                {
                    Rectangle totalRect = new Rectangle(columnArea.Left, columnArea.Top, DataCellWidth, RowHeight);
                    DrawColumnTotalCaption(g, totalRect, ColumnRootNode);
                }
                g.Clip = clip;
            }

            // Data cells.
            Rectangle dataArea = Regions.BottomRightArea;
            // Data cells are walked by data row and column index, starting at the scroll values.
            // When measures run along a side, the index on that side is split into an item index
            // and a measure index, and the two items select the cell.
            if (dataArea.Width > 0 && dataArea.Height > 0 && Measures.Count > 0)
            {
                clip = g.Clip;
                g.IntersectClip(dataArea);
                int y = dataArea.Top;
                // y starts at the area top because the row loop already starts at the scrolled
                // row.
                for (int row = vScrollBar.Value; row < LayoutMetrics.DataSize.Height; row++)
                {
                    int x = dataArea.Left;
                    for (int column = hScrollBar.Value; column < LayoutMetrics.DataSize.Width; column++)
                    {
                        int measureIndex = 0;
                        int rowIndex = row;
                        int colIndex = column;
                        if (LayoutMetrics.MeasuresInRows)
                        {
                            measureIndex = row % Measures.Count;
                            rowIndex = row / Measures.Count;
                        }
                        if (LayoutMetrics.MeasuresInColumns)
                        {
                            measureIndex = column % Measures.Count;
                            colIndex = column / Measures.Count;
                        }

                        CubeItem rowItem = (CubeItem)RowItems[rowIndex];
                        CubeItem columnItem = (CubeItem)ColumnItems[colIndex];
                        bool isTotal = false;
                        // A cell is shaded when either of its items is a total, which matches the
                        // shading of their headers.
                        if (rowItem.Depth == 0 || columnItem.Depth == 0
                            || rowItem.Depth != RowFields.Count || columnItem.Depth != ColumnFields.Count)
                        {
                            isTotal = true;
                        }

                        CubeCell cell;
                        // Cell keys list the items in Axes order, so the pair is swapped once
                        // SwitchAxis has made axis 1 the row axis.
                        if (m_rowIndex == 0)
                        {
                            cell = CellIndex[new CubeItem[] { rowItem, columnItem }];
                        }
                        else
                        {
                            cell = CellIndex[new CubeItem[] { columnItem, rowItem }];
                        }

                        // With measures in columns, each column takes its measure's caption width,
                        // otherwise DataCellWidth; this matches the header widths painted above.
                        int cellWidth = LayoutMetrics.MeasuresInColumns ? Measures[measureIndex].CaptionWidth : DataCellWidth;
                        Rectangle cellRect = new Rectangle(x, y, cellWidth, RowHeight);
                        if (isTotal)
                        {
                            g.FillRectangle(PivotControl.GroupBrush, cellRect);
                        }
                        PaintHelper.DrawSideLines(g, cellRect, BorderColor, Border3DSide.Right | Border3DSide.Bottom);
                        // A combination without any visible row has no cell and stays blank.
                        if (cell != null)
                        {
                            String showstring = cell.MeasureValues[measureIndex].Value.ToString(Measures[measureIndex].FormatString);
                            DrawData(g, cellRect, showstring);
                        }
                        // Each row stops after the first cell that reaches the right edge, and the
                        // grid stops after the first row that reaches the bottom; the clip hides
                        // the overflow.
                        if (cellRect.Right >= dataArea.Right)
                        {
                            break;
                        }
                        x += cellWidth;
                    }
                    if (y >= dataArea.Bottom)
                    {
                        break;
                    }
                    y += RowHeight;
                }
                g.Clip = clip;
            }
            else
            {
                // Without measures, or when the data area has no size, a placeholder caption is
                // drawn instead.
                DrawCaption(g, Regions.BottomRightArea, ResourceText.GetString("Data Fields"));
            }

            // Drag feedback.
            if (DragItem is ColumnDropOperation)
            {
                ColumnDropOperation dragOper = (ColumnDropOperation)DragItem;
                if (dragOper.IsMeasure)
                {
                    PaintHelper.DrawFocusFrame(g, Regions.BottomRightArea);
                    return;
                }
                if (dragOper.TargetFields != null)
                {
                    if (dragOper.IsActive)
                    {
                        if (dragOper.IsReordering)
                        {
                            PaintHelper.DrawFocusFrame(g, dragOper.TargetFields[dragOper.TargetIndex].Bounds);
                            return;
                        }
                        if (dragOper.TargetIndex < dragOper.TargetFields.Count)
                        {
                            Rectangle fieldRect = dragOper.TargetFields[dragOper.TargetIndex].Bounds;
                            PaintHelper.DrawDropMarker(g, fieldRect.Left, fieldRect.Top, fieldRect.Height);
                            return;
                        }
                        Rectangle lastRect = dragOper.TargetFields[dragOper.TargetFields.Count - 1].Bounds;
                        PaintHelper.DrawDropMarker(g, lastRect.Right, lastRect.Top, lastRect.Height);
                        return;
                    }
                    if (dragOper.TargetFields == PageFields)
                    {
                        PaintHelper.DrawFocusFrame(g, Regions.PageArea);
                        return;
                    }
                    if (dragOper.TargetFields == RowFields)
                    {
                        PaintHelper.DrawFocusFrame(g, Regions.BottomLeftArea);
                        return;
                    }
                    if (dragOper.TargetFields == ColumnFields)
                    {
                        PaintHelper.DrawFocusFrame(g, Regions.ColumnFieldArea);
                        return;
                    }
                }
            }
            else if (DragItem is RowResizeItem)
            {
                // Resize feedback is a three-pixel halftone bar at the current mouse x, running
                // from one row above the row area down to its bottom.
                RowResizeItem resizeItem = (RowResizeItem)DragItem;
                g.FillRectangle(PivotImages.HalftoneBrush, resizeItem.CurrentX - 1, Regions.BottomLeftArea.Top - RowHeight,
                    3, Regions.BottomLeftArea.Height + RowHeight);
            }
            else if (DragItem is ColumnResizeItem)
            {
                ColumnResizeItem resizeItem = (ColumnResizeItem)DragItem;
                g.FillRectangle(PivotImages.HalftoneBrush, resizeItem.CurrentX - 1, Regions.BottomLeftArea.Top - RowHeight,
                    3, Regions.BottomLeftArea.Height + RowHeight);
            }
            else if (DragItem is MeasureDragItem)
            {
                // A dragged measure header frames the area matching the orientation it would take;
                // None frames nothing.
                MeasureDragItem measureDrag = (MeasureDragItem)DragItem;
                Rectangle targetRect = Rectangle.Empty;
                if (measureDrag.Orientation == FieldOrientation.Page)
                {
                    targetRect = Regions.PageArea;
                }
                else if (measureDrag.Orientation == FieldOrientation.Row)
                {
                    targetRect = Regions.BottomLeftArea;
                }
                else if (measureDrag.Orientation == FieldOrientation.Column)
                {
                    targetRect = Regions.ColumnFieldArea;
                }
                if (!targetRect.IsEmpty)
                {
                    PaintHelper.DrawFocusFrame(g, targetRect);
                }
            }
        }

        /// <summary>
        /// Shades the subtotal cell and draws its bottom line, plus its left line unless the item's
        /// Bounds.Right is zero. It then writes 'All' for the root, or the AggNodeCaption text for
        /// the item's key, inset and clipped.
        /// </summary>
        private void DrawRowTotalCaption(Graphics g, Rectangle rect, CubeItem item)
        {
            g.FillRectangle(PivotControl.GroupBrush, rect);
            Border3DSide sides = 0;
            if (item.Bounds.Right != 0)
            {
                sides |= Border3DSide.Left;
            }
            sides |= Border3DSide.Bottom;
            PaintHelper.DrawSideLines(g, rect, BorderColor, sides);
            rect.Inflate(-3, -3);

            string caption;
            if (item.Parent == null)
            {
                caption = ResourceText.GetString("All");
            }
            else
            {
                caption = ResourceText.GetString("AggNodeCaption", item.Key);
            }

            Region clip = g.Clip;
            g.IntersectClip(rect);
            g.DrawString(caption, this.Font, Brushes.Black, rect.Left, rect.Top);
            g.Clip = clip;
        }

        private void DrawColumnTotalCaption(Graphics g, Rectangle rect, CubeItem item)
        {
            g.FillRectangle(PivotControl.GroupBrush, rect);
            // The top line is left out for a total caption that starts at the top edge of the
            // column area.
            if (rect.Top == Regions.ColumnFieldArea.Top)
            {
                PaintHelper.DrawSideLines(g, rect, BorderColor, Border3DSide.Right);
            }
            else
            {
                PaintHelper.DrawSideLines(g, rect, BorderColor, Border3DSide.Top | Border3DSide.Right);
            }
            rect.Inflate(-3, -3);

            string caption;
            if (item.Parent == null)
            {
                caption = ResourceText.GetString("All");
            }
            else
            {
                caption = ResourceText.GetString("AggNodeCaption", item.Key);
            }

            Region clip = g.Clip;
            g.IntersectClip(rect);
            g.DrawString(caption, this.Font, Brushes.Black, rect.Left, rect.Top);
            g.Clip = clip;
        }

        /// <summary>
        /// Draws left-aligned text inset three pixels on every side and clips it to that inset, so
        /// text never covers the cell lines.
        /// </summary>
        private void DrawCaption(Graphics g, Rectangle rect, string text)
        {
            Region clip = g.Clip;
            rect.Inflate(-3, -3);
            g.IntersectClip(rect);
            g.DrawString(text, this.Font, Brushes.Black, rect.Left, rect.Top);
            g.Clip = clip;
        }

        /// <summary>
        /// Uses the same inset and clip as DrawCaption but centres the text, for data values.
        /// </summary>
        private void DrawData(Graphics g, Rectangle rect, string text)
        {
            Region clip = g.Clip;
            rect.Inflate(-3, -3);
            g.IntersectClip(rect);
            g.DrawString(text, this.Font, Brushes.Black, rect, PaintHelper.CenteredFormat);
            g.Clip = clip;
        }

        /// <summary>
        /// A leaf item shows its key across the whole cell. An item with children gets a plus or
        /// minus button in a one-row square at its top left, with the key beside it. ToggleExpand
        /// repeats this geometry for its hit test, so the two must change together.
        /// </summary>
        private void DrawColumnItem(Graphics g, Rectangle rect, CubeItem item)
        {
            PaintHelper.DrawSideLines(g, rect, BorderColor, Border3DSide.Top | Border3DSide.Right);

            Region clip;
            if (item.SubItems.Count == 0)
            {
                rect.Inflate(-3, -3);
                clip = g.Clip;
                g.IntersectClip(rect);
                g.DrawString(item.Key.ToString(), this.Font, Brushes.Black, rect.Left, rect.Top);
                g.Clip = clip;
                return;
            }

            // Only the item's first row holds the button: the rectangle is cut to RowHeight and
            // inset by 2, and the square by 1 more, so with RowHeight 20 the button is 14 pixels
            // square.
            rect = new Rectangle(rect.Left, rect.Top, rect.Width, RowHeight);
            rect.Inflate(-2, -2);
            int buttonSize = rect.Height;
            Rectangle buttonRect = new Rectangle(rect.Left, rect.Top, buttonSize, buttonSize);
            buttonRect.Inflate(-1, -1);
            if (item.IsExpanded)
            {
                PaintHelper.DrawMinusButton(g, buttonRect);
            }
            else
            {
                PaintHelper.DrawPlusButton(g, buttonRect);
            }

            // The text starts at the button's right edge and is inset by one more pixel.
            Rectangle textRect = new Rectangle(buttonRect.Right, rect.Top, rect.Width - buttonSize, rect.Height);
            textRect.Inflate(-1, -1);
            clip = g.Clip;
            g.IntersectClip(textRect);
            g.DrawString(item.Key.ToString(), this.Font, Brushes.Black, textRect.Left, textRect.Top);
            g.Clip = clip;
        }

        /// <summary>
        /// Row counterpart of DrawColumnItem. It always draws the bottom line, and draws the left
        /// line for items not at the first field level, that is, when Bounds.Left is not zero.
        /// </summary>
        private void DrawRowItem(Graphics g, Rectangle rect, CubeItem item)
        {
            Border3DSide sides = 0;
            if (item.Bounds.Left != 0)
            {
                sides |= Border3DSide.Left;
            }
            sides |= Border3DSide.Bottom;
            PaintHelper.DrawSideLines(g, rect, BorderColor, sides);

            Region clip;
            if (item.SubItems.Count == 0)
            {
                rect.Inflate(-3, -3);
                clip = g.Clip;
                g.IntersectClip(rect);
                g.DrawString(item.Key.ToString(), this.Font, Brushes.Black, rect.Left, rect.Top);
                g.Clip = clip;
                return;
            }

            rect = new Rectangle(rect.Left, rect.Top, rect.Width, RowHeight);
            rect.Inflate(-2, -2);
            int buttonSize = rect.Height;
            Rectangle buttonRect = new Rectangle(rect.Left, rect.Top, buttonSize, buttonSize);
            buttonRect.Inflate(-1, -1);
            if (item.IsExpanded)
            {
                PaintHelper.DrawMinusButton(g, buttonRect);
            }
            else
            {
                PaintHelper.DrawPlusButton(g, buttonRect);
            }

            Rectangle textRect = new Rectangle(buttonRect.Right, rect.Top, rect.Width - buttonSize, rect.Height);
            textRect.Inflate(-1, -1);
            clip = g.Clip;
            g.IntersectClip(textRect);
            g.DrawString(item.Key.ToString(), this.Font, Brushes.Black, textRect.Left, textRect.Top);
            g.Clip = clip;
        }

        /// <summary>
        /// Draws a row item, then, if it is expanded, its visible children and its subtotal
        /// caption. It sets isDone once something reaches the bottom of the row area so callers
        /// stop. Item Bounds are grid units: Left and Right index row field levels, while Top and
        /// Height count item rows.
        /// </summary>
        private void PaintRowItem(Graphics g, CubeItem item, int x, int y, ref bool isDone)
        {
            int left = x + RowFields[item.Bounds.Left].Bounds.Left;
            // Item rows are MeasureRows data rows tall; with two measures in rows, RowHeight 20
            // and Bounds.Top 3, the item starts 120 pixels below the scrolled origin.
            int top = y + item.Bounds.Top * LayoutMetrics.MeasureRows * RowHeight;
            // Width runs from the left edge of the item's first level to the right edge of its
            // last, so an item whose bounds span several levels covers all their headers.
            int width = RowFields[item.Bounds.Right - 1].Bounds.Right - RowFields[item.Bounds.Left].Bounds.Left;
            int height = item.Bounds.Height * LayoutMetrics.MeasureRows * RowHeight;
            Rectangle itemRect = new Rectangle(left, top, width, height);
            DrawRowItem(g, itemRect, item);

            if (item.IsExpanded && item.SubItems.Count > 0)
            {
                // The children are searched from the same start index computed for the scrolled
                // first row.
                int firstIndex = item.SubItems.FindInsertIndex(vScrollBar.Value / LayoutMetrics.MeasureRows);
                for (int i = firstIndex; i < item.SubItems.Count; i++)
                {
                    PaintRowItem(g, item.SubItems[i], x, y, ref isDone);
                    if (isDone)
                    {
                        break;
                    }
                }

                // The subtotal is drawn only if the children did not already fill the area. It
                // takes the item's last item row, from the item's right edge to the last row
                // field's right edge.
                if (!isDone)
                {
                    height = LayoutMetrics.MeasureRows * RowHeight;
                    Rectangle totalRect = new Rectangle(itemRect.Right, itemRect.Bottom - height,
                        RowFields[RowFields.Count - 1].Bounds.Right - itemRect.Right, height);
                    DrawRowTotalCaption(g, totalRect, item);
                    // A subtotal that reaches the area bottom ends the whole traversal.
                    if (totalRect.Bottom >= Regions.BottomLeftArea.Bottom)
                    {
                        isDone = true;
                        return;
                    }
                }
            }
            else if (itemRect.Bottom >= Regions.BottomLeftArea.Bottom)
            {
                isDone = true;
            }
        }

        /// <summary>
        /// Mirrors PaintRowItem's geometry and traversal, so the two must stay in step. A press
        /// inside an item stops the search and toggles expansion when it hits the button. A press
        /// on a subtotal caption, or reaching the area bottom, also stops the search.
        /// </summary>
        private void HitTestRowItem(CubeItem item, int x, int y, int mouseX, int mouseY, ref bool isDone, ref bool isHit)
        {
            int left = x + RowFields[item.Bounds.Left].Bounds.Left;
            int top = y + item.Bounds.Top * LayoutMetrics.MeasureRows * RowHeight;
            int width = RowFields[item.Bounds.Right - 1].Bounds.Right - RowFields[item.Bounds.Left].Bounds.Left;
            int height = item.Bounds.Height * LayoutMetrics.MeasureRows * RowHeight;
            Rectangle itemRect = new Rectangle(left, top, width, height);

            if (itemRect.Contains(mouseX, mouseY))
            {
                isHit = true;
                isDone = true;
                // RebuildLayout recomputes the axis positions after the expand state changes, and
                // UpdateLayout then refreshes sizes, scroll ranges and the paint.
                if (ToggleExpand(item, itemRect, mouseX, mouseY))
                {
                    RowAxis.RebuildLayout();
                    UpdateLayout();
                }
                return;
            }

            // Children are searched only when the press was not on the item itself.
            if (item.IsExpanded && item.SubItems.Count > 0)
            {
                int firstIndex = item.SubItems.FindInsertIndex(vScrollBar.Value / LayoutMetrics.MeasureRows);
                for (int i = firstIndex; i < item.SubItems.Count; i++)
                {
                    HitTestRowItem(item.SubItems[i], x, y, mouseX, mouseY, ref isDone, ref isHit);
                    if (isDone)
                    {
                        break;
                    }
                }

                height = LayoutMetrics.MeasureRows * RowHeight;
                Rectangle totalRect = new Rectangle(itemRect.Right, itemRect.Bottom - height,
                    RowFields[RowFields.Count - 1].Bounds.Right - itemRect.Right, height);
                // A press on the subtotal caption hits nothing but still stops the search.
                if (totalRect.Contains(mouseX, mouseY))
                {
                    isDone = true;
                }
                if (totalRect.Bottom >= Regions.BottomLeftArea.Bottom)
                {
                    isDone = true;
                    return;
                }
            }
            else if (itemRect.Bottom >= Regions.BottomLeftArea.Bottom)
            {
                isDone = true;
            }
        }

        /// <summary>
        /// Column counterpart of HitTestRowItem. Bounds are transposed: Top and Height count item
        /// columns, while Left and Width count field levels.
        /// </summary>
        private void HitTestColumnItem(CubeItem item, int x, int y, int mouseX, int mouseY, ref bool isDone, ref bool isHit)
        {
            // An item column is TotalWidth pixels wide with measures in columns, otherwise
            // DataCellWidth.
            int left = x;
            if (LayoutMetrics.MeasuresInColumns)
            {
                left += item.Bounds.Top * Measures.TotalWidth;
            }
            else
            {
                left += item.Bounds.Top * DataCellWidth;
            }
            int top = y + item.Bounds.Left * RowHeight;
            int width;
            if (LayoutMetrics.MeasuresInColumns)
            {
                width = item.Bounds.Height * Measures.TotalWidth;
            }
            else
            {
                width = item.Bounds.Height * DataCellWidth;
            }
            int height = RowHeight * item.Bounds.Width;
            Rectangle itemRect = new Rectangle(left, top, width, height);

            if (itemRect.Contains(mouseX, mouseY))
            {
                isHit = true;
                isDone = true;
                if (ToggleExpand(item, itemRect, mouseX, mouseY))
                {
                    ColumnAxis.RebuildLayout();
                    UpdateLayout();
                }
                return;
            }

            if (item.IsExpanded && item.SubItems.Count > 0)
            {
                // The children start at the index for the first scrolled item column.
                int firstIndex = item.SubItems.FindInsertIndex(hScrollBar.Value / LayoutMetrics.MeasureColumns);
                for (int i = firstIndex; i < item.SubItems.Count; i++)
                {
                    HitTestColumnItem(item.SubItems[i], x, y, mouseX, mouseY, ref isDone, ref isHit);
                    if (isDone)
                    {
                        break;
                    }
                }

                if (LayoutMetrics.MeasuresInColumns)
                {
                    width = Measures.TotalWidth;
                }
                else
                {
                    width = DataCellWidth;
                }
                // The subtotal sits below the item in its last item column and covers the levels
                // beneath the item's own.
                Rectangle totalRect = new Rectangle(itemRect.Right - width, itemRect.Bottom,
                    width, (ColumnFields.Count - item.Bounds.Left - 1) * RowHeight);
                if (totalRect.Contains(mouseX, mouseY))
                {
                    isDone = true;
                }
                if (totalRect.Right >= Regions.ColumnFieldArea.Right)
                {
                    isDone = true;
                    return;
                }
            }
            else if (itemRect.Right >= Regions.ColumnFieldArea.Right)
            {
                isDone = true;
            }
        }

        /// <summary>
        /// Draws a column item with the same transposed geometry that HitTestColumnItem uses, then
        /// its visible children and its subtotal. isDone is set once the right edge of the column
        /// area is reached.
        /// </summary>
        private void PaintColumnItem(Graphics g, CubeItem item, int x, int y, ref bool isDone)
        {
            int left = x;
            if (LayoutMetrics.MeasuresInColumns)
            {
                left += item.Bounds.Top * Measures.TotalWidth;
            }
            else
            {
                left += item.Bounds.Top * DataCellWidth;
            }
            // Each level lies one row lower, so an item at level 1 starts RowHeight below the
            // origin.
            int top = y + item.Bounds.Left * RowHeight;
            int width;
            if (LayoutMetrics.MeasuresInColumns)
            {
                width = item.Bounds.Height * Measures.TotalWidth;
            }
            else
            {
                width = item.Bounds.Height * DataCellWidth;
            }
            // The height spans the item's field levels, so a collapsed item covering two levels is
            // two rows high.
            int height = RowHeight * item.Bounds.Width;
            Rectangle itemRect = new Rectangle(left, top, width, height);
            DrawColumnItem(g, itemRect, item);

            if (item.IsExpanded && item.SubItems.Count > 0)
            {
                int firstIndex = item.SubItems.FindInsertIndex(hScrollBar.Value / LayoutMetrics.MeasureColumns);
                for (int i = firstIndex; i < item.SubItems.Count; i++)
                {
                    PaintColumnItem(g, item.SubItems[i], x, y, ref isDone);
                    if (isDone)
                    {
                        break;
                    }
                }

                if (!isDone)
                {
                    if (LayoutMetrics.MeasuresInColumns)
                    {
                        width = Measures.TotalWidth;
                    }
                    else
                    {
                        width = DataCellWidth;
                    }
                    // The subtotal is one item column wide under the item's right end; for a
                    // level-0 item with three column fields, it is two rows high.
                    Rectangle totalRect = new Rectangle(itemRect.Right - width, itemRect.Bottom,
                        width, (ColumnFields.Count - item.Bounds.Left - 1) * RowHeight);
                    DrawColumnTotalCaption(g, totalRect, item);
                    if (totalRect.Right >= Regions.ColumnFieldArea.Right)
                    {
                        isDone = true;
                        return;
                    }
                }
            }
            else if (itemRect.Right >= Regions.ColumnFieldArea.Right)
            {
                isDone = true;
            }
        }

        /// <summary>
        /// The row height is the text height of a mixed-case alphabet in the current font plus six
        /// pixels, which leaves room for the three-pixel caption inset above and below.
        /// </summary>
        private void CalculateRowHeight()
        {
            using (Graphics g = CreateGraphics())
            {
                m_rowHeight = Size.Ceiling(g.MeasureString("ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz", this.Font)).Height + 6;
            }
        }

        /// <summary>
        /// The default data column width is the width of a sample money string plus the same six
        /// pixels of inset.
        /// </summary>
        private void CalculateDataCellWidth()
        {
            using (Graphics g = CreateGraphics())
            {
                m_dataCellWidth = Size.Ceiling(g.MeasureString("$XXXX.XX", this.Font)).Width + 6;
            }
        }

        protected override void InitLayout()
        {
            // Regions are first computed here; from then on OnLayout may recompute them.
            Regions.ComputeLayout();
            m_isLayoutInitialized = true;
            base.InitLayout();
        }

        protected override void OnFontChanged(EventArgs e)
        {
            // Row height and regions both depend on the font, so both are recomputed.
            CalculateRowHeight();
            Regions.ComputeLayout();
            base.OnFontChanged(e);
        }

        /// <summary>
        /// Returns row, column and page fields in that order; mouse routing hands an event to the
        /// first field whose bounds contain the point.
        /// </summary>
        private ArrayList GetAllFields()
        {
            ArrayList fields = new ArrayList(RowFields.Count + ColumnFields.Count + PageFields.Count);
            fields.AddRange(RowFields);
            fields.AddRange(ColumnFields);
            fields.AddRange(PageFields);
            return fields;
        }

        /// <summary>
        /// Ends a press. A pending drag or resize item receives the final x and runs only on a
        /// left-button release; otherwise the captured handler, a field header or the measure
        /// header gets the event. The finally block always clears the drag item and the captured
        /// handler, so every press starts fresh.
        /// </summary>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            try
            {
                if (DragItem != null)
                {
                    if (DragItem is RowResizeItem)
                    {
                        ((RowResizeItem)DragItem).CurrentX = e.X;
                    }
                    else if (DragItem is ColumnResizeItem)
                    {
                        ((ColumnResizeItem)DragItem).CurrentX = e.X;
                    }

                    // Only a left-button release runs the operation; with other buttons it ends
                    // without effect when finally clears it.
                    if (e.Button == MouseButtons.Left)
                    {
                        DragItem.Execute();
                    }
                }

                // A captured header handler gets the release, and the routing stops there.
                if (m_mouseHandler != null)
                {
                    m_mouseHandler.MouseUp(e);
                    return;
                }

                // Without a captured handler, the release goes to the field header under the
                // mouse, in GetAllFields order.
                foreach (CubeField field in GetAllFields())
                {
                    if (field.Bounds.Contains(e.X, e.Y))
                    {
                        field.MouseHandler.MouseUp(e);
                        return;
                    }
                }

                if (Measures.Count > 0 && Measures.Bounds.Contains(e.X, e.Y))
                {
                    Measures.MouseRelay.MouseUp(e);
                    return;
                }
            }
            finally
            {
                if (DragItem != null)
                {
                    DragItem = null;
                    Invalidate();
                }
                m_mouseHandler = null;
                base.OnMouseUp(e);
            }
        }

        /// <summary>
        /// During a drag, a move only updates the operation and repaints when its target changed;
        /// otherwise a captured handler gets the move. Without capture, hovering a divider shows
        /// the resize cursor, using the same divider strips as OnMouseDown. Finally, the move goes
        /// to the field or measure header under the mouse.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            try
            {
                if (DragItem != null)
                {
                    if (DragItem is ColumnDropOperation)
                    {
                        ColumnDropOperation dragOper = (ColumnDropOperation)DragItem;
                        // The control repaints only when the drop target changed, then clears the
                        // flag so the next move starts a fresh comparison.
                        UpdateDropTarget(e.X, e.Y);
                        if (dragOper.IsDirty)
                        {
                            Invalidate();
                            dragOper.ClearDirty();
                        }
                    }
                    else if (DragItem is MeasureDragItem)
                    {
                        MeasureDragItem measureDrag = (MeasureDragItem)DragItem;
                        UpdateMeasureOrientation(e.X, e.Y);
                        if (measureDrag.IsMoved)
                        {
                            Invalidate();
                            measureDrag.ClearMoved();
                        }
                    }
                    else if (DragItem is RowResizeItem)
                    {
                        ((RowResizeItem)DragItem).CurrentX = e.X;
                        Invalidate();
                    }
                    else if (DragItem is ColumnResizeItem)
                    {
                        ((ColumnResizeItem)DragItem).CurrentX = e.X;
                        Invalidate();
                    }
                    return;
                }

                if (m_mouseHandler != null)
                {
                    m_mouseHandler.MouseMove(e);
                    return;
                }

                Rectangle dataArea = Regions.BottomRightArea;
                // The resize cursor is offered only while no button holds capture.
                if (!Capture)
                {
                    if (LayoutMetrics.RowLevels > 0)
                    {
                        for (int i = 0; i < RowFields.Count; i++)
                        {
                            // A divider is a five-pixel strip centred on a right edge, from x - 2
                            // to x + 2, reaching from one row above the data area down to its
                            // bottom.
                            Rectangle divider = new Rectangle(RowFields[i].Bounds.Right - 2, dataArea.Top - RowHeight, 5, dataArea.Height + RowHeight);
                            if (divider.Contains(e.X, e.Y))
                            {
                                Cursor.Current = Cursors.SizeWE;
                                return;
                            }
                        }

                        if (LayoutMetrics.MeasuresInRows)
                        {
                            // With measures in rows, the right edge of the measure caption column
                            // is a divider too.
                            Rectangle divider = new Rectangle(Measures.Bounds.Right - 2, dataArea.Top - RowHeight, 5, dataArea.Height + RowHeight);
                            if (divider.Contains(e.X, e.Y))
                            {
                                Cursor.Current = Cursors.SizeWE;
                                return;
                            }
                        }
                    }
                    else if (Measures.Count > 0)
                    {
                        // Without row levels but with measures, the right edge of the single total
                        // column is the divider.
                        Rectangle divider = new Rectangle(Regions.BottomLeftArea.Right - 2, dataArea.Top - RowHeight, 5, dataArea.Height + RowHeight);
                        if (divider.Contains(e.X, e.Y))
                        {
                            Cursor.Current = Cursors.SizeWE;
                            return;
                        }
                    }

                    if (LayoutMetrics.MeasuresInColumns)
                    {
                        int x = dataArea.Left;
                        // Divider x accumulates column widths from the first visible column on.
                        for (int column = hScrollBar.Value; column < LayoutMetrics.DataSize.Width; column++)
                        {
                            int measureIndex = column % Measures.Count;
                            x += Measures[measureIndex].CaptionWidth;
                            Rectangle divider = new Rectangle(x - 2, dataArea.Top - RowHeight, 5, dataArea.Height + RowHeight);
                            // The search stops once the divider lies past the right edge of the
                            // data area.
                            if (x > dataArea.Right)
                            {
                                break;
                            }
                            if (divider.Contains(e.X, e.Y))
                            {
                                Cursor.Current = Cursors.SizeWE;
                                return;
                            }
                        }
                    }
                    else if (LayoutMetrics.DataSize.Width > 0)
                    {
                        int x = dataArea.Left;
                        for (int column = hScrollBar.Value; column < LayoutMetrics.DataSize.Width; column++)
                        {
                            x += DataCellWidth;
                            Rectangle divider = new Rectangle(x - 2, dataArea.Top - RowHeight, 5, dataArea.Height + RowHeight);
                            if (x > dataArea.Right)
                            {
                                break;
                            }
                            if (divider.Contains(e.X, e.Y))
                            {
                                Cursor.Current = Cursors.SizeWE;
                                return;
                            }
                        }
                    }
                }

                foreach (CubeField field in GetAllFields())
                {
                    if (field.Bounds.Contains(e.X, e.Y))
                    {
                        field.MouseHandler.MouseMove(e);
                        return;
                    }
                }

                if (Measures.Count > 0 && Measures.Bounds.Contains(e.X, e.Y))
                {
                    Measures.MouseRelay.MouseMove(e);
                    return;
                }
            }
            finally
            {
                base.OnMouseMove(e);
            }
        }

        /// <summary>
        /// Routes a press. It is ignored during a drag and sent to a captured handler if there is
        /// one. On a divider it starts a RowResizeItem or ColumnResizeItem; on a field or measure
        /// header, that header's handler is captured for the following events. Otherwise the row or
        /// column header area is hit tested for expand buttons.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            try
            {
                if (DragItem != null)
                {
                    return;
                }

                if (m_mouseHandler != null)
                {
                    m_mouseHandler.MouseDown(e);
                    return;
                }

                Rectangle dataArea = Regions.BottomRightArea;
                if (LayoutMetrics.RowLevels > 0)
                {
                    for (int i = 0; i < RowFields.Count; i++)
                    {
                        Rectangle divider = new Rectangle(RowFields[i].Bounds.Right - 2, dataArea.Top - RowHeight, 5, dataArea.Height + RowHeight);
                        if (divider.Contains(e.X, e.Y))
                        {
                            Cursor.Current = Cursors.SizeWE;
                            // Resizing a row field records the field; resizing the measure column
                            // leaves Field unset.
                            RowResizeItem resizeItem = new RowResizeItem(this);
                            resizeItem.Field = RowFields[i];
                            resizeItem.StartX = e.X;
                            DragItem = resizeItem;
                            return;
                        }
                    }

                    if (LayoutMetrics.MeasuresInRows)
                    {
                        Rectangle divider = new Rectangle(Measures.Bounds.Right - 2, dataArea.Top - RowHeight, 5, dataArea.Height + RowHeight);
                        if (divider.Contains(e.X, e.Y))
                        {
                            Cursor.Current = Cursors.SizeWE;
                            RowResizeItem resizeItem = new RowResizeItem(this);
                            resizeItem.StartX = e.X;
                            DragItem = resizeItem;
                            return;
                        }
                    }
                }
                else if (Measures.Count > 0)
                {
                    Rectangle divider = new Rectangle(Regions.BottomLeftArea.Right - 2, dataArea.Top - RowHeight, 5, dataArea.Height + RowHeight);
                    if (divider.Contains(e.X, e.Y))
                    {
                        Cursor.Current = Cursors.SizeWE;
                        RowResizeItem resizeItem = new RowResizeItem(this);
                        resizeItem.StartX = e.X;
                        DragItem = resizeItem;
                        return;
                    }
                }

                if (LayoutMetrics.MeasuresInColumns)
                {
                    int x = dataArea.Left;
                    for (int column = hScrollBar.Value; column < LayoutMetrics.DataSize.Width; column++)
                    {
                        int measureIndex = column % Measures.Count;
                        // Dividers sit at each column's right edge; with widths 50, 60 and 70 from
                        // the scrolled start, the first three are at Left + 50, + 110 and + 180.
                        x += Measures[measureIndex].CaptionWidth;
                        Rectangle divider = new Rectangle(x - 2, dataArea.Top - RowHeight, 5, dataArea.Height + RowHeight);
                        if (x > dataArea.Right)
                        {
                            break;
                        }
                        if (divider.Contains(e.X, e.Y))
                        {
                            Cursor.Current = Cursors.SizeWE;
                            // The resize item gets the measure index and the column's left x,
                            // which is the accumulated x minus this column's width. Below, -1 is
                            // passed when all data columns share DataCellWidth.
                            DragItem = new ColumnResizeItem(this, e.X, measureIndex, x - Measures[measureIndex].CaptionWidth);
                            return;
                        }
                    }
                }
                else if (LayoutMetrics.DataSize.Width > 0)
                {
                    int x = dataArea.Left;
                    for (int column = hScrollBar.Value; column < LayoutMetrics.DataSize.Width; column++)
                    {
                        x += DataCellWidth;
                        Rectangle divider = new Rectangle(x - 2, dataArea.Top - RowHeight, 5, dataArea.Height + RowHeight);
                        if (x > dataArea.Right)
                        {
                            break;
                        }
                        if (divider.Contains(e.X, e.Y))
                        {
                            Cursor.Current = Cursors.SizeWE;
                            DragItem = new ColumnResizeItem(this, e.X, -1, x - DataCellWidth);
                            return;
                        }
                    }
                }

                foreach (CubeField field in GetAllFields())
                {
                    if (field.Bounds.Contains(e.X, e.Y))
                    {
                        // The handler is kept so that the move and release that follow reach the
                        // same header, even after the mouse leaves its bounds.
                        m_mouseHandler = field.MouseHandler;
                        m_mouseHandler.MouseDown(e);
                        return;
                    }
                }

                if (Measures.Count > 0 && Measures.Bounds.Contains(e.X, e.Y))
                {
                    m_mouseHandler = Measures.MouseRelay;
                    m_mouseHandler.MouseDown(e);
                    return;
                }

                Rectangle rowArea = Regions.BottomLeftArea;
                // A press in the row header area is used only for expand buttons and is not passed
                // on to anything else.
                if (rowArea.Width > 0 && rowArea.Height > 0 && rowArea.Contains(e.X, e.Y))
                {
                    int x = rowArea.Left;
                    // Uses the same origin and start index as painting, so hits match what is
                    // drawn.
                    int y = rowArea.Top - vScrollBar.Value * RowHeight;
                    bool isDone = false;
                    bool isHit = false;
                    int firstIndex = RowRootNode.SubItems.FindInsertIndex(vScrollBar.Value / LayoutMetrics.MeasureRows);
                    for (int i = firstIndex; i < RowRootNode.SubItems.Count; i++)
                    {
                        HitTestRowItem(RowRootNode.SubItems[i], x, y, e.X, e.Y, ref isDone, ref isHit);
                        if (isDone)
                        {
                            return;
                        }
                    }
                    return;
                }

                Rectangle columnArea = Regions.ColumnFieldArea;
                if (columnArea.Width > 0 && columnArea.Height > 0 && columnArea.Contains(e.X, e.Y))
                {
                    int x = columnArea.Left;
                    int y = columnArea.Top + RowHeight;
                    // The scroll offset is computed as in painting, so hit positions match the
                    // drawn column headers.
                    int scrollOffset;
                    if (LayoutMetrics.MeasuresInColumns)
                    {
                        int groupCount = hScrollBar.Value / Measures.Count;
                        scrollOffset = Measures.TotalWidth * groupCount;
                        for (int i = 0; i < hScrollBar.Value - groupCount * Measures.Count; i++)
                        {
                            scrollOffset += Measures[i].CaptionWidth;
                        }
                    }
                    else
                    {
                        scrollOffset = DataCellWidth * hScrollBar.Value;
                    }
                    x -= scrollOffset;

                    bool isDone = false;
                    bool isHit = false;
                    int firstIndex = ColumnRootNode.SubItems.FindInsertIndex(hScrollBar.Value / LayoutMetrics.MeasureColumns);
                    for (int i = firstIndex; i < ColumnRootNode.SubItems.Count; i++)
                    {
                        HitTestColumnItem(ColumnRootNode.SubItems[i], x, y, e.X, e.Y, ref isDone, ref isHit);
                        if (isDone)
                        {
                            return;
                        }
                    }
                    return;
                }
            }
            finally
            {
                // A press that opened a modal popup has lost the capture once the popup closes.
                // Windows then sends MouseLeave, which drops the handler; Mono sends none, so
                // drop it here, and the next press goes where it lands.
                if (!Capture)
                {
                    m_mouseHandler = null;
                }
                base.OnMouseDown(e);
            }
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            if (m_mouseHandler != null)
            {
                // The captured handler is told that the mouse left and is then dropped.
                m_mouseHandler.MouseLeave(e);
            }
            m_mouseHandler = null;
            base.OnMouseLeave(e);
        }

        /// <summary>
        /// Rebuilds the button square drawn by DrawRowItem and DrawColumnItem and flips IsExpanded
        /// when the point lies inside it. Items without children have no button and return false.
        /// </summary>
        private bool ToggleExpand(CubeItem item, Rectangle itemRect, int x, int y)
        {
            if (item.SubItems.Count > 0)
            {
                itemRect = new Rectangle(itemRect.Left, itemRect.Top, itemRect.Width, RowHeight);
                itemRect.Inflate(-2, -2);
                int buttonSize = itemRect.Height;
                Rectangle buttonRect = new Rectangle(itemRect.Left, itemRect.Top, buttonSize, buttonSize);
                buttonRect.Inflate(-1, -1);
                if (buttonRect.Contains(x, y))
                {
                    item.IsExpanded = !item.IsExpanded;
                    return true;
                }
            }
            return false;
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            // Converts the wheel delta into notches and scrolls one data row per notch, downward
            // for negative deltas. With the standard 120 per notch, a delta of -240 moves two rows
            // down. The result is clamped to the row range.
            int delta = e.Delta / SystemInformation.MouseWheelScrollDelta;
            int value = vScrollBar.Value - delta;
            if (value < 0)
            {
                value = 0;
            }
            if (value > LayoutMetrics.DataSize.Height - 1)
            {
                value = LayoutMetrics.DataSize.Height - 1;
            }
            vScrollBar.Value = value;
            base.OnMouseWheel(e);
        }

        protected override void OnLayout(LayoutEventArgs levent)
        {
            // Before InitLayout has run, layout events leave the regions alone.
            if (m_isLayoutInitialized)
            {
                Regions.ComputeLayout();
            }
            base.OnLayout(levent);
        }

        public CubeItem RowRootNode
        {
            get
            {
                return RowAxis.RootNode;
            }
        }

        public CubeItem ColumnRootNode
        {
            get
            {
                return ColumnAxis.RootNode;
            }
        }

        public PivotLayoutCollection Axes
        {
            get
            {
                return m_axes;
            }
        }

        public PivotLayout RowAxis
        {
            get
            {
                // RowAxis and ColumnAxis resolve through the indexes that SwitchAxis swaps, so
                // every caller sees the current roles.
                return Axes[m_rowIndex];
            }
        }

        public PivotLayout ColumnAxis
        {
            get
            {
                return Axes[m_colIndex];
            }
        }

        public CubeFieldCollection RowFields
        {
            get
            {
                return RowAxis.Fields;
            }
        }

        public CubeFieldCollection ColumnFields
        {
            get
            {
                return ColumnAxis.Fields;
            }
        }

        public CubeFieldCollection PageFields
        {
            get
            {
                return m_pageFields;
            }
        }

        public MeasureCollection Measures
        {
            get
            {
                return m_dataFields;
            }
        }

        public CellStore CellIndex
		{
			get 
			{
				return m_cellIndex;
			}
		}
		
		public Color BorderColor 
		{
			get 
			{
				return m_lineColor;
			}
			set 
			{
				m_lineColor = value;
			}
		}
		
		/// <summary>
		/// Gets or sets the current drag or resize operation.
		/// </summary>
        public ActionBase DragItem
		{
			get 
			{
                return m_lastOperation;
			}
			set 
			{
                m_lastOperation = value;
			}
		}
		
		public void OnDragDrop(Point point, bool isInternal)
		{
            // Only a pending ColumnDropOperation is handled. It runs when isInternal is true and
            // is cleared and repainted in either case.
            if (this.DragItem is ColumnDropOperation)
			{
				if( isInternal )
				{
					this.DragItem.Execute();
				}
				this.DragItem = null;
				Invalidate();
			}
		}
		
		public void OnDragOver(Point point)
		{
            if (this.DragItem is ColumnDropOperation)
			{
                ColumnDropOperation dragOper = (ColumnDropOperation)this.DragItem;
				// The point arrives in screen coordinates and is mapped to client coordinates
				// before the drop target is found.
				Point pt = this.PointToClient(new Point(point.X, point.Y));
				UpdateDropTarget(pt.X, pt.Y);
				if( dragOper.IsDirty )
				{
					Invalidate();
					dragOper.ClearDirty();
				}
			}
		}
		
        private DataColumn GetDataColumn(DragEventArgs drgevent)
		{
			// Reads the DataColumn from the drag data; callers check first that one is present.
			return (DataColumn)(drgevent.Data.GetData(typeof(DataColumn)));
		}
		
        private void UpdateDragDropEffects(DragEventArgs drgevent)
		{
            // A drop is accepted, as a move, only for a DataColumn that belongs to the table shown
            // here; anything else gets no effect.
            if (!drgevent.Data.GetDataPresent(typeof(DataColumn)))
			{
                drgevent.Effect = DragDropEffects.None;
				return;
			}
            
			DataColumn dc = (DataColumn)(drgevent.Data.GetData(typeof(DataColumn)));
			// A column from another table, or one no longer in any table, is refused.
			if( dc.Table == null || dc.Table != this.Table )
			{
                drgevent.Effect = DragDropEffects.None;
				return;
			}
			drgevent.Effect = DragDropEffects.Move;
		}

		protected override void OnDragDrop(DragEventArgs drgevent)
		{
			UpdateDragDropEffects(drgevent);
            // The drop runs only if the data was still acceptable at release and a drop operation
            // is pending.
            if (drgevent.Effect != DragDropEffects.None
                && DragItem is ColumnDropOperation)
			{
				this.DragItem.Execute();
				this.DragItem = null;
			}
		    
			base.OnDragDrop (drgevent);
		}

		protected override void OnDragOver(DragEventArgs drgevent)
		{
            UpdateDragDropEffects(drgevent);
            if (drgevent.Effect != DragDropEffects.None
                && this.DragItem is ColumnDropOperation)
            {
                ColumnDropOperation dragOper = (ColumnDropOperation)this.DragItem;
				Point pt = this.PointToClient(new Point(drgevent.X, drgevent.Y));
				UpdateDropTarget(pt.X, pt.Y);
				if( dragOper.IsDirty )
				{
					Invalidate();
					dragOper.ClearDirty();
				}
			}
		    
			base.OnDragOver(drgevent);
		}

		protected override void OnDragEnter(DragEventArgs drgevent)
		{
            UpdateDragDropEffects(drgevent);
            if (drgevent.Effect != DragDropEffects.None)
			{
                // A drag entering with an acceptable column starts a ColumnDropOperation, which
                // OnDragOver keeps updating and OnDragDrop runs.
                DragItem = new ColumnDropOperation(this, GetDataColumn(drgevent), true);
			}
		    
			base.OnDragEnter (drgevent);
		}

		protected override void OnDragLeave(EventArgs e)
		{
            // Leaving the control cancels the pending drop.
            DragItem = null;
			base.OnDragLeave (e);
		}
		
        /// <summary>
        /// Determines where a dragged field would be dropped for the point (x,y).
        /// </summary>
        public void UpdateDropTarget(int x, int y)
		{
            // Every return passes through the finally block, which copies these defaults, or the
            // values found, into the drag operation. The data area makes the field a measure, a
            // header gives an insertion index among that axis's headers, an empty row, column or
            // page area appends at the end, and any other point leaves no target.
            CubeFieldCollection collection = null;
            int index = 0;
            bool isMouseOnDivider = false;
            bool isOnFieldHeader = true;
            bool isInDataGridRect = false;

            try
            {
                if (Regions.BottomRightArea.Contains(x, y))
                {
                    isInDataGridRect = true;
                    return;
                }

                // Row headers are tested first, so where header rectangles overlap, row fields
                // win.
                index = TestOnFieldHeader(RowFields, x, y, out isMouseOnDivider);
                if (index >= 0)
                {
                    collection = RowFields;
                    return;
                }

                // Only the column header test treats a point in a header's middle third as
                // reordering and stops there; this call overwrites the flag left by the row header
                // test.
                index = TestOnFieldHeader(ColumnFields, x, y, out isMouseOnDivider);
                if (isMouseOnDivider)
                {
                    return;
                }

                if (index >= 0)
                {
                    collection = ColumnFields;
                    return;
                }

                index = TestOnFieldHeader(PageFields, x, y, out isMouseOnDivider);
                if (index >= 0)
                {
                    collection = PageFields;
                    return;
                }

                // From here on the point is not on any header, so the target is inactive and the
                // field would be appended at the end.
                isOnFieldHeader = false;

                if (Regions.BottomLeftArea.Contains(x, y))
                {
                    collection = RowFields;
                    index = RowFields.Count;
                    return;
                }

                if (Regions.ColumnFieldArea.Contains(x, y))
                {
                    collection = ColumnFields;
                    index = ColumnFields.Count;
                    return;
                }

                // The page area accepts drops only while it is shown.
                if (PageFields.Visible && Regions.PageArea.Contains(x, y))
                {
                    collection = PageFields;
                    index = PageFields.Count;
                }
            }
            finally
            {
                // The cast assumes this method is only called while a ColumnDropOperation is in
                // progress, as every caller checks.
                ColumnDropOperation dragOper = (ColumnDropOperation)DragItem;
                dragOper.IsMeasure = isInDataGridRect;
                dragOper.TargetFields = collection;
                dragOper.TargetIndex = index;
                dragOper.IsReordering = isMouseOnDivider;
                dragOper.IsActive = isOnFieldHeader;
            }
		}
		
        public void UpdateMeasureOrientation(int x, int y)
		{
			// A single measure can only go to the page area, while several measures can go to the
			// row or column header area. Any other point gives None, for which OnPaint frames
			// nothing.
			MeasureDragItem measureDrag = (MeasureDragItem)DragItem;
			if( Measures.Count == 1 )
			{
                if (Regions.PageArea.Contains(x, y))
				{
                    measureDrag.Orientation = FieldOrientation.Page;
				}
				else
				{
                    measureDrag.Orientation = FieldOrientation.None;
				}
			}
			else
			{
                if (Regions.BottomLeftArea.Contains(x, y))
				{
                    measureDrag.Orientation = FieldOrientation.Row;
				}
                else if (Regions.ColumnFieldArea.Contains(x, y))
				{
                    measureDrag.Orientation = FieldOrientation.Column;
				}
				else
				{
                    measureDrag.Orientation = FieldOrientation.None;
				}
			}
		}

	    /// <summary>
        /// Tests if point (x,y) is on a field header in the specified field collection.
        /// </summary>
        /// <returns>The drop position among the field headers, or -1.</returns>
        private int TestOnFieldHeader(CubeFieldCollection fieldCollection, int x, int y, out bool isMouseOnDivider)
		{
            // Splits each header into thirds: the left third returns its index (insert before),
            // the right third returns index + 1 (insert after), and the middle sets
            // isMouseOnDivider and keeps looking. For a 90-pixel header starting at 200, x = 210
            // returns i, x = 280 returns i + 1 and x = 245 sets the flag; -1 means no insertion
            // point.
            isMouseOnDivider = false;

            for (int i = 0; i < fieldCollection.Count; i++)
            {
                CubeField field = fieldCollection[i];
                Rectangle r = field.Bounds;
                int toleranceWidth = r.Width / 3;
                if (r.Contains(x, y))
                {
                    if (x < r.Left + toleranceWidth)
                    {
                        return i;
                    }
                    else if (x > r.Right - toleranceWidth)
                    {
                        return (i + 1);
                    }
                    else
                    {
                        isMouseOnDivider = true;
                    }
                }
            }
			
			return -1;
		}

        /// <summary>
        /// Finds the measure given the data column in the table.
        /// </summary>
        public Measure FindMeasure(DataColumn dataColumn)
		{
			// Returns the first measure bound to the column, or null when none is.
			for(int i=0; i<Measures.Count; i++)
			{
				if(Measures[i].DataColumn == dataColumn)
				{
					return Measures[i];
				}
			}
			return null;
		}

        /// <summary>
        /// Tries to find the field given its represented data column.
        /// </summary>
		public bool FindFieldByColumn(DataColumn dataColumn, out CubeFieldCollection collection, out int index)
		{
			// Searches in row, column, page order, and the first collection holding the column
			// wins. On failure, collection is null and index is 0.
			collection = null;
			index = 0;
			
            int found = RowFields.IndexOfDataColumn(dataColumn);
			if( found >= 0 )
			{
                collection = RowFields;
                index = found;
				return true;
			}

            found = ColumnFields.IndexOfDataColumn(dataColumn);
			if( found >= 0 )
			{
                collection = ColumnFields;
                index = found;
				return true;
			}

			found = PageFields.IndexOfDataColumn(dataColumn);
			if( found >= 0 )
			{
				collection = PageFields;
                index = found;
				return true;
			}

			return false;
		}

        private int NumberOfSuspends
        {
            get { return m_suspendCount; }
            set
            {
                // Only real changes touch the scroll bars. Each change repaints, so the suspension
                // notice appears or disappears with them.
                if (m_suspendCount != value)
                {
                    m_suspendCount = value;
                    if (m_suspendCount > 0) // Suspend scrollbars and graphics refreshes.
                    {
                        vScrollBar.Visible = false;
                        hScrollBar.Visible = false;
                        Invalidate();
                    }
                    else // Restore appearance.
                    {
                        vScrollBar.Visible = true;
                        hScrollBar.Visible = true;
                        Invalidate();
                    }
                }
            }
        }

        /// <summary>
        /// Prevents configuration refreshes so a series of configurations can be done and then resumed
        /// using a single refresh.
        /// </summary>
        public void SuspendConfig()
        {
            // Calls nest, and each one must be matched by one ResumeConfig.
            NumberOfSuspends++;
        }
        public void ResumeConfig()
        {
            // An unmatched resume throws instead of taking the count below zero.
            if (NumberOfSuspends == 0)
            {
                throw new CubeException(ResourceText.GetErrorMessage("ConfigNotSuspended"));
            }
            NumberOfSuspends--;
            // Only the outermost resume refreshes, and only if a refresh was requested meanwhile.
            // RefreshCube runs after the count is back at zero, so it is not deferred again.
            if (NumberOfSuspends == 0 
                && m_isNeedFireing)
            {
                RefreshCube();
                m_isNeedFireing = false;
            }
        }

        /// <summary>
        /// Switches the vertical and horizontal sets of headers.
        /// </summary>
        public void SwitchAxis()
		{
            // Swapping the indexes exchanges RowAxis and ColumnAxis without touching items or
            // cells, because cell keys follow axis order rather than role.
            int temp = m_rowIndex;
            m_rowIndex = m_colIndex;
            m_colIndex = temp;

            // Measures run along one side only when there are several; flipping their orientation
            // keeps them with the same axis after the swap.
            if (Measures.Count > 1)
            {
                if (Measures.Orientation == FieldOrientation.Row)
                {
                    Measures.Orientation = FieldOrientation.Column;
                }
                else
                {
                    Measures.Orientation = FieldOrientation.Row;
                }
            }

            UpdateLayout();
		}

        /// <summary>
        /// Recomputes the metrics, the regions and the scroll bars, then repaints.
        /// </summary>
        public void UpdateLayout()
		{
            // Metrics come first because the regions and scroll ranges read DataSize and the level
            // counts from them.
            LayoutMetrics.ComputeLayout();
            Regions.ComputeLayout();
            UpdateVerticalScroll();
            UpdateHorizontalScroll();
            Invalidate();
		}
		
		public void PrintPreview()
		{
			// Nothing is previewed when no row field, column field or measure is configured.
			if( RowFields.Count == 0 
                && ColumnFields.Count == 0
                && Measures.Count == 0 )
			{
				PaintHelper.ShowInformation(this, ResourceText.GetErrorMessage("NothingToPrint"));
				return;
			}
			
			// Mono's preview dialog leaves its own controller on the document, through which a
			// later Print sends nothing to the printer; the one it had is put back.
			PrintController controller = m_printDocument.PrintController;
			try
			{
				// Errors raised while the preview renders are shown in a message box.
				m_printPreview.ShowDialog();
			} 
			catch(Exception ex)
			{
				PaintHelper.ShowError(this, ex.Message);
			} 
			finally
			{
				m_printDocument.PrintController = controller;
				// Release page info.
				m_lastPage = null;
			}
		}

		public void ShowPageSetup()
		{
			// This dialog displays its own error information.
			m_pageSetup.ShowDialog();
		}
		
		public void Print()
		{
			if( RowFields.Count == 0 
                && ColumnFields.Count == 0
                && Measures.Count == 0 )
			{
				PaintHelper.ShowInformation(this, ResourceText.GetErrorMessage("NothingToPrint"));
				return;
			}
			
			// The print dialog shares the document, so the printer chosen there is the one used.
			// m_lastPage is cleared afterwards, so a failed or cancelled run leaves no paging
			// state behind.
			if(m_printDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
			{
				try
				{
					// Printing calls the PrintPage handler set up in the constructor once per
					// page.
					m_printDocument.Print();
				} 
				catch(Exception ex)
				{
					PaintHelper.ShowError(this, ex.Message);
				}
				finally
				{
					// Release page info.
					m_lastPage = null;
				}
			}
		}

        /// <summary>
        /// Prints the row headers for rows firstRowIndex up to firstRowIndex + rowCount - 1. Item
        /// origins are shifted up by the first row, and each box is cut to the page's top and
        /// bottom, so items continued from or onto another page print only their part here.
        /// </summary>
        private void PrintRowFieldData(Graphics g, Rectangle printRect, int firstRowIndex, int rowCount)
        {
            if (LayoutMetrics.RowLevels == 0)
            {
                // Without row levels, a single 'All' box one row high stands for the grand total
                // row.
                Rectangle allRect = new Rectangle(printRect.Left, printRect.Top, printRect.Width, RowHeight);
                g.DrawRectangle(Pens.Black, allRect);
                DrawCaption(g, allRect, ResourceText.GetString("All"));
                return;
            }

            int x = printRect.Left;
            int y = printRect.Top - firstRowIndex * RowHeight;
            bool isDone = false;
            // The start item comes from the page's first data row, converted to item rows.
            int firstIndex = RowRootNode.SubItems.FindInsertIndex(firstRowIndex / LayoutMetrics.MeasureRows);
            for (int i = firstIndex; i < RowRootNode.SubItems.Count; i++)
            {
                PrintRowItem(RowRootNode.SubItems[i], g, printRect, x, y, firstRowIndex, rowCount, ref isDone);
                if (isDone)
                {
                    break;
                }
            }

            if (!isDone && RowFields.Count > 0)
            {
                int cellTop = y + (RowItems.Count - 1) * LayoutMetrics.MeasureRows * RowHeight;
                int cellWidth = RowFields[RowFields.Count - 1].Bounds.Right - RowFields[0].Bounds.Left;
                int cellHeight = LayoutMetrics.MeasureRows * RowHeight;
                int pageBottom = printRect.Top + rowCount * RowHeight;
                // The grand total box is clamped to the page in the same way as the item boxes.
                Rectangle cellRect = Rectangle.FromLTRB(x, Math.Max(cellTop, printRect.Top),
                    x + cellWidth, Math.Min(cellTop + cellHeight, pageBottom));
                g.DrawRectangle(Pens.Black, cellRect);
                DrawCaption(g, cellRect, ResourceText.GetString("All"));
            }

            if (LayoutMetrics.MeasuresInRows)
            {
                // The measure caption column sits at the right of the row header area; a 200-wide
                // row area with an 80-wide measure column puts captions at printRect.Left + 120.
                x = Regions.BottomLeftArea.Width - Measures.Bounds.Width + printRect.Left;
                y = printRect.Top;
                // Captions stop at the last data row or at the page end, whichever comes first;
                // with 30 rows in all and a page starting at row 20 holding 15 rows, they stop
                // after row 29.
                int lastRow = Math.Min(RowItems.Count * LayoutMetrics.MeasureRows, firstRowIndex + rowCount);
                for (int row = firstRowIndex; row < lastRow; row++)
                {
                    int measureIndex = row % Measures.Count;
                    Rectangle cellRect = new Rectangle(x, y, Measures.Bounds.Width, RowHeight);
                    g.DrawRectangle(Pens.Black, cellRect);
                    DrawCaption(g, cellRect, Measures[measureIndex].Caption);
                    y += RowHeight;
                }
            }
        }

        /// <summary>
        /// Row position and height are in data rows (item rows times MeasureRows), and columns are
        /// in field levels. Each level's x moves right by the parent field's Width.
        /// </summary>
        private void PrintRowItem(CubeItem item, Graphics g, Rectangle printRect, int x, int y,
            int firstRowIndex, int rowCount, ref bool isDone)
        {
            Rectangle itemRect = new Rectangle(item.Bounds.Left, item.Bounds.Top * LayoutMetrics.MeasureRows,
                item.Bounds.Width, item.Bounds.Height * LayoutMetrics.MeasureRows);

            int pageBottom = printRect.Top + rowCount * RowHeight;
            int cellX = x;
            // Width runs from the item's first level to its last, using the on-screen field
            // bounds.
            int cellWidth = RowFields[itemRect.Right - 1].Bounds.Right - RowFields[itemRect.Left].Bounds.Left;
            // With MeasureRows 2, firstRowIndex 40 and Bounds.Top 25, the item starts at data row
            // 50, ten rows below the page top.
            int cellTop = y + itemRect.Top * RowHeight;
            int cellBottom = y + itemRect.Bottom * RowHeight;
            // Clamping to the page keeps the parts of items that belong to earlier or later pages
            // off this one.
            Rectangle cellRect = Rectangle.FromLTRB(cellX, Math.Max(cellTop, printRect.Top), cellX + cellWidth,
                Math.Min(cellBottom, pageBottom));
            g.DrawRectangle(Pens.Black, cellRect);
            DrawCaption(g, cellRect, item.Key.ToString());

            if (item.IsExpanded && item.SubItems.Count > 0)
            {
                int firstIndex = item.SubItems.FindInsertIndex(firstRowIndex / LayoutMetrics.MeasureRows);
                x += item.Field.Width;
                for (int i = firstIndex; i < item.SubItems.Count; i++)
                {
                    PrintRowItem(item.SubItems[i], g, printRect, x, y, firstRowIndex, rowCount, ref isDone);
                    if (isDone)
                    {
                        break;
                    }
                }

                if (!isDone)
                {
                    // Draw a rectangle and a caption as the subtotal.
                    cellX = cellRect.Right;
                    // The subtotal runs from the item's field to the right edge of the last row
                    // field, on the item's last item row.
                    cellWidth = RowFields[RowFields.Count - 1].Bounds.Right - item.Field.Bounds.Right;
                    int totalHeight = LayoutMetrics.MeasureRows * RowHeight;
                    cellTop = cellBottom - totalHeight;
                    cellRect = Rectangle.FromLTRB(cellX, Math.Max(cellTop, printRect.Top), cellX + cellWidth,
                        Math.Min(cellBottom, pageBottom));
                    g.DrawRectangle(Pens.Black, cellRect);
                    DrawCaption(g, cellRect, ResourceText.GetString("AggNodeCaption", item.Key));

                    // isDone is set once an item ends at or past the page's last row, which stops
                    // the traversal.
                    if (itemRect.Bottom >= firstRowIndex + rowCount)
                    {
                        isDone = true;
                        return;
                    }
                }
            }
            else if (itemRect.Bottom >= firstRowIndex + rowCount)
            {
                isDone = true;
            }
        }

        /// <summary>
        /// Prints the column headers for the page's data columns. x is shifted left by the width of
        /// the columns before firstColIndex, and pageRight is the x where the page's last column
        /// ends, so boxes are cut to the page's left and right edges.
        /// </summary>
        private void PrintColumnFieldData(Graphics g, Rectangle printRect, int firstColIndex, int columnCount)
        {
            if (LayoutMetrics.ColumnLevels == 0)
            {
                Rectangle allRect = new Rectangle(printRect.Left, printRect.Top, DataCellWidth, RowHeight);
                g.DrawRectangle(Pens.Black, allRect);
                DrawCaption(g, allRect, ResourceText.GetString("All"));
                return;
            }

            int x = printRect.Left;
            int scrollOffset = 0;
            if (LayoutMetrics.MeasuresInColumns)
            {
                int groupCount = firstColIndex / Measures.Count;
                scrollOffset = Measures.TotalWidth * groupCount;
                for (int i = 0; i < firstColIndex - groupCount * Measures.Count; i++)
                {
                    scrollOffset += Measures[i].CaptionWidth;
                }
            }
            else
            {
                scrollOffset = DataCellWidth * firstColIndex;
            }
            x -= scrollOffset;

            int y = printRect.Top;
            int lastColumn = firstColIndex + columnCount;
            // Uses the same group-and-remainder sum as the scroll offset; with measure widths 50,
            // 60 and 70 and lastColumn 7, two full groups give 360 and one more measure 50, so
            // pageRight is x + 410.
            int pageRight = x;
            if (LayoutMetrics.MeasuresInColumns)
            {
                int groupCount = lastColumn / Measures.Count;
                pageRight += Measures.TotalWidth * groupCount;
                for (int i = 0; i < lastColumn - groupCount * Measures.Count; i++)
                {
                    pageRight += Measures[i].CaptionWidth;
                }
            }
            else
            {
                pageRight += DataCellWidth * lastColumn;
            }

            bool isDone = false;
            int firstIndex = ColumnRootNode.SubItems.FindInsertIndex(firstColIndex / LayoutMetrics.MeasureColumns);
            for (int i = firstIndex; i < ColumnRootNode.SubItems.Count; i++)
            {
                PrintColumnItem(ColumnRootNode.SubItems[i], g, printRect, x, y, firstColIndex, columnCount, pageRight, ref isDone);
                if (isDone)
                {
                    break;
                }
            }

            if (!isDone && ColumnFields.Count > 0)
            {
                int totalX = x;
                if (LayoutMetrics.MeasuresInColumns)
                {
                    totalX += Measures.TotalWidth * (ColumnItems.Count - 1);
                }
                else
                {
                    totalX += DataCellWidth * (ColumnItems.Count - 1);
                }
                int totalWidth;
                if (LayoutMetrics.MeasuresInColumns)
                {
                    totalWidth = Measures.TotalWidth;
                }
                else
                {
                    totalWidth = DataCellWidth;
                }
                int totalHeight = ColumnFields.Count * RowHeight;
                // The grand total box is clamped horizontally to the page like the item boxes.
                Rectangle cellRect = Rectangle.FromLTRB(Math.Max(totalX, printRect.Left), y,
                    Math.Min(totalX + totalWidth, pageRight), y + totalHeight);
                g.DrawRectangle(Pens.Black, cellRect);
                DrawCaption(g, cellRect, ResourceText.GetString("All"));
            }

            // The measure caption row under the column headers prints one caption per data column
            // of the page.
            if (LayoutMetrics.MeasuresInColumns)
            {
                x = printRect.Left;
                y = printRect.Top + ColumnFields.Count * RowHeight;
                lastColumn = Math.Min(ColumnItems.Count * LayoutMetrics.MeasureColumns, firstColIndex + columnCount);
                for (int column = firstColIndex; column < lastColumn; column++)
                {
                    int measureIndex = column % Measures.Count;
                    Rectangle cellRect = new Rectangle(x, y, Measures[measureIndex].CaptionWidth, RowHeight);
                    g.DrawRectangle(Pens.Black, cellRect);
                    DrawCaption(g, cellRect, Measures[measureIndex].Caption);
                    x += Measures[measureIndex].CaptionWidth;
                }
            }
        }

        /// <summary>
        /// Column counterpart of PrintRowItem with transposed Bounds. Each deeper level prints one
        /// row lower, and boxes are cut to the page's horizontal extent.
        /// </summary>
        private void PrintColumnItem(CubeItem item, Graphics g, Rectangle printRect, int x, int y,
            int firstColIndex, int columnCount, int pageRight, ref bool isDone)
        {
            int cellLeft = x;
            if (LayoutMetrics.MeasuresInColumns)
            {
                cellLeft += item.Bounds.Top * Measures.TotalWidth;
            }
            else
            {
                cellLeft += item.Bounds.Top * DataCellWidth;
            }
            int cellTop = y;
            int cellWidth;
            if (LayoutMetrics.MeasuresInColumns)
            {
                cellWidth = item.Bounds.Height * Measures.TotalWidth;
            }
            else
            {
                cellWidth = item.Bounds.Height * DataCellWidth;
            }
            int cellHeight = RowHeight * item.Bounds.Width;
            int cellRight = cellLeft + cellWidth;
            Rectangle cellRect = Rectangle.FromLTRB(Math.Max(printRect.Left, cellLeft), cellTop,
                Math.Min(pageRight, cellRight), cellTop + cellHeight);
            g.DrawRectangle(Pens.Black, cellRect);
            DrawCaption(g, cellRect, item.Key.ToString());

            if (item.IsExpanded && item.SubItems.Count > 0)
            {
                int firstIndex = item.SubItems.FindInsertIndex(firstColIndex / LayoutMetrics.MeasureColumns);
                // Children are one level deeper, so they print one row lower.
                y += RowHeight;
                for (int i = firstIndex; i < item.SubItems.Count; i++)
                {
                    PrintColumnItem(item.SubItems[i], g, printRect, x, y, firstColIndex, columnCount, pageRight, ref isDone);
                    if (isDone)
                    {
                        break;
                    }
                }

                if (!isDone)
                {
                    // Draw a rectangle and a caption as subtotal.
                    if (LayoutMetrics.MeasuresInColumns)
                    {
                        cellWidth = Measures.TotalWidth;
                    }
                    else
                    {
                        cellWidth = DataCellWidth;
                    }
                    // The subtotal sits under the item at its right end, one item column wide,
                    // covering the remaining levels.
                    cellLeft = cellRight - cellWidth;
                    cellTop = cellRect.Bottom;
                    cellHeight = (ColumnFields.Count - item.Bounds.Left - 1) * RowHeight;
                    cellRect = Rectangle.FromLTRB(Math.Max(cellLeft, printRect.Left), cellTop,
                        Math.Min(cellRight, pageRight), cellTop + cellHeight);
                    g.DrawRectangle(Pens.Black, cellRect);
                    DrawCaption(g, cellRect, ResourceText.GetString("AggNodeCaption", item.Key));

                    // Bounds.Bottom times MeasureColumns is where the item ends in data columns;
                    // reaching the page's last column stops the traversal.
                    if (item.Bounds.Bottom * LayoutMetrics.MeasureColumns >= firstColIndex + columnCount)
                    {
                        isDone = true;
                        return;
                    }
                }
            }
            else if (item.Bounds.Bottom * LayoutMetrics.MeasureColumns >= firstColIndex + columnCount)
            {
                isDone = true;
            }
        }
		
		/// <summary>
		/// Fills the header row: the page number text right-aligned in a box sized to its measured
		/// width plus six pixels, and one boxed caption per measure starting from the left edge.
		/// </summary>
		private void PrintPageNumber(Graphics g, Rectangle printRect)
		{
			// Create right aligned page header.
			String showstring = ResourceText.GetString("PageNumber", m_lastPage.PageNumber);
			int displayWidth = Size.Ceiling(g.MeasureString(showstring, this.Font)).Width + 6;

			Rectangle pageRect = new Rectangle(printRect.Right - displayWidth, printRect.Top, displayWidth, RowHeight);
			DrawCaption(g, pageRect, showstring);

			// Print measure captions.
			int dataX = printRect.Left;
			int dataY = printRect.Top;

			for(int i=0; i<Measures.Count; i++)
			{
				int captionWidth = Size.Ceiling(g.MeasureString(Measures[i].Caption, this.Font)).Width + 6;
				Rectangle rect = new Rectangle(dataX, dataY, captionWidth, RowHeight);
				
                using (Pen p = new Pen(Color.Black, 2.0f))
                {
                    g.DrawRectangle(p, rect);
                }
				DrawCaption(g, rect, Measures[i].Caption);
				dataX += captionWidth;
			}
		}
		
		/// <summary>
		/// Prints one box per row field, labelled with its column name and sized by the field's
		/// Width, plus a 'Data' box when several measures run in rows.
		/// </summary>
		private void PrintRowFieldHeader(Graphics g, Rectangle printRect)
		{
			int dataX = printRect.Left;
			int dataY = printRect.Top;

            for (int i = 0; i < RowFields.Count; i++)
            {
                // Boxes use the field's Width, the same step PrintRowItem uses across levels.
                Rectangle cellRect = new Rectangle(dataX, dataY, RowFields[i].Width, RowHeight);
                using (Pen p = new Pen(Color.Black, 2.0f))
                {
                    g.DrawRectangle(p, cellRect);
                }
                DrawCaption(g, cellRect, RowFields[i].DataColumn.ColumnName);
                dataX += cellRect.Width;
            }

            if (Measures.Count > 1 && Measures.Orientation == FieldOrientation.Row)
            {
                Rectangle cellRect = new
                    Rectangle(dataX, dataY,
                    Measures.Bounds.Width, Measures.Bounds.Height);
                using (Pen p = new Pen(Color.Black, 2.0f))
                {
                    g.DrawRectangle(p, cellRect);
                }
                DrawCaption(g, cellRect, ResourceText.GetString("Data"));
            }
		}
		
		/// <summary>
		/// Column counterpart of PrintRowFieldHeader, laid out left to right in the column fields
		/// row.
		/// </summary>
		private void PrintColumnFieldHeader(Graphics g, Rectangle printRect)
		{
			int dataX = printRect.Left;
			int dataY = printRect.Top;

            for (int i = 0; i < ColumnFields.Count; i++)
            {
                Rectangle cellRect = new Rectangle(dataX, dataY, ColumnFields[i].Width, RowHeight);
                using (Pen p = new Pen(Color.Black, 2.0f))
                {
                    g.DrawRectangle(p, cellRect);
                }
                DrawCaption(g, cellRect, ColumnFields[i].DataColumn.ColumnName);
                dataX += cellRect.Width;
            }

            if (Measures.Count > 1 && Measures.Orientation == FieldOrientation.Column)
            {
                Rectangle cellRect = new
                    Rectangle(dataX, dataY, Measures.Bounds.Width, Measures.Bounds.Height);
                using (Pen p = new Pen(Color.Black, 2.0f))
                {
                    g.DrawRectangle(p, cellRect);
                }
                DrawCaption(g, cellRect, ResourceText.GetString("Data"));
            }
		}

        /// <summary>
        /// Prints data cells.
        /// </summary>
		private void PrintAggregateData(Graphics g, Rectangle printRect, 
			int firstRowIndex, int rowCount,
			int firstColIndex, int columnCount)
		{
            // Both loops stop at the page's extent or the grid's, whichever comes first, so the
            // last page prints only the remaining rows and columns. Each index is split into items
            // and a measure as on screen.
            int y = printRect.Top;
            for (int row = firstRowIndex; row < firstRowIndex + rowCount && row < LayoutMetrics.DataSize.Height; row++)
            {
                int x = printRect.Left;
                for (int column = firstColIndex; column < firstColIndex + columnCount && column < LayoutMetrics.DataSize.Width; column++)
                {
                    int measureIndex = 0;
                    int rowIndex = row;
                    int colIndex = column;
                    if (LayoutMetrics.MeasuresInRows)
                    {
                        measureIndex = row % Measures.Count;
                        rowIndex = row / Measures.Count;
                    }
                    if (LayoutMetrics.MeasuresInColumns)
                    {
                        measureIndex = column % Measures.Count;
                        colIndex = column / Measures.Count;
                    }

                    CubeItem rowKey = (CubeItem)RowItems[rowIndex];
                    CubeItem colKey = (CubeItem)ColumnItems[colIndex];
                    CubeCell cell;
                    // Builds the cell key in the same axis order as in painting.
                    if (m_rowIndex == 0)
                    {
                        cell = CellIndex[new CubeItem[] { rowKey, colKey }];
                    }
                    else
                    {
                        cell = CellIndex[new CubeItem[] { colKey, rowKey }];
                    }

                    // Column widths match the printed column headers: the caption width per
                    // measure, or DataCellWidth.
                    int cellWidth = LayoutMetrics.MeasuresInColumns ? Measures[measureIndex].CaptionWidth : DataCellWidth;
                    Rectangle printCell = new Rectangle(x, y, cellWidth, RowHeight);
                    g.DrawRectangle(Pens.Black, printCell);

                    if (cell != null)
                    {
                        String showstring = cell.MeasureValues[measureIndex].Value.ToString(
                            Measures[measureIndex].FormatString);
                        DrawData(g, printCell, showstring);
                    }
                    x += cellWidth;
                }
                y += RowHeight;
            }
		}

        /// <summary>
        /// Adds an item's header to the HTML row of its first data row, offset by the column header
        /// rows, spanning its data rows and field levels. It then adds the children and a subtotal
        /// cell spanning the remaining levels on the item's last MeasureRows rows.
        /// </summary>
        private void ExportRowItem(CubeItem item, HtmlTable exportGrid)
        {
            Rectangle itemRect = new Rectangle(item.Bounds.Left, item.Bounds.Top * LayoutMetrics.MeasureRows,
                item.Bounds.Width, item.Bounds.Height * LayoutMetrics.MeasureRows);
            HtmlRow exportRow = exportGrid.GetRow(itemRect.Top + LayoutMetrics.ColumnLevels);
            exportRow.AddCell(item.Key.ToString(), itemRect.Height, itemRect.Width);

            if (item.IsExpanded && item.SubItems.Count > 0)
            {
                for (int i = 0; i < item.SubItems.Count; i++)
                {
                    ExportRowItem(item.SubItems[i], exportGrid);
                }

                // With three row fields, an item at level 0 spans one level, so its subtotal spans
                // levels 1 and 2.
                int colSpan = RowFields.Count - itemRect.Right;
                exportRow = exportGrid.GetRow(itemRect.Bottom - LayoutMetrics.MeasureRows + LayoutMetrics.ColumnLevels);
                exportRow.AddCell(ResourceText.GetString("AggNodeCaption", item.Key), LayoutMetrics.MeasureRows, colSpan);
            }
        }

        /// <summary>
        /// Column counterpart: the header rows are field levels, so the item goes into the row of
        /// its level, spanning its levels downward and its data columns across. The subtotal starts
        /// in the row just below the item.
        /// </summary>
        private void ExportColumnItem(CubeItem item, HtmlTable exportGrid)
        {
            Rectangle itemRect = new Rectangle(item.Bounds.Left, item.Bounds.Top * LayoutMetrics.MeasureColumns,
                item.Bounds.Width, item.Bounds.Height * LayoutMetrics.MeasureColumns);
            HtmlRow exportRow = exportGrid.GetRow(itemRect.Left);
            exportRow.AddCell(item.Key.ToString(), itemRect.Width, itemRect.Height);

            if (item.IsExpanded && item.SubItems.Count > 0)
            {
                for (int i = 0; i < item.SubItems.Count; i++)
                {
                    ExportColumnItem(item.SubItems[i], exportGrid);
                }

                int rowSpan = ColumnFields.Count - itemRect.Right;
                exportRow = exportGrid.GetRow(itemRect.Right);
                exportRow.AddCell(ResourceText.GetString("AggNodeCaption", item.Key), rowSpan, LayoutMetrics.MeasureColumns);
            }
        }

        /// <summary>
        /// Writes every data cell in data row order, after the headers already added to each row. A
        /// missing cell produces an empty table cell, so columns stay aligned.
        /// </summary>
        private void ExportCells(HtmlTable exportGrid)
        {
            int columnCount;
            int rowCount;
            if (LayoutMetrics.MeasuresInColumns)
            {
                columnCount = ColumnItems.Count * Measures.Count;
                rowCount = RowItems.Count;
            }
            else if (LayoutMetrics.MeasuresInRows)
            {
                columnCount = ColumnItems.Count;
                rowCount = RowItems.Count * Measures.Count;
            }
            else
            {
                columnCount = ColumnItems.Count;
                rowCount = RowItems.Count;
            }

            for (int row = 0; row < rowCount; row++)
            {
                // Data rows follow the column header rows in the table.
                HtmlRow exportRow = exportGrid.GetRow(row + LayoutMetrics.ColumnLevels);
                for (int column = 0; column < columnCount; column++)
                {
                    int measureIndex = 0;
                    int rowIndex = row;
                    int colIndex = column;
                    if (LayoutMetrics.MeasuresInRows)
                    {
                        measureIndex = row % Measures.Count;
                        rowIndex = row / Measures.Count;
                    }
                    else if (LayoutMetrics.MeasuresInColumns)
                    {
                        measureIndex = column % Measures.Count;
                        colIndex = column / Measures.Count;
                    }

                    CubeItem rowKey = (CubeItem)RowItems[rowIndex];
                    CubeItem colKey = (CubeItem)ColumnItems[colIndex];
                    CubeCell cell;
                    if (m_rowIndex == 0)
                    {
                        cell = CellIndex[new CubeItem[] { rowKey, colKey }];
                    }
                    else
                    {
                        cell = CellIndex[new CubeItem[] { colKey, rowKey }];
                    }

                    if (cell != null)
                    {
                        exportRow.AddCell(cell.MeasureValues[measureIndex].Value.ToString(Measures[measureIndex].FormatString));
                    }
                    else
                    {
                        exportRow.AddCell("");
                    }
                }
            }
        }
		
		public void ExportHtml()
		{
			if( RowFields.Count == 0 
                && ColumnFields.Count == 0
                && Measures.Count == 0 )
			{
				PaintHelper.ShowInformation(this, ResourceText.GetErrorMessage("NothingToExport"));
				return;
			}

            using (SaveFileDialog saveFileDialog = new SaveFileDialog())
            {
                saveFileDialog.Filter = "Web Page (*.htm; *.html)|*.htm;*.html";
                if (saveFileDialog.ShowDialog() == DialogResult.OK)
                {
                    // The page opens with lines listing the row fields, column fields and
                    // measures, followed by the pivot table.
                    StringBuilder buffer = new StringBuilder();
                    buffer.Append("<html><body>");

                    if (RowFields.Count > 0)
                    {
                        buffer.AppendFormat("<p>{0} : ", ResourceText.GetString("Row Fields"));
                        int i;
                        for (i = 0; i < RowFields.Count - 1; i++)
                        {
                            buffer.AppendFormat("{0}, ", WebUtility.HtmlEncode(RowFields[i].DataColumn.ColumnName));
                        }
                        // The loop stops one name short so the last name is written without a
                        // trailing comma.
                        buffer.Append(WebUtility.HtmlEncode(RowFields[i].DataColumn.ColumnName));
                        buffer.Append("</p>");
                    }

                    if (ColumnFields.Count > 0)
                    {
                        buffer.AppendFormat("<p>{0} : ", ResourceText.GetString("Column Fields"));
                        int i;
                        for (i = 0; i < ColumnFields.Count - 1; i++)
                        {
                            buffer.AppendFormat("{0}, ", WebUtility.HtmlEncode(ColumnFields[i].DataColumn.ColumnName));
                        }
                        buffer.Append(WebUtility.HtmlEncode(ColumnFields[i].DataColumn.ColumnName));
                        buffer.Append("</p>");
                    }

                    if (Measures.Count > 0)
                    {
                        buffer.AppendFormat("<p>{0} : ", ResourceText.GetString("Data Fields"));
                        int i;
                        for (i = 0; i < Measures.Count - 1; i++)
                        {
                            buffer.AppendFormat("{0}, ", WebUtility.HtmlEncode(Measures[i].Caption));
                        }
                        buffer.Append(WebUtility.HtmlEncode(Measures[i].Caption));
                        buffer.Append("</p>");
                    }

                    // The table has the column header rows plus one row per data row, or a single
                    // total row when there are no row levels but there are measures. Two column
                    // levels and 5 row items with 2 measures in rows give 2 + 10 = 12 rows.
                    int rowNumber = LayoutMetrics.ColumnLevels;
                    if (LayoutMetrics.RowLevels > 0)
                    {
                        rowNumber += RowItems.Count * LayoutMetrics.MeasureRows;
                    }
                    else if (Measures.Count > 0)
                    {
                        rowNumber++;
                    }

                    HtmlTable exportGrid = new HtmlTable(rowNumber);
                    HtmlRow exportRow;

                    // The top-left corner above the row header columns and beside the column
                    // header rows is one blank spanning cell.
                    if (LayoutMetrics.RowLevels >= 1 && LayoutMetrics.ColumnLevels >= 1)
                    {
                        exportRow = exportGrid.GetRow(0);
                        exportRow.AddCell("&nbsp;", LayoutMetrics.ColumnLevels, LayoutMetrics.RowLevels);
                    }

                    if (LayoutMetrics.ColumnLevels > 0)
                    {
                        if (ColumnFields.Count > 0)
                        {
                            for (int i = 0; i < ColumnRootNode.SubItems.Count; i++)
                            {
                                ExportColumnItem(ColumnRootNode.SubItems[i], exportGrid);
                            }

                            // The column grand total is added to the first header row after all
                            // items, spanning every field level and one item column.
                            exportRow = exportGrid.GetRow(0);
                            exportRow.AddCell(ResourceText.GetString("All"), ColumnFields.Count, LayoutMetrics.MeasureColumns);
                        }

                        if (LayoutMetrics.MeasuresInColumns)
                        {
                            // Measure captions fill the header row just below the column field
                            // levels, one per data column.
                            exportRow = exportGrid.GetRow(ColumnFields.Count);
                            for (int i = 0; i < ColumnItems.Count; i++)
                            {
                                for (int j = 0; j < Measures.Count; j++)
                                {
                                    exportRow.AddCell(WebUtility.HtmlEncode(Measures[j].Caption));
                                }
                            }
                        }
                    }

                    if (LayoutMetrics.RowLevels > 0)
                    {
                        if (RowFields.Count > 0)
                        {
                            for (int i = 0; i < RowRootNode.SubItems.Count; i++)
                            {
                                ExportRowItem(RowRootNode.SubItems[i], exportGrid);
                            }

                            // The row grand total goes on the table's last MeasureRows rows and
                            // spans all row field levels.
                            exportRow = exportGrid.GetRow(exportGrid.RowCount - LayoutMetrics.MeasureRows);
                            exportRow.AddCell(ResourceText.GetString("All"), LayoutMetrics.MeasureRows, RowFields.Count);
                        }

                        if (LayoutMetrics.MeasuresInRows)
                        {
                            // Each data row gets its measure caption after its row headers.
                            for (int i = 0; i < RowItems.Count * LayoutMetrics.MeasureRows; i++)
                            {
                                exportRow = exportGrid.GetRow(i + LayoutMetrics.ColumnLevels);
                                int measureIndex = i % Measures.Count;
                                exportRow.AddCell(WebUtility.HtmlEncode(Measures[measureIndex].Caption));
                            }
                        }
                    }

                    // Data cells are added last, after all header cells of their rows.
                    if (Measures.Count > 0)
                    {
                        ExportCells(exportGrid);
                    }

                    // The table writes its rows into the buffer after the field lists.
                    exportGrid.AppendHtml(buffer);

                    buffer.Append("</body></html>");
                    try
                    {
                        // The file is written only once the whole page is built; write errors are
                        // shown rather than thrown.
                        using (StreamWriter sw = new StreamWriter(saveFileDialog.FileName))
                        {
                            sw.Write(buffer.ToString());
                        }
                        PaintHelper.ShowInformation(this, ResourceText.GetErrorMessage("ExportSucceed", saveFileDialog.FileName));
                    }
                    catch (Exception ex)
                    {
                        PaintHelper.ShowError(this, ex.Message);
                    }
                }
            }
        }

        /// <summary>
        /// Runs the export behind a progress dialog that is given the exporter. On OK the workbook
        /// is saved to the chosen file; otherwise the dialog's recorded error, if any, is shown.
        /// The exporter is disposed in every case, which releases its COM objects and quits the
        /// Excel instance it started.
        /// </summary>
        public void ExportExcel()
        {
            if (RowFields.Count == 0
                && ColumnFields.Count == 0
                && Measures.Count == 0)
            {
                PaintHelper.ShowInformation(this, ResourceText.GetErrorMessage("NothingToExport"));
                return;
            }

            using (SaveFileDialog saveFileDialog = new SaveFileDialog())
            {
                saveFileDialog.Filter = "Microsoft Office Excel Workbook (*.xls)|*.xls";
                if (saveFileDialog.ShowDialog() == DialogResult.OK)
                {
                    try
                    {
                        using (ExportProgressDlg progressDlg = new ExportProgressDlg())
                        {
                            // The exporter is also held in a local so that the finally block can
                            // dispose of it whatever the dialog does.
                            ExcelExporter exporter = progressDlg.exporter = new ExcelExporter(this);
                            try
                            {
                                // A result other than OK with no recorded error shows nothing.
                                if (progressDlg.ShowDialog(this) == DialogResult.OK)
                                {
                                    progressDlg.exporter.SaveWorkbook(saveFileDialog.FileName);
                                    PaintHelper.ShowInformation(this, ResourceText.GetErrorMessage("ExportSucceed", saveFileDialog.FileName));
                                }
                                else if (progressDlg.ExportError != null)
                                {
                                    PaintHelper.ShowError(this, progressDlg.ExportError.Message);
                                }
                            }
                            finally
                            {
                                if (exporter != null)
                                {
                                    exporter.Dispose();
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        PaintHelper.ShowError(this, ex.Message);
                    }
                }
            }
        }

        public void ProbeExcelInstance()
        {
            Type excelType = Type.GetTypeFromProgID("Excel.Application");
            object excelApp = Activator.CreateInstance(excelType);
            object workbooks = excelType.InvokeMember("Workbooks", BindingFlags.GetProperty, null, excelApp, null);
            Marshal.ReleaseComObject(workbooks);
            Marshal.ReleaseComObject(excelApp);
        }

        public void CreateSampleWorkbook()
        {
            using (OleDbConnection connection = new OleDbConnection("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=c:\\test.xls;Extended Properties=Excel 8.0"))
            {
                connection.Open();
                using (OleDbCommand command = connection.CreateCommand())
                {
                    command.CommandText = "create table [test sheet](column1 int, [another column] varchar(50))";
                    command.ExecuteNonQuery();
                    command.CommandText = "insert into [test sheet](column1, [another column]) values(2, '12345')";
                    command.ExecuteNonQuery();
                }
            }
        }

        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            // Escape cancels whatever is in progress: the drag, the mouse capture and the captured
            // header handler.
            if (e.KeyChar == (char)Keys.Escape)
            {
                DragItem = null;
                Capture = false;
                m_mouseHandler = null;
                Invalidate();
                e.Handled = true;
            }
            base.OnKeyPress(e);
        }

        private partial class PrintPager
        {
            // Print areas in pixel.
            private Rectangle m_headerRect;
            /// <summary>
            /// Page rectangles laid out once by the constructor from the margin bounds.
            /// </summary>
            private Rectangle m_printableArea;
            private Rectangle m_reservedRect;
            private Rectangle m_rowFieldsRect;
            private Rectangle m_rowsRect;
            private Rectangle m_columnFieldsRect;
            private Rectangle m_columnsRect;
            private Rectangle m_dataRect;

            private CubeView m_owner;

            // Offsets in rows and columns.
            private int m_firstRowIndex;
            /// <summary>
            /// Rows per page, and columns per page when every column is DataCellWidth wide; -1 in
            /// m_columnsPerPage marks measures in columns, where each page's count comes from
            /// m_distList.
            /// </summary>
            private int m_rowsPerPage;
            private int m_firstColumnIndex;
            /// <summary>
            /// Per-page column counts when measures run in columns, built by CreateDistList;
            /// m_distIndex points at the current page's entry.
            /// </summary>
            private ArrayList m_distList;
            private int m_distIndex;
            private int m_columnsPerPage;
            private PrintOrder m_printOrder;
            private int m_pageNumber;

            /// <summary>
            /// Lays the page out within marginBounds as on screen: a header row, the column
            /// fields row, the column headers and, below them, the row headers beside the data
            /// cells. The printable area is the width right of the row headers, which the data
            /// columns share.
            /// </summary>
            public PrintPager(CubeView owner, Rectangle marginBounds)
            {
                m_owner = owner;
                int rowHeight = owner.RowHeight;
                // With margins at (100, 100) sized 650 by 900, RowHeight 20, a 200-pixel row
                // header area and two column levels, the row headers are 200 wide and the column
                // headers 40 high. The data area then starts at (300, 180) and measures 450 by
                // 820, which gives 41 rows per page and, with DataCellWidth 70, six columns.
                int rowsWidth = Math.Min(owner.Regions.BottomLeftArea.Width, marginBounds.Width);
                int columnsHeight = Math.Max(1, owner.LayoutMetrics.ColumnLevels) * rowHeight;
                int left = marginBounds.Left + rowsWidth;
                int top = marginBounds.Top + 2 * rowHeight;
                int dataTop = top + columnsHeight;

                // The header row holds the page number and the measure captions.
                m_headerRect = new Rectangle(marginBounds.Left, marginBounds.Top, marginBounds.Width, rowHeight);
                m_printableArea = Rectangle.FromLTRB(left, marginBounds.Top, marginBounds.Right, marginBounds.Bottom);
                m_reservedRect = Rectangle.FromLTRB(marginBounds.Left, marginBounds.Top + rowHeight, left, dataTop - rowHeight);
                // The row fields row sits just above the data, level with the last column header
                // row.
                m_rowFieldsRect = new Rectangle(marginBounds.Left, dataTop - rowHeight, rowsWidth, rowHeight);
                m_columnFieldsRect = Rectangle.FromLTRB(left, marginBounds.Top + rowHeight, marginBounds.Right, top);
                m_columnsRect = Rectangle.FromLTRB(left, top, marginBounds.Right, dataTop);
                m_rowsRect = Rectangle.FromLTRB(marginBounds.Left, dataTop, left, marginBounds.Bottom);
                m_dataRect = Rectangle.FromLTRB(left, dataTop, marginBounds.Right, marginBounds.Bottom);

                // At least one row and one column go on each page, even when the area is smaller
                // than a cell, so paging always moves forward.
                m_rowsPerPage = Math.Max(1, m_dataRect.Height / rowHeight);
                if (owner.LayoutMetrics.MeasuresInColumns)
                {
                    m_columnsPerPage = -1;
                    CreateDistList();
                }
                else
                {
                    m_columnsPerPage = Math.Max(1, m_dataRect.Width / owner.DataCellWidth);
                }

                m_firstRowIndex = 0;
                m_firstColumnIndex = 0;
                m_distIndex = 0;
                m_pageNumber = 1;
                // Pages run across the columns first.
                m_printOrder = PrintOrder.HorizontalFirst;
            }

            /// <summary>
            /// Splits the data columns into pages when measure widths differ. It first fills up to
            /// the next measure-group border, then adds as many whole groups as fit, then single
            /// measures until the width is passed, giving back the column that overflowed but
            /// keeping at least one. With widths 50, 60 and 70, a 400-pixel area and 12 columns,
            /// two groups reach 360 and the next measure 410, so 6 fit; the rest also fit 6, giving
            /// [6, 6].
            /// </summary>
            private void CreateDistList()
            {
                m_distList = new ArrayList();

                int accCol = m_firstColumnIndex;
                // total is the data column count, column items times measure count, plus the start
                // offset.
                int total = accCol + Owner.ColumnItems.Count * Owner.Measures.Count;
                while (accCol < total)
                {
                    // Rounds accCol up to a multiple of the measure count: 7 with 3 measures gives
                    // 9, and 6 stays 6.
                    int nextFieldBorder = (accCol + Owner.Measures.Count - 1)
                        / Owner.Measures.Count * Owner.Measures.Count;
                    int accWidth = 0;
                    int acc;

                    // Fit to nextFieldBorder
                    for (acc = accCol; acc < total && acc < nextFieldBorder && accWidth < PrintableArea.Width; acc++)
                    {
                        int measureIndex = acc % Owner.Measures.Count;
                        accWidth += Owner.Measures[measureIndex].CaptionWidth;
                    }

                    // Process the left columns.
                    if (acc < total)
                    {
                        // Whole groups are added while they fit, then single measures until the
                        // width is reached or passed.
                        if (accWidth < PrintableArea.Width)
                        {
                            int remNumFieldsInWidth = (PrintableArea.Width - accWidth) / Owner.Measures.TotalWidth;
                            accWidth += remNumFieldsInWidth * Owner.Measures.TotalWidth;
                            acc += remNumFieldsInWidth * Owner.Measures.Count;

                            while (acc < total && accWidth < PrintableArea.Width)
                            {
                                int measureIndex = acc % Owner.Measures.Count;
                                accWidth += Owner.Measures[measureIndex].CaptionWidth;
                                acc++;
                            }
                        }
                    }

                    int numFits;
                    // A last column that overflowed is given back, but a page always takes at
                    // least one column, even one wider than the area.
                    if (accWidth > PrintableArea.Width)
                    {
                        numFits = Math.Max(1, acc - accCol - 1);
                    }
                    else
                    {
                        numFits = Math.Max(1, acc - accCol);
                    }

                    m_distList.Add(numFits);

                    // Iterates again.
                    accCol += numFits;
                }
            }

            public Rectangle HeaderRectangle
            {
                get
                {
                    return m_headerRect;
                }
            }

            public Rectangle PrintableArea
            {
                get
                {
                    return m_printableArea;
                }
            }

            public Rectangle ReservedRectangle
            {
                get
                {
                    return m_reservedRect;
                }
            }

            public Rectangle RowFieldsRectangle
            {
                get
                {
                    return m_rowFieldsRect;
                }
            }

            public Rectangle RowsRectangle
            {
                get
                {
                    return m_rowsRect;
                }
            }

            public Rectangle ColumnFieldsRectangle
            {
                get
                {
                    return m_columnFieldsRect;
                }
            }

            public Rectangle ColumnsRectangle
            {
                get
                {
                    return m_columnsRect;
                }
            }

            public Rectangle DataRectangle
            {
                get
                {
                    return m_dataRect;
                }
            }

            public CubeView Owner
            {
                get
                {
                    return m_owner;
                }
            }

            public int FirstRowIndex
            {
                get
                {
                    return m_firstRowIndex;
                }
            }

            public int RowsPerPage
            {
                get
                {
                    return m_rowsPerPage;
                }
            }

            public int FirstColumnIndex
            {
                get
                {
                    return m_firstColumnIndex;
                }
            }

            public int ColumnSpan
            {
                get
                {
                    // Returns the fixed count when all columns share DataCellWidth, otherwise the
                    // current page's entry in m_distList.
                    if (m_columnsPerPage != -1)
                    {
                        return m_columnsPerPage;
                    }
                    return Convert.ToInt32(m_distList[m_distIndex]);
                }
            }

            public int PageNumber
            {
                get
                {
                    return m_pageNumber;
                }
            }

            /// <summary>
            /// Moves across the column pages of the current row band, then back to the first column
            /// and one band down, returning false after the last band. 13 columns at 6 per page and
            /// 100 rows at 41 per page give column starts 0, 6, 12 and row starts 0, 41, 82: nine
            /// pages. The other print order swaps the roles of rows and columns.
            /// </summary>
            public bool AdvanceToNextPage()
            {
                if (m_printOrder == PrintOrder.HorizontalFirst)
                {
                    if (m_columnsPerPage == -1)
                    {
                        m_firstColumnIndex += Convert.ToInt32(m_distList[m_distIndex]);
                        m_distIndex++;
                    }
                    else
                    {
                        m_firstColumnIndex += m_columnsPerPage;
                    }

                    // The column total is measured in data columns: items times MeasureColumns.
                    if (m_firstColumnIndex >= Owner.ColumnItems.Count * Owner.LayoutMetrics.MeasureColumns)
                    {
                        m_firstColumnIndex = 0;
                        // m_distIndex returns to 0 together with the column start, so each band
                        // reuses the same column split.
                        m_distIndex = 0;
                        m_firstRowIndex += m_rowsPerPage;

                        if (m_firstRowIndex >= Owner.RowItems.Count * Owner.LayoutMetrics.MeasureRows)
                        {
                            return false;
                        }
                    }
                }
                else
                {
                    m_firstRowIndex += m_rowsPerPage;
                    if (m_firstRowIndex >= Owner.RowItems.Count * Owner.LayoutMetrics.MeasureRows)
                    {
                        m_firstRowIndex = 0;
                        if (m_columnsPerPage == -1)
                        {
                            m_firstColumnIndex += Convert.ToInt32(m_distList[m_distIndex]);
                            m_distIndex++;
                        }
                        else
                        {
                            m_firstColumnIndex += m_columnsPerPage;
                        }

                        if (m_firstColumnIndex >= Owner.ColumnItems.Count * Owner.LayoutMetrics.MeasureColumns)
                        {
                            return false;
                        }
                    }
                }

                // The page number advances only when another page follows.
                m_pageNumber++;
                return true;
            }
        }

        /// <summary>
        /// Exports the cube view to an Excel workbook through COM automation.
        /// </summary>
        internal class ExcelExporter : IDisposable
        {
            private const int xlVAlignTop = -4160; // From documentation.

            private CubeView m_cube;
            /// <summary>
            /// COM objects acquired in ExportWorkbook, kept so that Dispose can release them from
            /// the innermost outward.
            /// </summary>
            private object m_ExcelApp = null;
            private object m_ExcelWorkbooks = null;
            private object m_ExcelNewWorkbook = null;
            private object m_ExcelAllWkSheets = null;
            private object m_ExcelActiveSheet = null;
            private object m_ExcelCells = null;
            /// <summary>
            /// volatile, so a Cancel called from another thread is seen by the export loops, which
            /// check it after cell writes.
            /// </summary>
            private volatile bool m_isCancelled = false;
		
            /// <summary>
            /// Constructor function for the Excel interface.
            /// </summary>
            /// <param name="cube"></param>
            public ExcelExporter(CubeView cube)
            {
                m_cube = cube;
            }

            private CubeFieldCollection RowFields
            {
                get { return m_cube.RowFields; }
            }
            
            private CubeFieldCollection ColumnFields
            {
                get { return m_cube.ColumnFields; }
            }
            
            private MeasureCollection Measures
            {
                get { return m_cube.Measures; }
            }

            private LayoutMetrics LayoutMetrics
            {
                get { return m_cube.LayoutMetrics; }
            }

            private CubeItem RowRootNode
            {
                get { return m_cube.RowRootNode; }
            }

            private CubeItem ColumnRootNode
            {
                get { return m_cube.ColumnRootNode; }
            }
            
            private ArrayList RowKeys
            {
                get { return m_cube.RowItems; }
            }
            
            private ArrayList ColKeys
            {
                get { return m_cube.ColumnItems; }
            }

            private CellStore CellIndex
            {
                get { return m_cube.CellIndex; }
            }

            /// <summary>
            /// The row axis index decides the order of the cell key, as it does in the view.
            /// </summary>
            private int AxisIndex
            {
                get { return m_cube.m_rowIndex; }
            }

            public bool IsCancelled
            {
                get
                {
                    return m_isCancelled;
                }
            }

            public void Cancel()
            {
                m_isCancelled = true;
            }

            /// <summary>
            /// Writes an item's header into a merged block covering its data rows and field levels,
            /// offset from (x, y), then its children and a subtotal block.
            /// </summary>
            private void ExportRowItem(CubeItem item, object sheet, int x, int y)
            {
                Rectangle itemRect = new Rectangle(item.Bounds.Left, item.Bounds.Top * LayoutMetrics.MeasureRows,
                    item.Bounds.Width, item.Bounds.Height * LayoutMetrics.MeasureRows);

                ExcelRange cell = new ExcelRange(sheet, x + itemRect.Left, y + itemRect.Top, itemRect.Width, itemRect.Height);
                try
                {
                    // "@" is Excel's Text number format, so keys are stored as text and not
                    // reinterpreted as numbers or dates.
                    cell.NumberFormat = "@";
                    cell.VerticalAlignment = xlVAlignTop;
                    cell.SetValue(item.Key.ToString());
                    // A cancel here stops before the children; the finally block still releases
                    // the range.
                    if (IsCancelled)
                        return;
                }
                finally
                {
                    if (cell != null)
                        cell.Dispose();
                }

                if (item.IsExpanded && item.SubItems.Count > 0)
                {
                    for (int i = 0; i < item.SubItems.Count; i++)
                    {
                        ExportRowItem(item.SubItems[i], sheet, x, y);
                        if (IsCancelled)
                            return;
                    }

                    // The subtotal block covers the levels to the right of the item on its last
                    // MeasureRows rows.
                    Rectangle totalRect = new Rectangle(itemRect.Right, itemRect.Bottom - LayoutMetrics.MeasureRows,
                        RowFields.Count - itemRect.Right, LayoutMetrics.MeasureRows);
                    ExcelRange totalCell = new ExcelRange(sheet, x + totalRect.Left, y + totalRect.Top, totalRect.Width, totalRect.Height);
                    try
                    {
                        totalCell.NumberFormat = "@";
                        totalCell.VerticalAlignment = xlVAlignTop;
                        totalCell.SetValue(ResourceText.GetString("AggNodeCaption", item.Key));
                    }
                    finally
                    {
                        if (totalCell != null)
                            totalCell.Dispose();
                    }
                }
            }
        
            /// <summary>
            /// Transposed version of ExportRowItem: the item's data columns (Top, Height) become
            /// sheet columns and its field levels (Left, Width) become sheet rows, so the range
            /// arguments are swapped compared with the row version.
            /// </summary>
            private void ExportColumnItem(CubeItem item, object sheet, int x, int y)
            {
                Rectangle itemRect = new Rectangle(item.Bounds.Left, item.Bounds.Top * LayoutMetrics.MeasureColumns,
                    item.Bounds.Width, item.Bounds.Height * LayoutMetrics.MeasureColumns);

                ExcelRange cell = new ExcelRange(sheet, x + itemRect.Top, y + itemRect.Left, itemRect.Height, itemRect.Width);
                try
                {
                    cell.NumberFormat = "@";
                    cell.VerticalAlignment = xlVAlignTop;
                    cell.SetValue(item.Key.ToString());
                    if (IsCancelled)
                        return;
                }
                finally
                {
                    if (cell != null)
                        cell.Dispose();
                }

                if (item.IsExpanded && item.SubItems.Count > 0)
                {
                    for (int i = 0; i < item.SubItems.Count; i++)
                    {
                        ExportColumnItem(item.SubItems[i], sheet, x, y);
                        if (IsCancelled)
                            return;
                    }

                    // The subtotal block starts below the item and covers the remaining levels in
                    // its last MeasureColumns columns.
                    Rectangle totalRect = new Rectangle(itemRect.Right, itemRect.Bottom - LayoutMetrics.MeasureColumns,
                        ColumnFields.Count - itemRect.Right, LayoutMetrics.MeasureColumns);
                    ExcelRange totalCell = new ExcelRange(sheet, x + totalRect.Top, y + totalRect.Left, totalRect.Height, totalRect.Width);
                    try
                    {
                        totalCell.NumberFormat = "@";
                        totalCell.VerticalAlignment = xlVAlignTop;
                        totalCell.SetValue(ResourceText.GetString("AggNodeCaption", item.Key));
                    }
                    finally
                    {
                        if (totalCell != null)
                            totalCell.Dispose();
                    }
                }
            }

            /// <summary>
            /// Writes raw values with each measure's custom number format, so the sheet holds
            /// numbers rather than display text. Missing cells are left empty, and cancellation is
            /// checked after every cell.
            /// </summary>
            private void AssignAggregateData(object sheet, int x, int y)
            {
                int columnCount;
                int rowCount;
                if (LayoutMetrics.MeasuresInColumns)
                {
                    // Sizes are in data rows and columns, with the measure count applied to
                    // whichever side holds the measures.
                    columnCount = ColKeys.Count * Measures.Count;
                    rowCount = RowKeys.Count;
                }
                else if (LayoutMetrics.MeasuresInRows)
                {
                    columnCount = ColKeys.Count;
                    rowCount = RowKeys.Count * Measures.Count;
                }
                else
                {
                    columnCount = ColKeys.Count;
                    rowCount = RowKeys.Count;
                }

                for (int row = 0; row < rowCount; row++)
                {
                    for (int col = 0; col < columnCount; col++)
                    {
                        int measureIndex = 0;
                        int rowIndex = row;
                        int colIndex = col;
                        if (LayoutMetrics.MeasuresInRows)
                        {
                            measureIndex = row % Measures.Count;
                            rowIndex = row / Measures.Count;
                        }
                        else if (LayoutMetrics.MeasuresInColumns)
                        {
                            measureIndex = col % Measures.Count;
                            colIndex = col / Measures.Count;
                        }

                        CubeItem rowKey = (CubeItem)RowKeys[rowIndex];
						CubeItem colKey = (CubeItem)ColKeys[colIndex];
						
                        CubeCell aggrCell = null;
						if ( AxisIndex == 0 ) 
						{
							aggrCell = CellIndex[new CubeItem[] { rowKey, colKey }];	
						}
						else 
						{
							aggrCell = CellIndex[new CubeItem[] { colKey, rowKey }];	
						}

                        if (aggrCell != null)
                        {
                            // Each value goes into one sheet cell offset from the data origin.
                            ExcelRange cell = new ExcelRange(sheet, x + col, y + row, 1, 1);
                            try
                            {
                                cell.NumberFormat = Measures[measureIndex].CustomFormat;
                                cell.SetValue(aggrCell.MeasureValues[measureIndex].Value);
                            }
                            finally
                            {
                                if (cell != null)
                                    cell.Dispose();
                            }
                        }

                        if (IsCancelled)
                            return;
                    }
                }
            }

            /// <summary>
            /// Starts Excel through COM with alerts off and one sheet, and names that sheet. Rows 0
            /// to 2 receive the row field, column field and measure names; column headers start at
            /// row 3 after the row header columns, with row headers and data below. Each step
            /// checks for cancellation, and whatever was written stays for Dispose to close.
            /// </summary>
            public void ExportWorkbook()
            {
                m_ExcelApp = Activator.CreateInstance(System.Type.GetTypeFromProgID("Excel.Application"));
                // With DisplayAlerts off, later SaveAs and Quit calls raise no prompts.
                ComInvoker.SetProperty(m_ExcelApp, "DisplayAlerts", false);
                ComInvoker.SetProperty(m_ExcelApp, "SheetsInNewWorkbook", 1);

                // Add a new workbook
                m_ExcelWorkbooks = ComInvoker.GetProperty(m_ExcelApp, "Workbooks");
                // Workbooks.Add takes an optional template, which Missing.Value leaves out.
                m_ExcelNewWorkbook = ComInvoker.InvokeMethod(m_ExcelWorkbooks, "Add", System.Reflection.Missing.Value);

                // set the worksheet's sheet name
                m_ExcelAllWkSheets = ComInvoker.GetProperty(m_ExcelNewWorkbook, "Worksheets");
                // Item is one-based, so 1 is the new workbook's only sheet.
                m_ExcelActiveSheet = ComInvoker.GetProperty(m_ExcelAllWkSheets, "Item", 1);
                ComInvoker.SetProperty(m_ExcelActiveSheet, "Name", "CubeView");

                // All later writes go through the sheet's Cells object.
                m_ExcelCells = ComInvoker.GetProperty(m_ExcelActiveSheet, "Cells");
                
                int x = 0;
                int y = 0;
                if (RowFields.Count > 0)
                {
                    // Row 0 holds the 'Row Fields' label in the first column, followed by the
                    // field names.
                    ExcelRange cell = new ExcelRange(m_ExcelCells, 0, y, 1, 1);
                    try
                    {
                        cell.NumberFormat = "@";
                        cell.SetValue(ResourceText.GetString("Row Fields"));
                        if (IsCancelled) return;
                    }
                    finally
                    {
                        if (cell != null)
                            cell.Dispose();
                    }
                    for (int i = 0; i < RowFields.Count; i++)
                    {
                        ExcelRange cell1 = new ExcelRange(m_ExcelCells, i + 1, y, 1, 1);
                        try
                        {
                            cell1.NumberFormat = "@";
                            cell1.SetValue(RowFields[i].DataColumn.ColumnName);
                            if (IsCancelled)
                                return;
                        }
                        finally
                        {
                            if (cell1 != null)
                                cell1.Dispose();
                        }
                    }
                }
                // Each label row is used even when it stays empty, so the grid below always starts
                // at row 3.
                y++;

                if (ColumnFields.Count > 0)
                {
                    ExcelRange cell = new ExcelRange(m_ExcelCells, 0, y, 1, 1);
                    try
                    {
                        cell.NumberFormat = "@";
                        cell.SetValue(ResourceText.GetString("Column Fields"));
                        if (IsCancelled) return;
                    }
                    finally
                    {
                        if (cell != null)
                            cell.Dispose();
                    }
                    for (int i = 0; i < ColumnFields.Count; i++)
                    {
                        ExcelRange cell1 = new ExcelRange(m_ExcelCells, i + 1, y, 1, 1);
                        try
                        {
                            cell1.NumberFormat = "@";
                            cell1.SetValue(ColumnFields[i].DataColumn.ColumnName);
                            if (IsCancelled)
                                return;
                        }
                        finally
                        {
                            if (cell1 != null)
                                cell1.Dispose();
                        }
                    }
                }
                y++;

                if (Measures.Count > 0)
                {
                    ExcelRange cell0 = new ExcelRange(m_ExcelCells, 0, y, 1, 1);
                    try
                    {
                        cell0.NumberFormat = "@";
                        cell0.SetValue(ResourceText.GetString("Data Fields"));
                        if (IsCancelled) return;
                    }
                    finally
                    {
                        if (cell0 != null)
                            cell0.Dispose();
                    }
                    for (int i = 0; i < Measures.Count; i++)
                    {
                        ExcelRange cell = new ExcelRange(m_ExcelCells, i + 1, y, 1, 1);
                        try
                        {
                            cell.NumberFormat = "@";
                            cell.SetValue(Measures[i].Caption);
                            if (IsCancelled)
                                return;
                        }
                        finally
                        {
                            if (cell != null)
                                cell.Dispose();
                        }
                    }
                }

                // Row headers.
                x = 0;
                // Row headers begin below the three label rows and the column header rows.
                y = 3 + LayoutMetrics.ColumnLevels;
                if (LayoutMetrics.RowLevels > 0)
                {
                    if (RowFields.Count > 0)
                    {
                        for (int i = 0; i < RowRootNode.SubItems.Count; i++)
                        {
                            ExportRowItem(RowRootNode.SubItems[i], m_ExcelCells, x, y);
                            if (IsCancelled)
                                return;
                        }

                        // The row grand total block covers all row field levels on the last
                        // MeasureRows rows.
                        ExcelRange cell = new ExcelRange(m_ExcelCells, x,
                            y + RowKeys.Count * LayoutMetrics.MeasureRows - LayoutMetrics.MeasureRows,
                            RowFields.Count, LayoutMetrics.MeasureRows);
                        try
                        {
                            cell.NumberFormat = "@";
                            cell.VerticalAlignment = xlVAlignTop;
                            cell.SetValue(ResourceText.GetString("All"));
                        }
                        finally
                        {
                            if (cell != null)
                                cell.Dispose();
                        }
                        if (IsCancelled)
                            return;
                    }

                    if (LayoutMetrics.MeasuresInRows)
                    {
                        // Print measure names.
                        for (int i = 0; i < RowKeys.Count * LayoutMetrics.MeasureRows; i++)
                        {
                            int measureIndex = i % Measures.Count;
                            // Measure names go into the column just right of the row field levels.
                            ExcelRange cell1 = new ExcelRange(m_ExcelCells, x + RowFields.Count, y + i, 1, 1);
                            try
                            {
                                cell1.NumberFormat = "@";
                                cell1.SetValue(Measures[measureIndex].Caption);
                                if (IsCancelled)
                                    return;
                            }
                            finally
                            {
                                if (cell1 != null)
                                    cell1.Dispose();
                            }
                        }
                    }
                }

                // Column headers.
                x = LayoutMetrics.RowLevels;
                // Column headers start at row 3, to the right of the row header columns.
                y = 3;
                if (LayoutMetrics.ColumnLevels > 0)
                {
                    if (ColumnFields.Count > 0)
                    {
                        for (int i = 0; i < ColumnRootNode.SubItems.Count; i++)
                        {
                            ExportColumnItem(ColumnRootNode.SubItems[i], m_ExcelCells, x, y);
                            if (IsCancelled)
                                return;
                        }

                        // The column grand total block covers the last MeasureColumns columns
                        // across all column field levels.
                        ExcelRange cell = new ExcelRange(m_ExcelCells,
                            x + ColKeys.Count * LayoutMetrics.MeasureColumns - LayoutMetrics.MeasureColumns, y,
                            LayoutMetrics.MeasureColumns, ColumnFields.Count);
                        try
                        {
                            cell.NumberFormat = "@";
                            cell.VerticalAlignment = xlVAlignTop;
                            cell.SetValue(ResourceText.GetString("All"));
                        }
                        finally
                        {
                            if (cell != null)
                                cell.Dispose();
                        }
                        if (IsCancelled)
                            return;
                    }

                    if (LayoutMetrics.MeasuresInColumns)
                    {
                        // Print measure names.
                        for (int i = 0; i < ColKeys.Count * LayoutMetrics.MeasureColumns; i++)
                        {
                            int measureIndex = i % Measures.Count;
                            // Measure names go into the row just below the column field levels.
                            ExcelRange cell1 = new ExcelRange(m_ExcelCells, x + i, y + ColumnFields.Count, 1, 1);
                            try
                            {
                                cell1.NumberFormat = "@";
                                cell1.SetValue(Measures[measureIndex].Caption);
                                if (IsCancelled)
                                    return;
                            }
                            finally
                            {
                                if (cell1 != null)
                                    cell1.Dispose();
                            }
                        }
                    }
                }

                // Data cells start after the row header columns and below the column header rows,
                // matching the header offsets above.
                x = LayoutMetrics.RowLevels;
                y = 3 + LayoutMetrics.ColumnLevels;
                if (Measures.Count > 0)
                {
                    AssignAggregateData(m_ExcelCells, x, y);
                }
            }
			
			public void SaveWorkbook(string filename)
			{
				// Nothing is saved if ExportWorkbook never got as far as creating the sheet.
				if( m_ExcelActiveSheet != null )
					// note that file will not be added to the mru
					ComInvoker.InvokeMethod(m_ExcelActiveSheet, "SaveAs", filename, 
						System.Reflection.Missing.Value, System.Reflection.Missing.Value, 
						System.Reflection.Missing.Value, System.Reflection.Missing.Value, System.Reflection.Missing.Value, 
						System.Reflection.Missing.Value, System.Reflection.Missing.Value,
						System.Reflection.Missing.Value, System.Reflection.Missing.Value);
			}

            #region IDisposable Members

            public void Dispose()
            {
                // Releases the COM objects from the innermost outward, then quits the Excel
                // instance without saving and releases it.
                if (m_ExcelCells != null)
                {
                    Marshal.ReleaseComObject(m_ExcelCells);
                }
                if (m_ExcelActiveSheet != null)
                {
                    Marshal.ReleaseComObject(m_ExcelActiveSheet);
                }
                if (m_ExcelAllWkSheets != null)
                {
                    Marshal.ReleaseComObject(m_ExcelAllWkSheets);
                }
                if (m_ExcelNewWorkbook != null)
                {
                    Marshal.ReleaseComObject(m_ExcelNewWorkbook);
                }
                if (m_ExcelWorkbooks != null)
                {
                    Marshal.ReleaseComObject(m_ExcelWorkbooks);
                }
                if (m_ExcelApp != null)
                {
                    // don't save
                    ComInvoker.InvokeMethod(m_ExcelApp, "Quit");
                    Marshal.ReleaseComObject(m_ExcelApp);
                }
            }

            #endregion

            /// <summary>
            /// A cell or a merged block of cells in a worksheet.
            /// </summary>
            internal class ExcelRange : IDisposable
            {
                private object m_range;

                /// <summary>
                /// Takes a zero-based column and row and a size in cells; Excel's Item is one-based
                /// and takes (row, column). A single cell uses that item directly, while a larger
                /// block spans from its first to its last cell and is merged. Column 2, row 3, two
                /// columns by three rows gives Item(4, 3) to Item(6, 4).
                /// </summary>
                public ExcelRange(object cells, int column, int row, int columns, int rows)
                {
                    if (columns == 1 && rows == 1)
                    {
                        m_range = ComInvoker.GetProperty(cells, "Item", row + 1, column + 1);
                        return;
                    }

                    object firstCell = ComInvoker.GetProperty(cells, "Item", row + 1, column + 1);
                    object lastCell = ComInvoker.GetProperty(cells, "Item", row + rows, column + columns);
                    m_range = ComInvoker.GetProperty(cells, "Range", firstCell, lastCell);
                    // Merging lets a header cover its whole block, as in the grid.
                    if (columns > 1 || rows > 1)
                    {
                        ComInvoker.InvokeMethod(m_range, "Merge", System.Reflection.Missing.Value);
                    }
                    // The corner cells are needed only to build the range and are released
                    // straight away.
                    Marshal.ReleaseComObject(firstCell);
                    Marshal.ReleaseComObject(lastCell);
                }

                public object RangeObject
                {
                    get
                    {
                        return m_range;
                    }
                }

                /// <summary>
                /// Each instance wraps one COM object and releases it here; callers dispose in
                /// finally blocks.
                /// </summary>
                public void Dispose()
                {
                    if (m_range != null)
                    {
                        Marshal.ReleaseComObject(m_range);
                    }
                }

                public void SetValue(object value)
                {
                    // Missing.Value fills the optional parameter of the Value property.
                    ComInvoker.SetProperty(m_range, "Value", value, System.Reflection.Missing.Value);
                }

                public string NumberFormat
                {
                    get
                    {
                        return Convert.ToString(ComInvoker.GetProperty(m_range, "NumberFormat"));
                    }
                    set
                    {
                        ComInvoker.SetProperty(m_range, "NumberFormat", value);
                    }
                }

                public int VerticalAlignment
                {
                    get
                    {
                        return Convert.ToInt32(ComInvoker.GetProperty(m_range, "VerticalAlignment"));
                    }
                    set
                    {
                        ComInvoker.SetProperty(m_range, "VerticalAlignment", value);
                    }
                }
            }
        }
    }
}
