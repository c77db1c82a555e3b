/*
 * Hosts a toolbar above a BottomPanel and sends each toolbar click, told apart by which button was
 * pressed, to that panel's cube view. Open reads the chosen XML file into a DataSet and makes its
 * first table the cube's data, showing any exception's message instead of throwing. The field-list
 * toggle shows or hides the splitter and the field list together and gives the cube view an etched
 * border only while the list is shown. Switch axis, print, preview, page setup and the two exports
 * are each passed straight to the cube view.
 */
namespace PivotDataTable {
	using System;
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;
	
	/// <summary>
	/// Summary description for MainPanel.
	/// </summary>
	internal class MainPanel : BorderedControl {
		private System.Windows.Forms.ImageList imageList;
		private System.Windows.Forms.ToolBarButton toolBarButtonOpen;
		private System.Windows.Forms.ToolBarButton toolBarButtonFieldList;
		private PivotDataTable.BottomPanel bottomPanel;
		private System.Windows.Forms.ToolBarButton toolBarButtonSeparator1;
		private System.Windows.Forms.ToolBarButton toolBarButtonSwitchAxis;
		private System.Windows.Forms.ToolBarButton toolBarButtonSeparator2;
		private System.Windows.Forms.ToolBarButton toolBarButtonPrint;
		private System.Windows.Forms.ToolBarButton toolBarButtonPrintPreview;
		private System.Windows.Forms.ToolBarButton toolBarButtonPageSetup;
		private System.Windows.Forms.ToolBarButton toolBarButtonExportToHTML;
		private System.Windows.Forms.ToolBarButton toolBarButtonSeparator3;
		private System.Windows.Forms.ToolBarButton toolBarButtonExportToExcel;
		internal System.Windows.Forms.ToolBar ToolBar;
		private System.ComponentModel.IContainer components = null;
	
		public MainPanel() {
			InitializeComponent();
		}
		protected override void Dispose( bool disposing ) {
			if( disposing && components != null ) components.Dispose();
			base.Dispose( disposing );
		}
		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(MainPanel));
			this.ToolBar = new System.Windows.Forms.ToolBar();
			this.toolBarButtonOpen = new System.Windows.Forms.ToolBarButton();
			this.toolBarButtonFieldList = new System.Windows.Forms.ToolBarButton();
			this.toolBarButtonSeparator1 = new System.Windows.Forms.ToolBarButton();
			this.toolBarButtonSwitchAxis = new System.Windows.Forms.ToolBarButton();
			this.toolBarButtonSeparator2 = new System.Windows.Forms.ToolBarButton();
			this.toolBarButtonPrint = new System.Windows.Forms.ToolBarButton();
			this.toolBarButtonPrintPreview = new System.Windows.Forms.ToolBarButton();
			this.toolBarButtonPageSetup = new System.Windows.Forms.ToolBarButton();
			this.toolBarButtonSeparator3 = new System.Windows.Forms.ToolBarButton();
			this.toolBarButtonExportToHTML = new System.Windows.Forms.ToolBarButton();
			this.toolBarButtonExportToExcel = new System.Windows.Forms.ToolBarButton();
			this.imageList = new System.Windows.Forms.ImageList(this.components);
			this.bottomPanel = new PivotDataTable.BottomPanel();
			this.SuspendLayout();
			// 
			// toolBar
			// 
			this.ToolBar.AccessibleDescription = resources.GetString("toolBar.AccessibleDescription");
			this.ToolBar.AccessibleName = resources.GetString("toolBar.AccessibleName");
			this.ToolBar.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("toolBar.Anchor")));
			this.ToolBar.Appearance = ((System.Windows.Forms.ToolBarAppearance)(resources.GetObject("toolBar.Appearance")));
			this.ToolBar.AutoSize = ((bool)(resources.GetObject("toolBar.AutoSize")));
			this.ToolBar.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("toolBar.BackgroundImage")));
			this.ToolBar.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] {
																				  this.toolBarButtonOpen,
																				  this.toolBarButtonFieldList,
																				  this.toolBarButtonSeparator1,
																				  this.toolBarButtonSwitchAxis,
																				  this.toolBarButtonSeparator2,
																				  this.toolBarButtonPrint,
																				  this.toolBarButtonPrintPreview,
																				  this.toolBarButtonPageSetup,
																				  this.toolBarButtonSeparator3,
																				  this.toolBarButtonExportToHTML,
																				  this.toolBarButtonExportToExcel});
			this.ToolBar.ButtonSize = ((System.Drawing.Size)(resources.GetObject("toolBar.ButtonSize")));
			this.ToolBar.Divider = false;
			this.ToolBar.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("toolBar.Dock")));
			this.ToolBar.DropDownArrows = ((bool)(resources.GetObject("toolBar.DropDownArrows")));
			this.ToolBar.Enabled = ((bool)(resources.GetObject("toolBar.Enabled")));
			this.ToolBar.Font = ((System.Drawing.Font)(resources.GetObject("toolBar.Font")));
			this.ToolBar.ImageList = this.imageList;
			this.ToolBar.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("toolBar.ImeMode")));
			this.ToolBar.Location = ((System.Drawing.Point)(resources.GetObject("toolBar.Location")));
			this.ToolBar.Name = "toolBar";
			this.ToolBar.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("toolBar.RightToLeft")));
			this.ToolBar.ShowToolTips = ((bool)(resources.GetObject("toolBar.ShowToolTips")));
			this.ToolBar.Size = ((System.Drawing.Size)(resources.GetObject("toolBar.Size")));
			this.ToolBar.TabIndex = ((int)(resources.GetObject("toolBar.TabIndex")));
			this.ToolBar.TextAlign = ((System.Windows.Forms.ToolBarTextAlign)(resources.GetObject("toolBar.TextAlign")));
			this.ToolBar.Visible = ((bool)(resources.GetObject("toolBar.Visible")));
			this.ToolBar.Wrappable = ((bool)(resources.GetObject("toolBar.Wrappable")));
			this.ToolBar.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(delegate(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e) {
				if(e.Button == toolBarButtonOpen) {
					using(OpenFileDialog openFileDialog = new OpenFileDialog()) {
						openFileDialog.Filter = "Data Class Files (*.xml)|*.xml|All Files (*.*)|*.*";
					
						if(DialogResult.OK == openFileDialog.ShowDialog()) {
							try {
								System.Data.DataSet ds = 
									new System.Data.DataSet();
								ds.ReadXml(openFileDialog.FileName);
								Bottom.CubeView.Table = ds.Tables[0];
							}
							catch(Exception ex) {
								PaintHelper.ShowError(this, ex.Message);
							}
						}
					}
				}
				else if(e.Button == toolBarButtonFieldList) {
					SuspendLayout();
					if(e.Button.Pushed) {
						bottomPanel.Splitter.Visible = true;
						bottomPanel.FieldList.Visible = true;
						bottomPanel.CubeView.BorderStyle = BorderStyle.Etched;
					}
					else {
						bottomPanel.Splitter.Visible = false;
						bottomPanel.FieldList.Visible = false;
						bottomPanel.CubeView.BorderStyle = BorderStyle.None;
					}
			
					ResumeLayout();
				}
				else if(e.Button == toolBarButtonSwitchAxis) {
					bottomPanel.CubeView.SwitchAxis();
				}
				else if(e.Button == toolBarButtonPrint) {
					bottomPanel.CubeView.Print();
				}
				else if(e.Button == toolBarButtonPrintPreview) {
					bottomPanel.CubeView.PrintPreview();
				}
				else if(e.Button == toolBarButtonPageSetup) {
					bottomPanel.CubeView.ShowPageSetup();
				}
				else if(e.Button == toolBarButtonExportToHTML) {
					bottomPanel.CubeView.ExportHtml();
				}
				else if(e.Button == toolBarButtonExportToExcel) {
					bottomPanel.CubeView.ExportExcel();
				}
			});
			// 
			// toolBarButtonOpen
			// 
			this.toolBarButtonOpen.Enabled = ((bool)(resources.GetObject("toolBarButtonOpen.Enabled")));
			this.toolBarButtonOpen.ImageIndex = ((int)(resources.GetObject("toolBarButtonOpen.ImageIndex")));
			this.toolBarButtonOpen.Text = resources.GetString("toolBarButtonOpen.Text");
			this.toolBarButtonOpen.ToolTipText = resources.GetString("toolBarButtonOpen.ToolTipText");
			this.toolBarButtonOpen.Visible = ((bool)(resources.GetObject("toolBarButtonOpen.Visible")));
			// 
			// toolBarButtonFieldList
			// 
			this.toolBarButtonFieldList.Enabled = ((bool)(resources.GetObject("toolBarButtonFieldList.Enabled")));
			this.toolBarButtonFieldList.ImageIndex = ((int)(resources.GetObject("toolBarButtonFieldList.ImageIndex")));
			this.toolBarButtonFieldList.Style = System.Windows.Forms.ToolBarButtonStyle.ToggleButton;
			this.toolBarButtonFieldList.Text = resources.GetString("toolBarButtonFieldList.Text");
			this.toolBarButtonFieldList.ToolTipText = resources.GetString("toolBarButtonFieldList.ToolTipText");
			this.toolBarButtonFieldList.Visible = ((bool)(resources.GetObject("toolBarButtonFieldList.Visible")));
			// 
			// toolBarButtonSeparator1
			// 
			this.toolBarButtonSeparator1.Enabled = ((bool)(resources.GetObject("toolBarButtonSeparator1.Enabled")));
			this.toolBarButtonSeparator1.ImageIndex = ((int)(resources.GetObject("toolBarButtonSeparator1.ImageIndex")));
			this.toolBarButtonSeparator1.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			this.toolBarButtonSeparator1.Text = resources.GetString("toolBarButtonSeparator1.Text");
			this.toolBarButtonSeparator1.ToolTipText = resources.GetString("toolBarButtonSeparator1.ToolTipText");
			this.toolBarButtonSeparator1.Visible = ((bool)(resources.GetObject("toolBarButtonSeparator1.Visible")));
			// 
			// toolBarButtonSwitchAxis
			// 
			this.toolBarButtonSwitchAxis.Enabled = ((bool)(resources.GetObject("toolBarButtonSwitchAxis.Enabled")));
			this.toolBarButtonSwitchAxis.ImageIndex = ((int)(resources.GetObject("toolBarButtonSwitchAxis.ImageIndex")));
			this.toolBarButtonSwitchAxis.Text = resources.GetString("toolBarButtonSwitchAxis.Text");
			this.toolBarButtonSwitchAxis.ToolTipText = resources.GetString("toolBarButtonSwitchAxis.ToolTipText");
			this.toolBarButtonSwitchAxis.Visible = ((bool)(resources.GetObject("toolBarButtonSwitchAxis.Visible")));
			// 
			// toolBarButtonSeparator2
			// 
			this.toolBarButtonSeparator2.Enabled = ((bool)(resources.GetObject("toolBarButtonSeparator2.Enabled")));
			this.toolBarButtonSeparator2.ImageIndex = ((int)(resources.GetObject("toolBarButtonSeparator2.ImageIndex")));
			this.toolBarButtonSeparator2.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			this.toolBarButtonSeparator2.Text = resources.GetString("toolBarButtonSeparator2.Text");
			this.toolBarButtonSeparator2.ToolTipText = resources.GetString("toolBarButtonSeparator2.ToolTipText");
			this.toolBarButtonSeparator2.Visible = ((bool)(resources.GetObject("toolBarButtonSeparator2.Visible")));
			// 
			// toolBarButtonPrint
			// 
			this.toolBarButtonPrint.Enabled = ((bool)(resources.GetObject("toolBarButtonPrint.Enabled")));
			this.toolBarButtonPrint.ImageIndex = ((int)(resources.GetObject("toolBarButtonPrint.ImageIndex")));
			this.toolBarButtonPrint.Text = resources.GetString("toolBarButtonPrint.Text");
			this.toolBarButtonPrint.ToolTipText = resources.GetString("toolBarButtonPrint.ToolTipText");
			this.toolBarButtonPrint.Visible = ((bool)(resources.GetObject("toolBarButtonPrint.Visible")));
			// 
			// toolBarButtonPrintPreview
			// 
			this.toolBarButtonPrintPreview.Enabled = ((bool)(resources.GetObject("toolBarButtonPrintPreview.Enabled")));
			this.toolBarButtonPrintPreview.ImageIndex = ((int)(resources.GetObject("toolBarButtonPrintPreview.ImageIndex")));
			this.toolBarButtonPrintPreview.Text = resources.GetString("toolBarButtonPrintPreview.Text");
			this.toolBarButtonPrintPreview.ToolTipText = resources.GetString("toolBarButtonPrintPreview.ToolTipText");
			this.toolBarButtonPrintPreview.Visible = ((bool)(resources.GetObject("toolBarButtonPrintPreview.Visible")));
			// 
			// toolBarButtonPageSetup
			// 
			this.toolBarButtonPageSetup.Enabled = ((bool)(resources.GetObject("toolBarButtonPageSetup.Enabled")));
			this.toolBarButtonPageSetup.ImageIndex = ((int)(resources.GetObject("toolBarButtonPageSetup.ImageIndex")));
			this.toolBarButtonPageSetup.Text = resources.GetString("toolBarButtonPageSetup.Text");
			this.toolBarButtonPageSetup.ToolTipText = resources.GetString("toolBarButtonPageSetup.ToolTipText");
			this.toolBarButtonPageSetup.Visible = ((bool)(resources.GetObject("toolBarButtonPageSetup.Visible")));
			// 
			// toolBarButtonSeparator3
			// 
			this.toolBarButtonSeparator3.Enabled = ((bool)(resources.GetObject("toolBarButtonSeparator3.Enabled")));
			this.toolBarButtonSeparator3.ImageIndex = ((int)(resources.GetObject("toolBarButtonSeparator3.ImageIndex")));
			this.toolBarButtonSeparator3.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			this.toolBarButtonSeparator3.Text = resources.GetString("toolBarButtonSeparator3.Text");
			this.toolBarButtonSeparator3.ToolTipText = resources.GetString("toolBarButtonSeparator3.ToolTipText");
			this.toolBarButtonSeparator3.Visible = ((bool)(resources.GetObject("toolBarButtonSeparator3.Visible")));
			// 
			// toolBarButtonExportToHTML
			// 
			this.toolBarButtonExportToHTML.Enabled = ((bool)(resources.GetObject("toolBarButtonExportToHTML.Enabled")));
			this.toolBarButtonExportToHTML.ImageIndex = ((int)(resources.GetObject("toolBarButtonExportToHTML.ImageIndex")));
			this.toolBarButtonExportToHTML.Text = resources.GetString("toolBarButtonExportToHTML.Text");
			this.toolBarButtonExportToHTML.ToolTipText = resources.GetString("toolBarButtonExportToHTML.ToolTipText");
			this.toolBarButtonExportToHTML.Visible = ((bool)(resources.GetObject("toolBarButtonExportToHTML.Visible")));
			// 
			// toolBarButtonExportToExcel
			// 
			this.toolBarButtonExportToExcel.Enabled = ((bool)(resources.GetObject("toolBarButtonExportToExcel.Enabled")));
			this.toolBarButtonExportToExcel.ImageIndex = ((int)(resources.GetObject("toolBarButtonExportToExcel.ImageIndex")));
			this.toolBarButtonExportToExcel.Text = resources.GetString("toolBarButtonExportToExcel.Text");
			this.toolBarButtonExportToExcel.ToolTipText = resources.GetString("toolBarButtonExportToExcel.ToolTipText");
			this.toolBarButtonExportToExcel.Visible = ((bool)(resources.GetObject("toolBarButtonExportToExcel.Visible")));
			// 
			// imageList
			// 
			this.imageList.ImageSize = ((System.Drawing.Size)(resources.GetObject("imageList.ImageSize")));
			this.imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList.ImageStream")));
			this.imageList.TransparentColor = System.Drawing.Color.White;
			// 
			// bottomPanel
			// 
			this.bottomPanel.AccessibleDescription = resources.GetString("bottomPanel.AccessibleDescription");
			this.bottomPanel.AccessibleName = resources.GetString("bottomPanel.AccessibleName");
			this.bottomPanel.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("bottomPanel.Anchor")));
			this.bottomPanel.AutoScroll = ((bool)(resources.GetObject("bottomPanel.AutoScroll")));
			this.bottomPanel.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("bottomPanel.AutoScrollMargin")));
			this.bottomPanel.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("bottomPanel.AutoScrollMinSize")));
			this.bottomPanel.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("bottomPanel.BackgroundImage")));
			this.bottomPanel.BorderSides = System.Windows.Forms.Border3DSide.Top;
			this.bottomPanel.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("bottomPanel.Dock")));
			this.bottomPanel.DockPadding.Top = 2;
			this.bottomPanel.Enabled = ((bool)(resources.GetObject("bottomPanel.Enabled")));
			this.bottomPanel.Font = ((System.Drawing.Font)(resources.GetObject("bottomPanel.Font")));
			this.bottomPanel.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("bottomPanel.ImeMode")));
			this.bottomPanel.Location = ((System.Drawing.Point)(resources.GetObject("bottomPanel.Location")));
			this.bottomPanel.Name = "bottomPanel";
			this.bottomPanel.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("bottomPanel.RightToLeft")));
			this.bottomPanel.Size = ((System.Drawing.Size)(resources.GetObject("bottomPanel.Size")));
			this.bottomPanel.TabIndex = ((int)(resources.GetObject("bottomPanel.TabIndex")));
			this.bottomPanel.Visible = ((bool)(resources.GetObject("bottomPanel.Visible")));
			// 
			// MainPanel
			// 
			this.AccessibleDescription = resources.GetString("$this.AccessibleDescription");
			this.AccessibleName = resources.GetString("$this.AccessibleName");
			this.AutoScroll = ((bool)(resources.GetObject("$this.AutoScroll")));
			this.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMargin")));
			this.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMinSize")));
			this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
			this.Controls.Add(this.bottomPanel);
			this.Controls.Add(this.ToolBar);
			this.DockPadding.Bottom = 2;
			this.DockPadding.Left = 2;
			this.DockPadding.Right = 2;
			this.DockPadding.Top = 2;
			this.Enabled = ((bool)(resources.GetObject("$this.Enabled")));
			this.Font = ((System.Drawing.Font)(resources.GetObject("$this.Font")));
			this.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("$this.ImeMode")));
			this.Location = ((System.Drawing.Point)(resources.GetObject("$this.Location")));
			this.Name = "MainPanel";
			this.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("$this.RightToLeft")));
			this.Size = ((System.Drawing.Size)(resources.GetObject("$this.Size")));
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Exposes the panel holding the cube view, field list and splitter that the toolbar
		/// handler acts on.
		/// </summary>
		public PivotDataTable.BottomPanel Bottom {
			get {
				return bottomPanel;
			}
		}
	}
}
