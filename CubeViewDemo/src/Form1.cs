/*
 * Hosts a pivot table control in a Windows Forms window and, from a menu, loads a sales XML file
 * into it with fixed row, column, page and measure fields picked by UI culture. Main either runs
 * the form or, given the single argument fixsource in any case, rewrites a project file beside the
 * executable and exits without showing the window. A second menu item toggles the control's
 * toolbar and keeps its check mark in step, and the Load handler sets that mark from the control's
 * starting state.
 */
namespace CubeViewDemo
{
	using System;
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;

	public class Form1 : System.Windows.Forms.Form
	{
		private System.Windows.Forms.MainMenu mainMenu;
		private System.Windows.Forms.MenuItem menuItemDemo;
		private System.Windows.Forms.MenuItem menuItemSalesDemo;
		private System.Windows.Forms.MenuItem menuItemOptions;
		private System.Windows.Forms.MenuItem menuItemCubeViewToolBar;
		/// <summary>
		/// The only control added to the form; its Table stays null until the sales demo item loads
		/// data.
		/// </summary>
		private PivotDataTable.PivotDataTableControl pivotDataTableControl;
		private System.ComponentModel.Container components = null;

		public Form1()
		{
			InitializeComponent();
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(Form1));
			this.pivotDataTableControl = new PivotDataTable.PivotDataTableControl();
			this.mainMenu = new System.Windows.Forms.MainMenu();
			this.menuItemDemo = new System.Windows.Forms.MenuItem();
			this.menuItemSalesDemo = new System.Windows.Forms.MenuItem();
			this.menuItemOptions = new System.Windows.Forms.MenuItem();
			this.menuItemCubeViewToolBar = new System.Windows.Forms.MenuItem();
			this.SuspendLayout();
			// 
			// pivotDataTableControl
			// 
			this.pivotDataTableControl.AccessibleDescription = ((string)(resources.GetObject("pivotDataTableControl.AccessibleDescription")));
			this.pivotDataTableControl.AccessibleName = ((string)(resources.GetObject("pivotDataTableControl.AccessibleName")));
			this.pivotDataTableControl.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("pivotDataTableControl.Anchor")));
			this.pivotDataTableControl.AutoScroll = ((bool)(resources.GetObject("pivotDataTableControl.AutoScroll")));
			this.pivotDataTableControl.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("pivotDataTableControl.AutoScrollMargin")));
			this.pivotDataTableControl.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("pivotDataTableControl.AutoScrollMinSize")));
			this.pivotDataTableControl.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("pivotDataTableControl.BackgroundImage")));
			this.pivotDataTableControl.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("pivotDataTableControl.Dock")));
			this.pivotDataTableControl.Enabled = ((bool)(resources.GetObject("pivotDataTableControl.Enabled")));
			this.pivotDataTableControl.Font = ((System.Drawing.Font)(resources.GetObject("pivotDataTableControl.Font")));
			this.pivotDataTableControl.GroupBackColor = System.Drawing.Color.Yellow;
			this.pivotDataTableControl.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("pivotDataTableControl.ImeMode")));
			this.pivotDataTableControl.Location = ((System.Drawing.Point)(resources.GetObject("pivotDataTableControl.Location")));
			this.pivotDataTableControl.Name = "pivotDataTableControl";
			this.pivotDataTableControl.PageFieldsVisible = true;
			this.pivotDataTableControl.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("pivotDataTableControl.RightToLeft")));
			this.pivotDataTableControl.Size = ((System.Drawing.Size)(resources.GetObject("pivotDataTableControl.Size")));
			this.pivotDataTableControl.TabIndex = ((int)(resources.GetObject("pivotDataTableControl.TabIndex")));
			this.pivotDataTableControl.Table = null;
			this.pivotDataTableControl.ToolBarVisible = true;
			this.pivotDataTableControl.Visible = ((bool)(resources.GetObject("pivotDataTableControl.Visible")));
			// 
			// mainMenu
			// 
			this.mainMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					 this.menuItemDemo,
																					 this.menuItemOptions});
			this.mainMenu.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("mainMenu.RightToLeft")));
			// 
			// menuItemDemo
			// 
			this.menuItemDemo.Enabled = ((bool)(resources.GetObject("menuItemDemo.Enabled")));
			this.menuItemDemo.Index = 0;
			this.menuItemDemo.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																						 this.menuItemSalesDemo});
			this.menuItemDemo.Shortcut = ((System.Windows.Forms.Shortcut)(resources.GetObject("menuItemDemo.Shortcut")));
			this.menuItemDemo.ShowShortcut = ((bool)(resources.GetObject("menuItemDemo.ShowShortcut")));
			this.menuItemDemo.Text = resources.GetString("menuItemDemo.Text");
			this.menuItemDemo.Visible = ((bool)(resources.GetObject("menuItemDemo.Visible")));
			// 
			// menuItemSalesDemo
			// 
			this.menuItemSalesDemo.Enabled = ((bool)(resources.GetObject("menuItemSalesDemo.Enabled")));
			this.menuItemSalesDemo.Index = 0;
			this.menuItemSalesDemo.Shortcut = ((System.Windows.Forms.Shortcut)(resources.GetObject("menuItemSalesDemo.Shortcut")));
			this.menuItemSalesDemo.ShowShortcut = ((bool)(resources.GetObject("menuItemSalesDemo.ShowShortcut")));
			this.menuItemSalesDemo.Text = resources.GetString("menuItemSalesDemo.Text");
			this.menuItemSalesDemo.Visible = ((bool)(resources.GetObject("menuItemSalesDemo.Visible")));
			this.menuItemSalesDemo.Click += new System.EventHandler(this.menuItemSalesDemo_Click);
			// 
			// menuItemOptions
			// 
			this.menuItemOptions.Enabled = ((bool)(resources.GetObject("menuItemOptions.Enabled")));
			this.menuItemOptions.Index = 1;
			this.menuItemOptions.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																							 this.menuItemCubeViewToolBar});
			this.menuItemOptions.Shortcut = ((System.Windows.Forms.Shortcut)(resources.GetObject("menuItemOptions.Shortcut")));
			this.menuItemOptions.ShowShortcut = ((bool)(resources.GetObject("menuItemOptions.ShowShortcut")));
			this.menuItemOptions.Text = resources.GetString("menuItemOptions.Text");
			this.menuItemOptions.Visible = ((bool)(resources.GetObject("menuItemOptions.Visible")));
			// 
			// menuItemCubeViewToolBar
			// 
			this.menuItemCubeViewToolBar.Enabled = ((bool)(resources.GetObject("menuItemCubeViewToolBar.Enabled")));
			this.menuItemCubeViewToolBar.Index = 0;
			this.menuItemCubeViewToolBar.Shortcut = ((System.Windows.Forms.Shortcut)(resources.GetObject("menuItemCubeViewToolBar.Shortcut")));
			this.menuItemCubeViewToolBar.ShowShortcut = ((bool)(resources.GetObject("menuItemCubeViewToolBar.ShowShortcut")));
			this.menuItemCubeViewToolBar.Text = resources.GetString("menuItemCubeViewToolBar.Text");
			this.menuItemCubeViewToolBar.Visible = ((bool)(resources.GetObject("menuItemCubeViewToolBar.Visible")));
			this.menuItemCubeViewToolBar.Click += new System.EventHandler(this.menuItemCubeViewToolBar_Click);
			// 
			// Form1
			// 
			this.AccessibleDescription = ((string)(resources.GetObject("$this.AccessibleDescription")));
			this.AccessibleName = ((string)(resources.GetObject("$this.AccessibleName")));
			this.AutoScaleBaseSize = ((System.Drawing.Size)(resources.GetObject("$this.AutoScaleBaseSize")));
			this.AutoScroll = ((bool)(resources.GetObject("$this.AutoScroll")));
			this.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMargin")));
			this.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMinSize")));
			this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
			this.ClientSize = ((System.Drawing.Size)(resources.GetObject("$this.ClientSize")));
			this.Controls.Add(this.pivotDataTableControl);
			this.Enabled = ((bool)(resources.GetObject("$this.Enabled")));
			this.Font = ((System.Drawing.Font)(resources.GetObject("$this.Font")));
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("$this.ImeMode")));
			this.Location = ((System.Drawing.Point)(resources.GetObject("$this.Location")));
			this.MaximumSize = ((System.Drawing.Size)(resources.GetObject("$this.MaximumSize")));
			this.Menu = this.mainMenu;
			this.MinimumSize = ((System.Drawing.Size)(resources.GetObject("$this.MinimumSize")));
			this.Name = "Form1";
			this.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("$this.RightToLeft")));
			this.StartPosition = ((System.Windows.Forms.FormStartPosition)(resources.GetObject("$this.StartPosition")));
			this.Text = resources.GetString("$this.Text");
			this.Load += new System.EventHandler(this.Form1_Load);
			this.ResumeLayout(false);
		}
		#endregion

		[STAThread]
		static void Main(string[] args) 
		{
			// Exactly one argument is accepted: "FIXSOURCE" matches, but "fixsource extra" starts
			// the UI instead.
			if( args != null
				&& args.Length == 1
				&& string.Compare(args[0], "fixsource", true) == 0)
			{
				FixSource();
				return;
			}
			try
			{
				System.Windows.Forms.Application.Run( new Form1() );
			}
			catch(Exception ex)
			{
				// Exceptions escaping the message loop are reported only by their message, after
				// which Main returns.
				System.Windows.Forms.MessageBox.Show(ex.Message);
			}

		}

		/// <summary>
		/// Strips the source-control attributes from the CSHARP node and turns the PivotDataTable
		/// project reference into a file reference to PivotDataTable.dll, then overwrites the
		/// project file; if any selected node is absent, the next member access on it throws.
		/// </summary>
		static private void FixSource()
		{
			string path = System.Windows.Forms.Application.StartupPath;
			string projectFileName = path + "\\PivotDemo.csproj";
			System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
			// With no resolver, loading does not fetch external resources such as DTDs.
			doc.XmlResolver = null;
			doc.Load(projectFileName);
			System.Xml.XmlElement csharpNode
				= (System.Xml.XmlElement)doc.SelectSingleNode("/VisualStudioProject/CSHARP");
			csharpNode.RemoveAttribute("SccProjectName");
			csharpNode.RemoveAttribute("SccLocalPath");
			csharpNode.RemoveAttribute("SccAuxPath");
			csharpNode.RemoveAttribute("SccProvider");
			System.Xml.XmlElement buildSettingNode
				= (System.Xml.XmlElement)csharpNode.SelectSingleNode("./Build/Settings");
			// The &#xd;&#xa; escapes are spliced in as raw text after serialization; setting them
			// through SetAttribute would escape the ampersands, which is why a placeholder is
			// written first and replaced below.
			string outputDlls = "'copy \"$(ProjectDir)Sales.xml\" \"$(ProjectDir)$(OutDir)\"&#xd;&#xa;copy \"$(ProjectDir)Sales.zh-CN.xml\" \"$(ProjectDir)$(OutDir)\"&#xd;&#xa;'";
			buildSettingNode.SetAttribute("PostBuildEvent", "{{{PostBuildEvent}}}");

			string xpath = "./Build/References/Reference[@Name=\"PivotDataTable\"]";
			System.Xml.XmlElement referenceNode
				= (System.Xml.XmlElement)csharpNode.SelectSingleNode(xpath);
			referenceNode.RemoveAttribute("Project");
			referenceNode.RemoveAttribute("Package");
			referenceNode.SetAttribute("AssemblyName", "PivotDataTable");
			referenceNode.SetAttribute("HintPath", "PivotDataTable.dll");

			string outXml = doc.OuterXml;
			// The search includes the attribute's quotes, so the value ends up wrapped in the
			// single quotes of outputDlls instead.
			outXml = outXml.Replace("\"{{{PostBuildEvent}}}\"", outputDlls);
			using(System.IO.StreamWriter writer = new System.IO.StreamWriter(projectFileName))
			{
				writer.Write(outXml);
			}
		}

		private void menuItemSalesDemo_Click(object sender, System.EventArgs e)
		{
			string dataFileName = "Sales.xml";
			string fieldProductCategory = "category";
			string fieldProduct	= "product";
			string fieldCountry	= "state_country";
			string fieldRegion	= "state_region";
			string fieldState = "state_name";
			string fieldYear = "year";
			string fieldMonth = "month";
			string fieldSaleDollars = "sale_dollars";
			string fieldSaleUnits = "sale_units";

			System.Globalization.CultureInfo zhCN = new System.Globalization.CultureInfo("zh-CN");
			System.Globalization.CultureInfo zhCHS = new System.Globalization.CultureInfo("zh-CHS");
			// Only zh-CN or zh-CHS selects the Chinese file and names; every other culture falls
			// back to the English ones.
			if(object.Equals(System.Globalization.CultureInfo.CurrentUICulture, zhCN)
				|| object.Equals(System.Globalization.CultureInfo.CurrentUICulture, zhCHS) )
			{
				dataFileName = "Sales.zh-CN.xml";
				fieldProductCategory = "产品类别";
				fieldProduct	= "产品";
				fieldCountry	= "国家";
				fieldRegion	= "地区";
				fieldState = "州";
				fieldYear = "年";
				fieldMonth = "月";
				fieldSaleDollars = "销售额";
				fieldSaleUnits = "销售量";
			}

			System.Data.DataSet ds = new System.Data.DataSet();
			// Only the first table of the loaded data set is handed to the control.
			ds.ReadXml(System.Windows.Forms.Application.StartupPath + "\\" + dataFileName);

			// Every field name added below must match a column of the file chosen above, so the
			// two sets of names change together.
			this.pivotDataTableControl.SuspendConfig();
			this.pivotDataTableControl.Table = ds.Tables[0];

			this.pivotDataTableControl.RowFields.Add(fieldProductCategory);
			this.pivotDataTableControl.RowFields.Add(fieldProduct);

			this.pivotDataTableControl.ColumnFields.Add(fieldCountry);
			this.pivotDataTableControl.ColumnFields.Add(fieldRegion);
			this.pivotDataTableControl.ColumnFields.Add(fieldState);

			this.pivotDataTableControl.PageFields.Add(fieldYear);
			this.pivotDataTableControl.PageFields.Add(fieldMonth);

			// Both measures are summed with Total aggregation.
			this.pivotDataTableControl.Measures.Add(fieldSaleDollars, PivotDataTable.AggregationType.Total);
			this.pivotDataTableControl.Measures.Add(fieldSaleUnits, PivotDataTable.AggregationType.Total);

			this.pivotDataTableControl.ResumeConfig();
		}

		private void menuItemCubeViewToolBar_Click(object sender, System.EventArgs e)
		{
			// The check mark is copied from the control after flipping, so menu and toolbar cannot
			// disagree.
			this.pivotDataTableControl.ToolBarVisible = ! this.pivotDataTableControl.ToolBarVisible;
			this.menuItemCubeViewToolBar.Checked = this.pivotDataTableControl.ToolBarVisible;
		}

		private void Form1_Load(object sender, System.EventArgs e)
		{
			// The designer sets ToolBarVisible without checking the menu item, so the mark is
			// synced once here.
			this.menuItemCubeViewToolBar.Checked = this.pivotDataTableControl.ToolBarVisible;
		}
	}
}
