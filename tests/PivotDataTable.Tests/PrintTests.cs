using System.Drawing.Printing;
using System.Reflection;
using Xunit;

namespace PivotDataTable.Tests
{
	public class PrintTests
	{
		[Fact]
		public void PrintsOneMeasureColumnPerPage()
		{
			// Two 400 pixel measure columns never share a page, so each of the six data columns
			// gets a page of its own.
			PivotDataTableControl control = Sales.Control();
			control.Measures[0].CaptionWidth = 400;
			control.Measures[1].CaptionWidth = 400;
			PrintDocument document = (PrintDocument)typeof(CubeView).GetField("m_printDocument", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(control.Cube);
			PreviewPrintController preview = new PreviewPrintController();
			document.PrintController = preview;
			document.Print();
			Assert.Equal(6, preview.GetPreviewPageInfo().Length);
			// With room for three rows a page, the six rows take two pages a column. A second run
			// on the same document, as the preview window's Print makes, starts from the first
			// page again.
			document.DefaultPageSettings.Margins = new Margins(100, 100, 500, 500);
			document.Print();
			Assert.Equal(12, preview.GetPreviewPageInfo().Length);
			document.Print();
			Assert.Equal(12, preview.GetPreviewPageInfo().Length);
		}
	}
}
