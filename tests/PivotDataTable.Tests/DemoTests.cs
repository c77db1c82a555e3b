/*
 * Runs the CubeViewDemo program and its Form1 against files in the test output folder. The tests
 * cover rewriting an old project file, pivoting the sales XML files the way the demo does, and
 * toggling the toolbar menu item.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using CubeViewDemo;
using Xunit;

namespace PivotDataTable.Tests
{
	public class DemoTests
	{
		private static readonly string folder = AppDomain.CurrentDomain.BaseDirectory;

		[Fact]
		public void FixSourceRewritesTheProjectFile()
		{
			string project = Path.Combine(folder, "PivotDemo.csproj");
			// Writes a minimal old-style project with source-control attributes and a project
			// reference. FixSource is expected to strip both and point the reference at the built
			// DLL.
			File.WriteAllText(project, "<VisualStudioProject><CSHARP SccProjectName='x' SccLocalPath='x' SccAuxPath='x' SccProvider='x'><Build><Settings />"
				+ "<References><Reference Name='PivotDataTable' Project='{1}' Package='{2}' /></References></Build></CSHARP></VisualStudioProject>");
			// The demo runs as a separate mono process in the test folder. MONO_IOMAP=all lets
			// mono resolve paths regardless of letter case and path separators.
			ProcessStartInfo start = new ProcessStartInfo("mono", "CubeViewDemo.exe FixSource");
			start.WorkingDirectory = folder;
			start.UseShellExecute = false;
			start.EnvironmentVariables["MONO_IOMAP"] = "all";
			using (Process demo = Process.Start(start))
			{
				demo.WaitForExit();
				Assert.Equal(0, demo.ExitCode);
			}

			string xml = File.ReadAllText(project);
			Assert.DoesNotContain("Scc", xml);
			Assert.DoesNotContain("Project=", xml);
			Assert.Contains("HintPath=\"PivotDataTable.dll\"", xml);
			// The post-build step copies Sales.xml into the output folder, with its CR LF line
			// break escaped inside the attribute.
			Assert.Contains("PostBuildEvent='copy \"$(ProjectDir)Sales.xml\" \"$(ProjectDir)$(OutDir)\"&#xd;&#xa;", xml);
		}

		/// <summary>
		/// The same field layout runs on the English file and on a localized file with other column
		/// names.
		/// </summary>
		[Theory]
		[InlineData("Sales.xml", "category", "product", "state_country", "state_region", "state_name", "year", "month", "sale_dollars", "sale_units")]
		[InlineData("Sales.zh-CN.xml", "产品类别", "产品", "国家", "地区", "州", "年", "月", "销售额", "销售量")]
		public void SalesFilesPivotAsTheDemoAsks(string file, string category, string product, string country, string region, string state, string year, string month, string dollars, string units)
		{
			DataSet ds = new DataSet();
			ds.ReadXml(Path.Combine(folder, file));
			PivotDataTableControl control = new PivotDataTableControl();
			control.SuspendConfig();
			control.Table = ds.Tables[0];
			control.RowFields.Add(category);
			control.RowFields.Add(product);
			control.ColumnFields.Add(country);
			control.ColumnFields.Add(region);
			control.ColumnFields.Add(state);
			control.PageFields.Add(year);
			control.PageFields.Add(month);
			control.Measures.Add(dollars, AggregationType.Total);
			control.Measures.Add(units, AggregationType.Total);
			control.ResumeConfig();

			// The grand total must match DataTable.Compute's sum of the same column: dollars to
			// six decimal places, units exactly.
			Assert.Equal(Convert.ToDouble(ds.Tables[0].Compute("Sum(" + dollars + ")", null)), Sales.Cell(control, null, null), 6);
			Assert.Equal(Convert.ToDouble(ds.Tables[0].Compute("Sum(" + units + ")", null)), Sales.Cell(control, null, null, 1));
		}

		[Fact]
		public void ToolBarMenuTogglesTheToolBar()
		{
			using (Form1 form = new Form1())
			{
				form.Show();
				BindingFlags flags = BindingFlags.NonPublic | BindingFlags.Instance;
				// The control and the menu handler are private to Form1, so reflection reaches
				// them. Each click flips the toolbar's visibility.
				PivotDataTableControl control = (PivotDataTableControl)typeof(Form1).GetField("pivotDataTableControl", flags).GetValue(form);
				MethodInfo click = typeof(Form1).GetMethod("menuItemCubeViewToolBar_Click", flags);

				click.Invoke(form, new object[] { form, EventArgs.Empty });
				Assert.False(control.ToolBarVisible);
				click.Invoke(form, new object[] { form, EventArgs.Empty });
				Assert.True(control.ToolBarVisible);
			}
		}
	}
}
