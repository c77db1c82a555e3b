/*
 * Builds the five-row sales table and a pivot over it with category and product in the rows,
 * country in the columns, year on the page, and totals of dollars and units. It also looks up
 * visible items and cells. Test parallelization is off for the assembly, since tests show forms
 * and scan the process-wide Application.OpenForms.
 */
using System.Collections;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PivotDataTable.Tests
{
	/// <summary>
	/// A small sales table pivoted the way the demo's Form1 pivots Sales.xml.
	/// </summary>
	internal static class Sales
	{
		/// <summary>
		/// Dollars total 150 and units total 14. Drink has 60 dollars and Food has 90. Both 1997
		/// and 1998 appear, and units take four distinct values.
		/// </summary>
		private static readonly object[][] rows = {
			new object[] { "Drink", "Beer", "USA", 1997, 10.0, 1 },
			new object[] { "Drink", "Beer", "Canada", 1998, 20.0, 2 },
			new object[] { "Drink", "Wine", "USA", 1998, 30.0, 3 },
			new object[] { "Food", "Bread", "USA", 1997, 40.0, 4 },
			new object[] { "Food", "Bread", "Canada", 1997, 50.0, 4 },
		};

		public static DataTable Table()
		{
			DataTable table = new DataTable("sales");
			table.Columns.Add("category", typeof(string));
			table.Columns.Add("product", typeof(string));
			table.Columns.Add("country", typeof(string));
			table.Columns.Add("year", typeof(int));
			table.Columns.Add("dollars", typeof(double));
			table.Columns.Add("units", typeof(int));
			foreach (object[] row in rows)
				table.Rows.Add(row);
			return table;
		}

		public static PivotDataTableControl Control()
		{
			return Control(Table());
		}

		public static PivotDataTableControl Control(DataTable table)
		{
			PivotDataTableControl control = new PivotDataTableControl();
			// SuspendConfig and ResumeConfig bracket the setup, and a ResumeConfig without a prior
			// SuspendConfig throws.
			control.SuspendConfig();
			control.Table = table;
			control.RowFields.Add("category");
			control.RowFields.Add("product");
			control.ColumnFields.Add("country");
			control.PageFields.Add("year");
			control.Measures.Add("dollars", AggregationType.Total);
			control.Measures.Add("units", AggregationType.Total);
			control.ResumeConfig();
			return control;
		}

		/// <summary>
		/// The control docked in a shown window, as Form1 holds it.
		/// </summary>
		public static PivotDataTableControl Shown(Form form)
		{
			PivotDataTableControl control = Control();
			control.Dock = DockStyle.Fill;
			// The client area is fixed at 900 by 500 before the form is shown, so the regions that
			// mouse tests aim at have the same size on every run.
			form.ClientSize = new Size(900, 500);
			form.Controls.Add(control);
			form.Show();
			return control;
		}

		/// <summary>
		/// The item of the given key among the visible items; a null key is the grand total.
		/// </summary>
		public static CubeItem Find(ArrayList items, object key)
		{
			foreach (CubeItem item in items)
			{
				// A null key matches the item without a parent. Any other key matches by Equals on
				// the key value, so boxed ints and DBNull both work. The first match in list order
				// wins.
				if (key == null ? item.Parent == null : item.Key != null && key.Equals(item.Key.Value))
					return item;
			}
			return null;
		}

		public static double Cell(PivotDataTableControl control, object rowKey, object columnKey, int measure = 0)
		{
			CubeView cube = control.Cube;
			CubeItem row = Find(cube.RowItems, rowKey);
			CubeItem column = Find(cube.ColumnItems, columnKey);
			// The cell index takes the Axes[0] item first. When that axis is not the row axis, as
			// after a swap, the two arguments trade places.
			CubeCell cell = cube.RowAxis == cube.Axes[0] ? cube.CellIndex[row, column] : cube.CellIndex[column, row];
			return cell.MeasureValues[measure].Value;
		}
	}
}
