using System.Collections;
using System.Text;

namespace PivotDataTable
{
	/// <summary>
	///		HTML table row
	/// </summary>
	internal class HtmlRow
	{
		#region Construction and termination

		/// <summary>
		///		Constructs an empty object
		/// </summary>
		public HtmlRow()
		{
		}
		#endregion

		#region Properties

		/// <summary>
		///		Number of cells in the row
		/// </summary>
		public int CellCount
		{
			get
			{
				// Counts the cells added, not the columns they cover through colspan.
				return this.cells.Count;
			}
		}
		#endregion

		#region Operations

		/// <summary>
		///		Adds a new cell the row
		/// </summary>
		public void AddCell(string sContent)
		{
			// Default spans of 1 mean no span attributes are written for this cell.
			cells.Add(new HtmlCell(sContent));
		}

		/// <summary>
		///		Adds a new cell the row
		/// </summary>
		public void AddCell(string sContent, int nRowSpan, int nColSpan)
		{
			cells.Add(new HtmlCell(sContent, nRowSpan, nColSpan));
		}

		/// <summary>
		///		Generates HTML
		/// </summary>
		public void AppendHtml(StringBuilder oBuilder)
		{
			// Cells are written in the order they were added. Callers must skip positions already
			// covered by an earlier cell's rowspan or colspan, or the columns shift.
			oBuilder.Append("<tr>");

			for (int i = 0; i < cells.Count; i++)
			{
				HtmlCell oCell = (HtmlCell)this.cells[i];
				oCell.AppendHtml(oBuilder);
			}

			oBuilder.Append("</tr>");
		}
		#endregion

		#region Fields

		/// <summary>
		///		Cell content
		/// </summary>
		private ArrayList cells = new ArrayList();
		#endregion
	}
}
