using System.Collections;
using System.Text;

namespace PivotDataTable
{
	/// <summary>
	///		HTML table
	/// </summary>
	internal class HtmlTable
	{
		#region Construction and termination

		/// <summary>
		///		Constructs a table with the given number of empty rows
		/// </summary>
		public HtmlTable(int nRowCount)
		{
			// The row count is fixed here because nothing adds rows later. GetRow indexes must
			// stay below nRowCount.
			for (int i = 0; i < nRowCount; i++)
			{
				this.rows.Add(new HtmlRow());
			}
		}
		#endregion

		#region Properties

		/// <summary>
		///		Number of rows in the table
		/// </summary>
		public int RowCount
		{
			get
			{
				return this.rows.Count;
			}
		}
		#endregion

		#region Operations

		/// <summary>
		///		Returns the specified row
		/// </summary>
		public HtmlRow GetRow(int index)
		{
			return (HtmlRow)this.rows[index];
		}

		/// <summary>
		///		Generates HTML
		/// </summary>
		public void AppendHtml(StringBuilder oBuilder)
		{
			// Rows are written in index order. The border makes the cell lines visible in the
			// exported table.
			oBuilder.Append("<table border='1'>");

			for (int i = 0; i < rows.Count; i++)
			{
				HtmlRow oRow = (HtmlRow)this.rows[i];
				oRow.AppendHtml(oBuilder);
			}

			oBuilder.Append("</table>");
		}
		#endregion

		#region Fields

		/// <summary>
		///		Rows content
		/// </summary>
		private ArrayList rows = new ArrayList();
		#endregion
	}
}
