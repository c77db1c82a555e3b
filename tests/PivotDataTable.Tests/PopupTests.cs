/*
 * Opens the cube's popups by pressing their drop buttons in a shown window, works the popups from
 * a timer callback, and then checks the pivot. The popups include the field chooser and the
 * measure settings. Most tests go through Press, while the field-list test drags through reflected
 * mouse handlers.
 */
using System;
using System.Data;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace PivotDataTable.Tests
{
	/// <summary>
	/// Presses on the drop buttons and drags from the field list, through the cube's own mouse
	/// handlers, in a shown window.
	/// </summary>
	public class PopupTests
	{
		/// <summary>
		/// Reads a non-public instance field by name, which is how the tests reach the popups'
		/// inner controls.
		/// </summary>
		private static T Get<T>(object owner, string name)
		{
			return (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
		}

		/// <summary>
		/// The mouse press is expected to show its popup modally, so the call blocks. The WinForms
		/// timer ticks inside that popup's message loop every 50 ms until it finds a visible
		/// PopupForm. It then stops and hands the form to whenShown, which must close it for
		/// mouseDown to return.
		/// </summary>
		private static void Press(Action<MouseEventArgs> mouseDown, Rectangle button, Action<Form> whenShown)
		{
			Timer timer = new Timer();
			timer.Interval = 50;
			timer.Tick += delegate
			{
				foreach (Form form in Application.OpenForms)
				{
					if (form is PopupForm && form.Visible)
					{
						timer.Stop();
						whenShown(form);
						return;
					}
				}
			};
			timer.Start();
			Point center = new Point(button.Left + button.Width / 2, button.Top + button.Height / 2);
			mouseDown(new MouseEventArgs(MouseButtons.Left, 1, center.X, center.Y, 0));
			timer.Dispose();
		}

		/// <summary>
		/// Calls the chooser's toolbar handler the way a click on its descending button would.
		/// </summary>
		private static void ClickDescending(Form chooser)
		{
			ToolBarButton descending = Get<ToolBarButton>(chooser, "toolBarButtonDescending");
			chooser.GetType().GetMethod("toolBarOperations_ButtonClick", BindingFlags.NonPublic | BindingFlags.Instance)
				.Invoke(chooser, new object[] { chooser, new ToolBarButtonClickEventArgs(descending) });
		}

		[Fact]
		public void FieldChooserLeavesOutUntickedValues()
		{
			using (Form window = new Form())
			{
				PivotDataTableControl control = Sales.Shown(window);
				CubeField product = control.RowFields[1];
				Press(product.MouseHandler.MouseDown, product.DropButtonBounds, delegate(Form chooser)
				{
					CheckedListBox values = Get<CheckedListBox>(chooser, "checkedListBoxValues");
					// Every value except Wine stays ticked. OK applies the filter, which takes
					// Wine's 30 off 150 and leaves 120.
					for (int i = 0; i < values.Items.Count; i++)
						values.SetItemChecked(i, values.Items[i].ToString() != "Wine");
					Get<Button>(chooser, "buttonOK").PerformClick();
				});

				Assert.Null(Sales.Find(control.Cube.RowItems, "Wine"));
				Assert.Equal(120, Sales.Cell(control, null, null));
			}
		}

		[Fact]
		public void FieldChooserSortsDescending()
		{
			using (Form window = new Form())
			{
				PivotDataTableControl control = Sales.Shown(window);
				CubeField category = control.RowFields[0];
				// Descending on category puts Food before Drink.
				Press(category.MouseHandler.MouseDown, category.DropButtonBounds, ClickDescending);

				Assert.False(category.Ascending);
				Assert.Equal("Food", control.Cube.RowRootNode.SubItems[0].Key.Value);
			}
		}

		[Fact]
		public void PageFieldDescendingLeavesTheTable()
		{
			using (Form window = new Form())
			{
				PivotDataTableControl control = Sales.Shown(window);
				CubeField year = control.PageFields[0];
				// Sorting a page field leaves the table unchanged: Drink is still first and the
				// total is still 150.
				Press(year.MouseHandler.MouseDown, year.DropButtonBounds, ClickDescending);

				Assert.Equal("Drink", control.Cube.RowRootNode.SubItems[0].Key.Value);
				Assert.Equal(150, Sales.Cell(control, null, null));
			}
		}

		[Fact]
		public void PressAfterPopupGoesWhereItLands()
		{
			using (Form window = new Form())
			{
				PivotDataTableControl control = Sales.Shown(window);
				CubeView cube = control.Cube;
				MethodInfo onMouseDown = typeof(Control).GetMethod("OnMouseDown", BindingFlags.NonPublic | BindingFlags.Instance);
				Action<MouseEventArgs> press = delegate(MouseEventArgs e)
				{
					// A real press captures the mouse before OnMouseDown runs.
					cube.Capture = true;
					onMouseDown.Invoke(cube, new object[] { e });
				};
				// Cancel closes the page field's chooser without making changes.
				Press(press, control.PageFields[0].DropButtonBounds, delegate(Form chooser)
				{
					Get<Button>(chooser, "buttonCancel").PerformClick();
				});

				// After the chooser closes, a press near the top left of the row header area
				// reaches Drink and collapses it.
				Rectangle rows = cube.Regions.BottomLeftArea;
				press(new MouseEventArgs(MouseButtons.Left, 1, rows.Left + 5, rows.Top + 5, 0));
				Assert.False(Sales.Find(cube.RowItems, "Drink").IsExpanded);
			}
		}

		[Fact]
		public void MeasureSettingsApplyAndRemove()
		{
			using (Form window = new Form())
			{
				PivotDataTableControl control = Sales.Shown(window);
				Press(control.Measures.MouseRelay.MouseDown, control.Measures.DropButtonBounds, delegate(Form settings)
				{
					// Tab 0 sets dollars to a currency maximum, and tab 1 removes units. Accepting
					// applies both, so one measure is left with a maximum of 50.
					TabControl tabs = (TabControl)settings.Controls[0];
					MeasureConfigCtrl dollars = (MeasureConfigCtrl)tabs.TabPages[0].Controls[0];
					Get<ComboBox>(dollars, "comboBoxAggType").SelectedValue = AggregationType.Maximum;
					Get<ComboBox>(dollars, "comboBoxFormat").SelectedValue = NumberFormat.Currency;
					tabs.SelectedIndex = 1;
					Get<Button>(tabs.TabPages[1].Controls[0], "buttonRemove").PerformClick();
					((Button)settings.AcceptButton).PerformClick();
				});

				Assert.Equal(1, control.Measures.Count);
				Assert.Equal(AggregationType.Maximum, control.Measures[0].Aggregation);
				Assert.Equal(NumberFormat.Currency, control.Measures[0].NumberFormat);
				Assert.Equal(50, Sales.Cell(control, null, null));
			}
		}

		[Fact]
		public void MeasureSettingsOnATextColumnOfferCounts()
		{
			using (Form window = new Form())
			{
				PivotDataTableControl control = Sales.Shown(window);
				// Adds a text column holding 2 in every row as a Total measure. Accepting the
				// settings unchanged turns it into Count, which over five rows gives 5.
				DataColumn code = control.Table.Columns.Add("code", typeof(string));
				foreach (DataRow row in control.Table.Rows)
					row[code] = "2";
				control.Measures.Clear();
				control.Measures.Add("code", AggregationType.Total);
				Press(control.Measures.MouseRelay.MouseDown, control.Measures.DropButtonBounds, delegate(Form settings)
				{
					((Button)settings.AcceptButton).PerformClick();
				});

				Assert.Equal(AggregationType.Count, control.Measures[0].Aggregation);
				Assert.Equal(5, Sales.Cell(control, null, null));
			}
		}

		[Fact]
		public void FieldListDropOnDataAddsMeasure()
		{
			using (Form window = new Form())
			{
				PivotDataTableControl control = Sales.Shown(window);
				CubeView cube = control.Cube;
				control.Measures.Clear();
				// The units entry in the field list is the drag source.
				FieldListItem item = null;
				foreach (FieldListItem i in control.MainPanel.Bottom.FieldList.Controls)
				{
					if (i.DataColumn.ColumnName == "units")
						item = i;
				}
				Rectangle data = cube.Regions.BottomRightArea;
				// The drop point is 10 pixels into the data area. It is converted from cube
				// coordinates to the item's own coordinates through screen coordinates, because
				// mouse events are relative to the control that raises them.
				Point drop = item.PointToClient(cube.PointToScreen(new Point(data.Left + 10, data.Top + 10)));
				MethodInfo[] events = {
					typeof(Control).GetMethod("OnMouseDown", BindingFlags.NonPublic | BindingFlags.Instance),
					typeof(Control).GetMethod("OnMouseMove", BindingFlags.NonPublic | BindingFlags.Instance),
					typeof(Control).GetMethod("OnMouseUp", BindingFlags.NonPublic | BindingFlags.Instance) };
				// Presses at (5, 5) on the item, then moves and releases over the data area. The
				// dropped column becomes a Total measure of all units, which is 14.
				events[0].Invoke(item, new object[] { new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0) });
				events[1].Invoke(item, new object[] { new MouseEventArgs(MouseButtons.Left, 0, drop.X, drop.Y, 0) });
				events[2].Invoke(item, new object[] { new MouseEventArgs(MouseButtons.Left, 1, drop.X, drop.Y, 0) });

				Assert.Equal(1, control.Measures.Count);
				Assert.Equal(AggregationType.Total, control.Measures[0].Aggregation);
				Assert.Equal(14, Sales.Cell(control, null, null));
			}
		}
	}
}
