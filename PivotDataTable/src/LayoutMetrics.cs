using System.ComponentModel.Design.Serialization;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Drawing;
using System.Drawing.Design;

namespace PivotDataTable
{
	/// <summary>
	///		Cube layout
	/// </summary>
	internal partial class LayoutMetrics
	{
		#region Construction and termination

		/// <summary>
		///		Constructs a new empty object
		/// </summary>
		public LayoutMetrics(CubeView cube)
		{
			// All counts stay -1 and both sizes stay empty until ComputeLayout runs, so read
			// nothing before the first call.
			this.cube = cube;
		}
		#endregion

		#region Properties

		/// <summary>
		///		Cube associated with the layout
		/// </summary>
		public CubeView Cube
		{
			get
			{
				return cube;
			}
		}

		/// <summary>
		///		Number of field entries in the row header
		/// </summary>
		public int RowLevels
		{
			get
			{
				return rowLevels;
			}
		}

		/// <summary>
		///		Number of field entries in the column header
		/// </summary>
		public int ColumnLevels
		{
			get
			{
				return columnLevels;
			}
		}

		/// <summary>
		///		Number of field entries in the pages header
		/// </summary>
		public int PageLevels
		{
			get
			{
				return pageLevels;
			}
		}

		/// <summary>
		///		Number of measure rows per one record
		/// </summary>
		public int MeasureRows
		{
			get
			{
				return measureRows;
			}
		}

		/// <summary>
		///		Number of measure columns per one record
		/// </summary>
		public int MeasureColumns
		{
			get
			{
				return measureColumns;
			}
		}

		/// <summary>
		///		Indicates if database measures must be in the rows header
		/// </summary>
		public bool MeasuresInRows
		{
			get
			{
				return measuresInRows;
			}
		}

		/// <summary>
		///		Indicates if database measures must be in the column header
		/// </summary>
		public bool MeasuresInColumns
		{
			get
			{
				return measuresInColumns;
			}
		}

		/// <summary>
		///		Indicates if the cube has exactly one measure
		/// </summary>
		public bool HasSingleMeasure
		{
			get
			{
				// Zero measures gives false here, and ComputeLayout then adds no page level for
				// measures.
				return Cube.Measures.Count == 1;
			}
		}

		/// <summary>
		///		Minimal size required to display the whole header
		/// </summary>
		public Size HeaderSize
		{
			get
			{
				return headerSize;
			}
		}

		/// <summary>
		///		Minimal size required to display the whole data area
		/// </summary>
		public Size DataSize
		{
			get
			{
				return dataSize;
			}
		}
		#endregion
		#region Operations

		/// <summary>
		///		Updates the cached internal state based on the current layout
		/// </summary>
		public void ComputeLayout()
		{
			// Measures add a header level only when there are at least two of them. A single
			// measure is shown in the page header instead (see pageLevels below).
			measuresInRows = Cube.Measures.Count > 1 && Cube.Measures.Orientation == FieldOrientation.Row;
			measuresInColumns = Cube.Measures.Count > 1 && Cube.Measures.Orientation == FieldOrientation.Column;

			rowLevels = Cube.RowFields.Count;
			if (this.MeasuresInRows)
				rowLevels++;

			columnLevels = Cube.ColumnFields.Count;
			if (this.MeasuresInColumns)
				columnLevels++;

			pageLevels = Cube.PageFields.Count;
			// A lone measure takes a page level rather than a row or column level. For example, 2
			// page fields and 1 measure give 3 page levels.
			if (Cube.Measures.Count == 1)
				pageLevels++;

			// Each record spans one row per measure only when two or more measures lie on rows.
			// For example, 3 measures on rows give 3 rows per record. Otherwise it is 1.
			measureRows = 1;
			if (Cube.Measures.Count > 1 && Cube.Measures.Orientation == FieldOrientation.Row)
				measureRows = Cube.Measures.Count;

			measureColumns = 1;
			if (Cube.Measures.Count > 1 && Cube.Measures.Orientation == FieldOrientation.Column)
				measureColumns = Cube.Measures.Count;

			// These run last, after every count and flag above holds its new value.
			ComputeHeaderSize();
			ComputeDataSize();
		}

		/// <summary>
		///		Header size in levels: row levels wide, column levels high
		/// </summary>
		private void ComputeHeaderSize()
		{
			headerSize = new Size(rowLevels, columnLevels);
		}

		/// <summary>
		///		Data size in cells: one column per column item and measure column, one row per
		///		row item and measure row
		/// </summary>
		private void ComputeDataSize()
		{
			dataSize = new Size(Cube.ColumnItems.Count * measureColumns, Cube.RowItems.Count * measureRows);
		}
		#endregion

		#region Fields

		/// <summary>
		///		Cube associated with the layout
		/// </summary>
		private CubeView cube = null;
		
		/// <summary>
		///		Number of field entries in the row header
		/// </summary>
		private int rowLevels = -1;
		
		/// <summary>
		///		Number of field entries in the column header
		/// </summary>
		private int columnLevels = -1;
		
		/// <summary>
		///		Number of field entries in the pages header
		/// </summary>
		private int pageLevels = -1;
		
		/// <summary>
		///		Number of measure rows per one record
		/// </summary>
		private int measureRows = -1;

		/// <summary>
		///		Number of measure columns per one record
		/// </summary>
		private int measureColumns = -1;
		
		/// <summary>
		///		Indicates if database measures must be in the rows header
		/// </summary>
		private bool measuresInRows = false;
		
		/// <summary>
		///		Indicates if database measures must be in the column header
		/// </summary>
		private bool measuresInColumns = false;
		
		/// <summary>
		///		Minimal size required to display the whole header
		/// </summary>
		private Size headerSize;
		
		/// <summary>
		///		Minimal size required to display the whole data area
		/// </summary>
		private Size dataSize;
		#endregion
	}
}
