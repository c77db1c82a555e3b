/*
 * Drives the cube's action objects on the Sales pivot, either directly or through reflected mouse
 * handlers, and then checks fields, measures, widths and cell totals. Each test builds its own
 * control.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace PivotDataTable.Tests
{
	public class ActionTests
	{
		[Fact]
		public void ColumnDropMovesAddsAndRemovesFields()
		{
			PivotDataTableControl control = Sales.Control();
			CubeView cube = control.Cube;

			// Moving product into the columns at index 0 leaves category alone in the rows, and
			// Drink by Beer is then 10 + 20 = 30.
			ColumnDropOperation move = new ColumnDropOperation(cube, cube.Table.Columns["product"], false);
			move.TargetFields = cube.ColumnFields;
			move.TargetIndex = 0;
			move.Execute();
			Assert.Equal("product", control.ColumnFields[0].DataColumn.ColumnName);
			Assert.Equal(1, control.RowFields.Count);
			Assert.Equal(30, Sales.Cell(control, "Drink", "Beer"));

			// Dropping the page field year as a measure takes it off the page and adds a third
			// measure that totals.
			ColumnDropOperation measure = new ColumnDropOperation(cube, cube.Table.Columns["year"], false);
			measure.IsMeasure = true;
			measure.Execute();
			Assert.Equal(0, control.PageFields.Count);
			Assert.Equal(AggregationType.Total, control.Measures[2].Aggregation);

			// With no target fields set and IsMeasure false, the drop takes country off the
			// columns.
			ColumnDropOperation remove = new ColumnDropOperation(cube, cube.Table.Columns["country"], false);
			remove.Execute();
			Assert.Equal(-1, control.ColumnFields.IndexOfDataColumn(cube.Table.Columns["country"]));
		}

		[Fact]
		public void MeasureDragMovesOrRemovesMeasures()
		{
			PivotDataTableControl control = Sales.Control();
			// Sales has two measures, so the drag starts at their current orientation, and setting
			// Row counts as a move.
			MeasureDragItem drag = new MeasureDragItem(control.Cube);
			drag.Orientation = FieldOrientation.Row;
			Assert.True(drag.IsMoved);
			drag.Execute();
			Assert.True(control.Cube.LayoutMetrics.MeasuresInRows);

			// A fresh drag starts at Row, where the measures now are, so executing it without a
			// move keeps them there.
			drag = new MeasureDragItem(control.Cube);
			drag.Execute();
			Assert.Equal(FieldOrientation.Row, control.Measures.Orientation);

			drag.Orientation = FieldOrientation.None;
			drag.Execute();
			Assert.Equal(0, control.Measures.Count);
		}

		[Fact]
		public void ResizesFollowThePointer()
		{
			PivotDataTableControl control = Sales.Control();
			CubeView cube = control.Cube;
			CubeField field = control.RowFields[0];
			int width = field.Width;

			RowResizeItem widen = new RowResizeItem(cube);
			widen.Field = field;
			// Setting StartX also resets CurrentX. 130 - 100 widens the field by 30, and its right
			// edge moves with it.
			widen.StartX = 100;
			widen.CurrentX = 130;
			widen.Execute();
			Assert.Equal(width + 30, field.Width);
			Assert.Equal(cube.Regions.RowFieldArea.Left + width + 30, field.Bounds.Right);

			// A delta of -1000 - 100 would give a negative width, so the width clamps to MinWidth.
			widen.CurrentX = -1000;
			widen.Execute();
			Assert.Equal(field.MinWidth, field.Width);

			// The width is CurrentX minus left: 200 - 120 = 80 for every data cell, and 200 - 110
			// = 90 for measure 1.
			new ColumnResizeItem(cube, 200, -1, 120).Execute();
			Assert.Equal(80, cube.DataCellWidth);
			new ColumnResizeItem(cube, 200, 1, 110).Execute();
			Assert.Equal(90, control.Measures[1].CaptionWidth);
		}

		[Fact]
		public void ColumnDraggedPastItsLeftEdgeKeepsTheDividerStrip()
		{
			using (Form window = new Form())
			{
				PivotDataTableControl control = Sales.Shown(window);
				CubeView cube = control.Cube;
				int left = cube.Regions.BottomRightArea.Left;
				int y = cube.Regions.BottomRightArea.Top + 5;
				// OnMouseDown, OnMouseMove and OnMouseUp are protected on Control, so reflection
				// calls them. The press is at from, and the move and release are at to.
				Action<int, int> drag = delegate(int from, int to)
				{
					int[] xs = { from, to, to };
					string[] events = { "OnMouseDown", "OnMouseMove", "OnMouseUp" };
					for (int i = 0; i < events.Length; i++)
					{
						typeof(Control).GetMethod(events[i], BindingFlags.NonPublic | BindingFlags.Instance).Invoke(cube,
							new object[] { new MouseEventArgs(MouseButtons.Left, 1, xs[i], y, 0) });
					}
				};

				// This grabs the first measure's right divider and drops it 30 pixels left of the
				// column's edge, giving max(5, -30) = 5. The divider then sits at left + 5, where
				// the second drag picks it up.
				drag(left + control.Measures[0].CaptionWidth, left - 30);
				Assert.Equal(5, control.Measures[0].CaptionWidth);
				drag(left + 5, left + 60);
				Assert.Equal(60, control.Measures[0].CaptionWidth);
			}
		}

		[Fact]
		public void ReleasedHeaderStartsNoDrag()
		{
			PivotDataTableControl control = Sales.Control();
			CubeField category = control.RowFields[0];
			Point inside = new Point(category.Bounds.Left + 3, category.Bounds.Top + 3);
			category.MouseHandler.MouseDown(new MouseEventArgs(MouseButtons.Left, 1, inside.X, inside.Y, 0));
			category.MouseHandler.MouseUp(new MouseEventArgs(MouseButtons.Left, 1, inside.X, inside.Y, 0));
			// The move after the release still reports the left button, yet no drag item may
			// result.
			category.MouseHandler.MouseMove(new MouseEventArgs(MouseButtons.Left, 0, inside.X + 40, inside.Y, 0));

			Assert.Null(control.Cube.DragItem);
		}
	}
}
