using System.Text;

namespace PivotDataTable
{
	/// <summary>
	///		HTML table cell
	/// </summary>
	internal class HtmlCell
	{
		#region Construction and termination

		/// <summary>
		///		Constructs a cell with the given content
		/// </summary>
		public HtmlCell(string sContent)
		{
			this.content = sContent;
		}

		/// <summary>
		///		Constructs a cell with the given content and spans
		/// </summary>
		public HtmlCell(string sContent, int nRowSpan, int nColSpan)
		{
			this.content = sContent;
			this.rowSpan = nRowSpan;
			this.colSpan = nColSpan;
		}
		#endregion

		#region Operations

		/// <summary>
		///		Generates HTML
		/// </summary>
		public void AppendHtml(StringBuilder oBuilder)
		{
			oBuilder.Append("<td");

			// A span of 1 or less, including 0 or a negative value, writes no attribute, so the
			// cell covers a single row or column.
			if (this.rowSpan > 1)
			{
				oBuilder.AppendFormat(" rowspan='{0}'", this.rowSpan);
			}

			if (this.colSpan > 1)
			{
				oBuilder.AppendFormat(" colspan='{0}'", this.colSpan);
			}

			oBuilder.Append(">");


			// Content is written verbatim, with no encoding. Text holding '<' or '&' is read as
			// markup.
			oBuilder.Append(this.content);

			oBuilder.Append("</td>");
		}
		#endregion

		#region Fields

		/// <summary>
		///		Cell content
		/// </summary>
		private string content = "";
		private int rowSpan = 1;
		private int colSpan = 1;
		#endregion
	}
}
