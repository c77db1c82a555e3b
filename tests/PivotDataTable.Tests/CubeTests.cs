/*
 * Checks the cube's aggregated values and layout on the Sales pivot: totals, each aggregation,
 * filters, sorting, blanks, nulls, collapse and axis swap. It also checks HTML output and error
 * messages. Values are read through Sales.Cell, where a null key stands for the grand total.
 */
using System;
using System.Data;
using System.Text;
using Xunit;

namespace PivotDataTable.Tests
{
	public class CubeTests
	{
		[Fact]
		public void TotalsSubtotalsAndGrandTotal()
		{
			PivotDataTableControl control = Sales.Control();

			// Beer in USA is the single 10 row, and Beer over both countries is 10 + 20. Drink in
			// USA is 10 + 30. All dollars sum to 150 and all units to 14.
			Assert.Equal(10, Sales.Cell(control, "Beer", "USA"));
			Assert.Equal(30, Sales.Cell(control, "Beer", null));
			Assert.Equal(40, Sales.Cell(control, "Drink", "USA"));
			Assert.Equal(90, Sales.Cell(control, "Food", null));
			Assert.Equal(150, Sales.Cell(control, null, null));
			Assert.Equal(14, Sales.Cell(control, null, null, 1));
			// Rows: Beer, Wine, Drink, Bread, Food, grand total; columns: Canada, USA, total,
			// two measures each.
			Assert.Equal(new System.Drawing.Size(6, 6), control.Cube.LayoutMetrics.DataSize);
		}

		[Fact]
		public void EachAggregation()
		{
			PivotDataTableControl control = Sales.Control();
			control.Measures.Clear();
			control.Measures.Add("dollars", AggregationType.Average);
			control.Measures.Add("dollars", AggregationType.Count);
			control.Measures.Add("dollars", AggregationType.Minimum);
			Measure maximum = control.Measures.Add("dollars", AggregationType.Total);
			control.Measures.Add("units", AggregationType.DistinctCount);

			// Over the five rows: the average is 150 / 5 = 30, the count is 5, the minimum is 10
			// and the total is 150. The units 1, 2, 3 and 4 give a distinct count of 4.
			Assert.Equal(30, Sales.Cell(control, null, null, 0));
			Assert.Equal(5, Sales.Cell(control, null, null, 1));
			Assert.Equal(10, Sales.Cell(control, null, null, 2));
			Assert.Equal(150, Sales.Cell(control, null, null, 3));
			Assert.Equal(4, Sales.Cell(control, null, null, 4));

			// Changing the aggregation of an existing measure recomputes both its cell and its
			// caption.
			maximum.Aggregation = AggregationType.Maximum;
			Assert.Equal(50, Sales.Cell(control, null, null, 3));
			Assert.Equal("Max of dollars", maximum.Caption);
		}

		[Fact]
		public void DisabledValuesAreLeftOut()
		{
			PivotDataTableControl control = Sales.Control();
			control.RowFields[1].Keys["Wine"].IsEnabled = false;
			// With Wine and 1998 disabled, the rows left hold 10, 40 and 50: 100 in all, of which
			// 10 is Drink.
			control.PageFields[0].Keys[(object)1998].IsEnabled = false;
			control.Cube.RefreshCubeFiltered();

			Assert.Null(Sales.Find(control.Cube.RowItems, "Wine"));
			Assert.Equal(100, Sales.Cell(control, null, null));
			Assert.Equal(10, Sales.Cell(control, "Drink", null));
		}

		[Fact]
		public void DescendingSortReversesItems()
		{
			PivotDataTableControl control = Sales.Control();
			// Setting Ascending to false reorders the root's categories, and a refresh keeps that
			// order. Drink is still 10 + 20 + 30 = 60.
			control.RowFields[0].Ascending = false;

			CubeItem root = control.Cube.RowRootNode;
			Assert.Equal("Food", root.SubItems[0].Key.Value);
			Assert.Equal("Drink", root.SubItems[1].Key.Value);

			control.Cube.RefreshCubeFiltered();
			Assert.Equal("Food", root.SubItems[0].Key.Value);
			Assert.Equal(60, Sales.Cell(control, "Drink", null));
		}

		[Fact]
		public void BlankValuesGroupFirst()
		{
			DataTable table = Sales.Table();
			// The blank category sorts first because the key comparer puts DBNull before every
			// other value. It matches a DBNull key in Sales.Find.
			table.Rows.Add(DBNull.Value, "Tea", "USA", 1997, 5.0, 1);
			PivotDataTableControl control = Sales.Control(table);

			CubeItem first = control.Cube.RowRootNode.SubItems[0];
			Assert.Equal("(blank)", first.Key.ToString());
			Assert.Equal(5, Sales.Cell(control, DBNull.Value, null));
		}

		[Fact]
		public void NullMeasureValuesAreLeftOut()
		{
			DataTable table = Sales.Table();
			// The added row has no dollars, so the average stays 150 / 5 = 30 rather than 150 / 6.
			// Bread averages (40 + 50) / 2 = 45.
			table.Rows.Add("Food", "Bread", "USA", 1998, DBNull.Value, 1);
			PivotDataTableControl control = Sales.Control(table);
			control.Measures.Clear();
			control.Measures.Add("dollars", AggregationType.Average);
			control.Measures.Add("dollars", AggregationType.Minimum);

			Assert.Equal(30, Sales.Cell(control, null, null, 0));
			Assert.Equal(10, Sales.Cell(control, null, null, 1));
			Assert.Equal(45, Sales.Cell(control, "Bread", null, 0));
		}

		[Fact]
		public void CollapseAndExpand()
		{
			PivotDataTableControl control = Sales.Control();
			// Collapsing category hides the products, leaving Drink, Food and the grand total as
			// three rows.
			control.RowFields[0].Collapse();

			Assert.Null(Sales.Find(control.Cube.RowItems, "Beer"));
			Assert.Equal(60, Sales.Cell(control, "Drink", null));
			Assert.Equal(3, control.Cube.LayoutMetrics.DataSize.Height);

			control.RowFields[0].Expand();
			Assert.Equal(10, Sales.Cell(control, "Beer", "USA"));
		}

		[Fact]
		public void SwitchAxisSwapsRowsAndColumns()
		{
			PivotDataTableControl control = Sales.Control();
			// Swapping axes also moves the measures into the rows, so Sales.Cell reads the cell
			// index the other way round.
			control.SwitchAxis();

			Assert.Equal("country", control.RowFields[0].DataColumn.ColumnName);
			Assert.Equal("category", control.ColumnFields[0].DataColumn.ColumnName);
			Assert.Equal(FieldOrientation.Row, control.Measures.Orientation);
			Assert.Equal(10, Sales.Cell(control, "USA", "Beer"));
			Assert.True(control.Cube.LayoutMetrics.MeasuresInRows);
		}

		[Fact]
		public void HtmlTableWritesSpans()
		{
			// Two rows are filled, and the spanned cells give the markup its rowspan and colspan
			// attributes.
			HtmlTable table = new HtmlTable(2);
			table.GetRow(0).AddCell("Drink", 2, 1);
			table.GetRow(0).AddCell("10");
			table.GetRow(1).AddCell("All", 1, 2);
			StringBuilder html = new StringBuilder();
			table.AppendHtml(html);

			Assert.Equal("<table border='1'><tr><td rowspan='2'>Drink</td><td>10</td></tr><tr><td colspan='2'>All</td></tr></table>", html.ToString());
		}

		[Fact]
		public void ErrorsCarryTheirMessages()
		{
			PivotDataTableControl empty = new PivotDataTableControl();
			// A control with no table refuses new fields, and ResumeConfig needs a matching
			// SuspendConfig.
			Assert.Equal("No data table is set.", Assert.Throws<CubeException>(() => empty.RowFields.Add("category")).Message);
			Assert.Equal("ResumeConfig was called without SuspendConfig.", Assert.Throws<CubeException>(() => empty.ResumeConfig()).Message);

			PivotDataTableControl control = Sales.Control();
			// price is not a Sales column, and a column that is already a row field cannot also be
			// added to the columns.
			Assert.Equal("The data column was not found in the table.", Assert.Throws<CubeException>(() => control.ColumnFields.Add("price")).Message);
			Assert.Equal("The data column is already a row field.", Assert.Throws<CubeException>(() => control.ColumnFields.Add("category")).Message);
			Assert.Equal("The data column was not found in the table.", Assert.Throws<CubeException>(() => control.Measures.Add("price", AggregationType.Total)).Message);
		}
	}
}
