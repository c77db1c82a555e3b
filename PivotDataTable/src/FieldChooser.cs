/*
 * Shows a popup that lists the keys of TargetField as checkboxes, lets the user choose which keys
 * are enabled, and offers sort, expand and collapse actions on that field. TargetField must be set
 * before the form loads. Load fills the list and records each key's IsEnabled in chkValsVal. The
 * ItemCheck handler flags any later change. OK writes the checks back and refreshes the cube only
 * when they differ from that record.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Collections;

namespace PivotDataTable
{
	/// <summary>
	/// Field Chooser
	/// Summary description for FieldChooser.
	/// </summary>
	internal class FieldChooser : PopupForm
	{
		#region Fields
		private System.Windows.Forms.CheckedListBox checkedListBoxValues;
		private System.Windows.Forms.ImageList imageList;
		private System.Windows.Forms.ToolBar toolBarOperations;
		private System.Windows.Forms.ToolBar toolBarFilterValues;
		private System.Windows.Forms.Button buttonOK;
		private System.Windows.Forms.Button buttonCancel;
		private System.Windows.Forms.ToolBarButton toolBarButtonAscending;
		private System.Windows.Forms.ToolBarButton toolBarButtonDescending;
		private System.Windows.Forms.ToolBarButton toolBarButtonCheckAll;
		private System.Windows.Forms.ToolBarButton toolBarButtonClear;
		private System.Windows.Forms.ToolBarButton toolBarButtonToggle;
		private System.Windows.Forms.ToolBarButton toolBarButtonSep1;
		private System.Windows.Forms.ToolBarButton toolBarButtonExpand;
		private System.Windows.Forms.ToolBarButton toolBarButtonCollapse;
		private System.Windows.Forms.ToolBarButton toolBarButtonSep2;
		private System.Windows.Forms.ToolBarButton toolBarButtonOK;
		private System.Windows.Forms.ToolBarButton toolBarButtonCancel;
		public CubeField TargetField;
		/// <summary>
		/// Holds the IsEnabled value each key had at load, in the same order as the list items, so
		/// index i in both refers to the same key.
		/// </summary>
		private System.Collections.ArrayList chkValsVal;
		private System.ComponentModel.IContainer components = null;
		/// <summary>
		/// Stays false while Load checks items, so those programmatic checks are not taken as user
		/// edits.
		/// </summary>
		private bool bChkValsValLoaded = false;
		/// <summary>
		/// While false, OK skips both the comparison and the write-back.
		/// </summary>
		private bool bChkValsValItemchecked = false;
		#endregion

		#region Constructor
		public FieldChooser() {
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}
		#endregion

		#region Dispose
		protected override void Dispose( bool disposing )
		{
			if( disposing ) {
				if(components != null) {
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#endregion

		#region Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(FieldChooser));
			this.checkedListBoxValues = new System.Windows.Forms.CheckedListBox();
			this.imageList = new System.Windows.Forms.ImageList(components);
			this.toolBarOperations = new System.Windows.Forms.ToolBar();
			this.toolBarButtonAscending = new System.Windows.Forms.ToolBarButton();
			this.toolBarButtonDescending = new System.Windows.Forms.ToolBarButton();
			this.toolBarButtonSep1 = new System.Windows.Forms.ToolBarButton();
			this.toolBarButtonExpand = new System.Windows.Forms.ToolBarButton();
			this.toolBarButtonCollapse = new System.Windows.Forms.ToolBarButton();
			this.toolBarFilterValues = new System.Windows.Forms.ToolBar();
			this.toolBarButtonCheckAll = new System.Windows.Forms.ToolBarButton();
			this.toolBarButtonClear = new System.Windows.Forms.ToolBarButton();
			this.toolBarButtonToggle = new System.Windows.Forms.ToolBarButton();
			this.toolBarButtonSep2 = new System.Windows.Forms.ToolBarButton();
			this.toolBarButtonOK = new System.Windows.Forms.ToolBarButton();
			this.toolBarButtonCancel = new System.Windows.Forms.ToolBarButton();
			this.buttonOK = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// checkedListBoxValues
			// 
			this.checkedListBoxValues.AccessibleDescription = resources.GetString("checkedListBoxValues.AccessibleDescription");
			this.checkedListBoxValues.AccessibleName = resources.GetString("checkedListBoxValues.AccessibleName");
			this.checkedListBoxValues.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("checkedListBoxValues.Anchor")));
			this.checkedListBoxValues.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("checkedListBoxValues.BackgroundImage")));
			this.checkedListBoxValues.CheckOnClick = true;
			this.checkedListBoxValues.ColumnWidth = ((int)(resources.GetObject("checkedListBoxValues.ColumnWidth")));
			this.checkedListBoxValues.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("checkedListBoxValues.Dock")));
			this.checkedListBoxValues.Enabled = ((bool)(resources.GetObject("checkedListBoxValues.Enabled")));
			this.checkedListBoxValues.Font = ((System.Drawing.Font)(resources.GetObject("checkedListBoxValues.Font")));
			this.checkedListBoxValues.HorizontalExtent = ((int)(resources.GetObject("checkedListBoxValues.HorizontalExtent")));
			this.checkedListBoxValues.HorizontalScrollbar = ((bool)(resources.GetObject("checkedListBoxValues.HorizontalScrollbar")));
			this.checkedListBoxValues.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("checkedListBoxValues.ImeMode")));
			this.checkedListBoxValues.IntegralHeight = ((bool)(resources.GetObject("checkedListBoxValues.IntegralHeight")));
			this.checkedListBoxValues.Location = ((System.Drawing.Point)(resources.GetObject("checkedListBoxValues.Location")));
			this.checkedListBoxValues.Name = "checkedListBoxValues";
			this.checkedListBoxValues.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("checkedListBoxValues.RightToLeft")));
			this.checkedListBoxValues.ScrollAlwaysVisible = ((bool)(resources.GetObject("checkedListBoxValues.ScrollAlwaysVisible")));
			this.checkedListBoxValues.Size = ((System.Drawing.Size)(resources.GetObject("checkedListBoxValues.Size")));
			this.checkedListBoxValues.TabIndex = ((int)(resources.GetObject("checkedListBoxValues.TabIndex")));
			this.checkedListBoxValues.Visible = ((bool)(resources.GetObject("checkedListBoxValues.Visible")));
			this.checkedListBoxValues.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.checkedListBoxValues_ItemCheck);
			// 
			// imageList
			// 
			this.imageList.ImageSize = ((System.Drawing.Size)(resources.GetObject("imageList.ImageSize")));
			this.imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList.ImageStream")));
			this.imageList.TransparentColor = System.Drawing.Color.White;
			// 
			// toolBarOperations
			// 
			this.toolBarOperations.AccessibleDescription = resources.GetString("toolBarOperations.AccessibleDescription");
			this.toolBarOperations.AccessibleName = resources.GetString("toolBarOperations.AccessibleName");
			this.toolBarOperations.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("toolBarOperations.Anchor")));
			this.toolBarOperations.Appearance = ((System.Windows.Forms.ToolBarAppearance)(resources.GetObject("toolBarOperations.Appearance")));
			this.toolBarOperations.AutoSize = ((bool)(resources.GetObject("toolBarOperations.AutoSize")));
			this.toolBarOperations.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("toolBarOperations.BackgroundImage")));
			this.toolBarOperations.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] {
																								  this.toolBarButtonAscending,
																								  this.toolBarButtonDescending,
																								  this.toolBarButtonSep1,
																								  this.toolBarButtonExpand,
																								  this.toolBarButtonCollapse});
			this.toolBarOperations.ButtonSize = ((System.Drawing.Size)(resources.GetObject("toolBarOperations.ButtonSize")));
			this.toolBarOperations.Divider = false;
			this.toolBarOperations.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("toolBarOperations.Dock")));
			this.toolBarOperations.DropDownArrows = ((bool)(resources.GetObject("toolBarOperations.DropDownArrows")));
			this.toolBarOperations.Enabled = ((bool)(resources.GetObject("toolBarOperations.Enabled")));
			this.toolBarOperations.Font = ((System.Drawing.Font)(resources.GetObject("toolBarOperations.Font")));
			this.toolBarOperations.ImageList = this.imageList;
			this.toolBarOperations.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("toolBarOperations.ImeMode")));
			this.toolBarOperations.Location = ((System.Drawing.Point)(resources.GetObject("toolBarOperations.Location")));
			this.toolBarOperations.Name = "toolBarOperations";
			this.toolBarOperations.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("toolBarOperations.RightToLeft")));
			this.toolBarOperations.ShowToolTips = ((bool)(resources.GetObject("toolBarOperations.ShowToolTips")));
			this.toolBarOperations.Size = ((System.Drawing.Size)(resources.GetObject("toolBarOperations.Size")));
			this.toolBarOperations.TabIndex = ((int)(resources.GetObject("toolBarOperations.TabIndex")));
			this.toolBarOperations.TextAlign = ((System.Windows.Forms.ToolBarTextAlign)(resources.GetObject("toolBarOperations.TextAlign")));
			this.toolBarOperations.Visible = ((bool)(resources.GetObject("toolBarOperations.Visible")));
			this.toolBarOperations.Wrappable = ((bool)(resources.GetObject("toolBarOperations.Wrappable")));
			this.toolBarOperations.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.toolBarOperations_ButtonClick);
			// 
			// toolBarButtonAscending
			// 
			this.toolBarButtonAscending.Enabled = ((bool)(resources.GetObject("toolBarButtonAscending.Enabled")));
			this.toolBarButtonAscending.ImageIndex = ((int)(resources.GetObject("toolBarButtonAscending.ImageIndex")));
			this.toolBarButtonAscending.Text = resources.GetString("toolBarButtonAscending.Text");
			this.toolBarButtonAscending.ToolTipText = resources.GetString("toolBarButtonAscending.ToolTipText");
			this.toolBarButtonAscending.Visible = ((bool)(resources.GetObject("toolBarButtonAscending.Visible")));
			// 
			// toolBarButtonDescending
			// 
			this.toolBarButtonDescending.Enabled = ((bool)(resources.GetObject("toolBarButtonDescending.Enabled")));
			this.toolBarButtonDescending.ImageIndex = ((int)(resources.GetObject("toolBarButtonDescending.ImageIndex")));
			this.toolBarButtonDescending.Text = resources.GetString("toolBarButtonDescending.Text");
			this.toolBarButtonDescending.ToolTipText = resources.GetString("toolBarButtonDescending.ToolTipText");
			this.toolBarButtonDescending.Visible = ((bool)(resources.GetObject("toolBarButtonDescending.Visible")));
			// 
			// toolBarButtonSep1
			// 
			this.toolBarButtonSep1.Enabled = ((bool)(resources.GetObject("toolBarButtonSep1.Enabled")));
			this.toolBarButtonSep1.ImageIndex = ((int)(resources.GetObject("toolBarButtonSep1.ImageIndex")));
			this.toolBarButtonSep1.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			this.toolBarButtonSep1.Text = resources.GetString("toolBarButtonSep1.Text");
			this.toolBarButtonSep1.ToolTipText = resources.GetString("toolBarButtonSep1.ToolTipText");
			this.toolBarButtonSep1.Visible = ((bool)(resources.GetObject("toolBarButtonSep1.Visible")));
			// 
			// toolBarButtonExpand
			// 
			this.toolBarButtonExpand.Enabled = ((bool)(resources.GetObject("toolBarButtonExpand.Enabled")));
			this.toolBarButtonExpand.ImageIndex = ((int)(resources.GetObject("toolBarButtonExpand.ImageIndex")));
			this.toolBarButtonExpand.Text = resources.GetString("toolBarButtonExpand.Text");
			this.toolBarButtonExpand.ToolTipText = resources.GetString("toolBarButtonExpand.ToolTipText");
			this.toolBarButtonExpand.Visible = ((bool)(resources.GetObject("toolBarButtonExpand.Visible")));
			// 
			// toolBarButtonCollapse
			// 
			this.toolBarButtonCollapse.Enabled = ((bool)(resources.GetObject("toolBarButtonCollapse.Enabled")));
			this.toolBarButtonCollapse.ImageIndex = ((int)(resources.GetObject("toolBarButtonCollapse.ImageIndex")));
			this.toolBarButtonCollapse.Text = resources.GetString("toolBarButtonCollapse.Text");
			this.toolBarButtonCollapse.ToolTipText = resources.GetString("toolBarButtonCollapse.ToolTipText");
			this.toolBarButtonCollapse.Visible = ((bool)(resources.GetObject("toolBarButtonCollapse.Visible")));
			// 
			// toolBarFilterValues
			// 
			this.toolBarFilterValues.AccessibleDescription = resources.GetString("toolBarFilterValues.AccessibleDescription");
			this.toolBarFilterValues.AccessibleName = resources.GetString("toolBarFilterValues.AccessibleName");
			this.toolBarFilterValues.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("toolBarFilterValues.Anchor")));
			this.toolBarFilterValues.Appearance = ((System.Windows.Forms.ToolBarAppearance)(resources.GetObject("toolBarFilterValues.Appearance")));
			this.toolBarFilterValues.AutoSize = ((bool)(resources.GetObject("toolBarFilterValues.AutoSize")));
			this.toolBarFilterValues.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("toolBarFilterValues.BackgroundImage")));
			this.toolBarFilterValues.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] {
																								   this.toolBarButtonCheckAll,
																								   this.toolBarButtonClear,
																								   this.toolBarButtonToggle,
																								   this.toolBarButtonSep2,
																								   this.toolBarButtonOK,
																								   this.toolBarButtonCancel});
			this.toolBarFilterValues.ButtonSize = ((System.Drawing.Size)(resources.GetObject("toolBarFilterValues.ButtonSize")));
			this.toolBarFilterValues.Divider = false;
			this.toolBarFilterValues.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("toolBarFilterValues.Dock")));
			this.toolBarFilterValues.DropDownArrows = ((bool)(resources.GetObject("toolBarFilterValues.DropDownArrows")));
			this.toolBarFilterValues.Enabled = ((bool)(resources.GetObject("toolBarFilterValues.Enabled")));
			this.toolBarFilterValues.Font = ((System.Drawing.Font)(resources.GetObject("toolBarFilterValues.Font")));
			this.toolBarFilterValues.ImageList = this.imageList;
			this.toolBarFilterValues.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("toolBarFilterValues.ImeMode")));
			this.toolBarFilterValues.Location = ((System.Drawing.Point)(resources.GetObject("toolBarFilterValues.Location")));
			this.toolBarFilterValues.Name = "toolBarFilterValues";
			this.toolBarFilterValues.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("toolBarFilterValues.RightToLeft")));
			this.toolBarFilterValues.ShowToolTips = ((bool)(resources.GetObject("toolBarFilterValues.ShowToolTips")));
			this.toolBarFilterValues.Size = ((System.Drawing.Size)(resources.GetObject("toolBarFilterValues.Size")));
			this.toolBarFilterValues.TabIndex = ((int)(resources.GetObject("toolBarFilterValues.TabIndex")));
			this.toolBarFilterValues.TextAlign = ((System.Windows.Forms.ToolBarTextAlign)(resources.GetObject("toolBarFilterValues.TextAlign")));
			this.toolBarFilterValues.Visible = ((bool)(resources.GetObject("toolBarFilterValues.Visible")));
			this.toolBarFilterValues.Wrappable = ((bool)(resources.GetObject("toolBarFilterValues.Wrappable")));
			this.toolBarFilterValues.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.toolBarFilterValues_ButtonClick);
			// 
			// toolBarButtonCheckAll
			// 
			this.toolBarButtonCheckAll.Enabled = ((bool)(resources.GetObject("toolBarButtonCheckAll.Enabled")));
			this.toolBarButtonCheckAll.ImageIndex = ((int)(resources.GetObject("toolBarButtonCheckAll.ImageIndex")));
			this.toolBarButtonCheckAll.Text = resources.GetString("toolBarButtonCheckAll.Text");
			this.toolBarButtonCheckAll.ToolTipText = resources.GetString("toolBarButtonCheckAll.ToolTipText");
			this.toolBarButtonCheckAll.Visible = ((bool)(resources.GetObject("toolBarButtonCheckAll.Visible")));
			// 
			// toolBarButtonClear
			// 
			this.toolBarButtonClear.Enabled = ((bool)(resources.GetObject("toolBarButtonClear.Enabled")));
			this.toolBarButtonClear.ImageIndex = ((int)(resources.GetObject("toolBarButtonClear.ImageIndex")));
			this.toolBarButtonClear.Text = resources.GetString("toolBarButtonClear.Text");
			this.toolBarButtonClear.ToolTipText = resources.GetString("toolBarButtonClear.ToolTipText");
			this.toolBarButtonClear.Visible = ((bool)(resources.GetObject("toolBarButtonClear.Visible")));
			// 
			// toolBarButtonToggle
			// 
			this.toolBarButtonToggle.Enabled = ((bool)(resources.GetObject("toolBarButtonToggle.Enabled")));
			this.toolBarButtonToggle.ImageIndex = ((int)(resources.GetObject("toolBarButtonToggle.ImageIndex")));
			this.toolBarButtonToggle.Text = resources.GetString("toolBarButtonToggle.Text");
			this.toolBarButtonToggle.ToolTipText = resources.GetString("toolBarButtonToggle.ToolTipText");
			this.toolBarButtonToggle.Visible = ((bool)(resources.GetObject("toolBarButtonToggle.Visible")));
			// 
			// toolBarButtonSep2
			// 
			this.toolBarButtonSep2.Enabled = ((bool)(resources.GetObject("toolBarButtonSep2.Enabled")));
			this.toolBarButtonSep2.ImageIndex = ((int)(resources.GetObject("toolBarButtonSep2.ImageIndex")));
			this.toolBarButtonSep2.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			this.toolBarButtonSep2.Text = resources.GetString("toolBarButtonSep2.Text");
			this.toolBarButtonSep2.ToolTipText = resources.GetString("toolBarButtonSep2.ToolTipText");
			this.toolBarButtonSep2.Visible = ((bool)(resources.GetObject("toolBarButtonSep2.Visible")));
			// 
			// toolBarButtonOK
			// 
			this.toolBarButtonOK.Enabled = ((bool)(resources.GetObject("toolBarButtonOK.Enabled")));
			this.toolBarButtonOK.ImageIndex = ((int)(resources.GetObject("toolBarButtonOK.ImageIndex")));
			this.toolBarButtonOK.Text = resources.GetString("toolBarButtonOK.Text");
			this.toolBarButtonOK.ToolTipText = resources.GetString("toolBarButtonOK.ToolTipText");
			this.toolBarButtonOK.Visible = ((bool)(resources.GetObject("toolBarButtonOK.Visible")));
			// 
			// toolBarButtonCancel
			// 
			this.toolBarButtonCancel.Enabled = ((bool)(resources.GetObject("toolBarButtonCancel.Enabled")));
			this.toolBarButtonCancel.ImageIndex = ((int)(resources.GetObject("toolBarButtonCancel.ImageIndex")));
			this.toolBarButtonCancel.Text = resources.GetString("toolBarButtonCancel.Text");
			this.toolBarButtonCancel.ToolTipText = resources.GetString("toolBarButtonCancel.ToolTipText");
			this.toolBarButtonCancel.Visible = ((bool)(resources.GetObject("toolBarButtonCancel.Visible")));
			// 
			// buttonOK
			// 
			this.buttonOK.AccessibleDescription = resources.GetString("buttonOK.AccessibleDescription");
			this.buttonOK.AccessibleName = resources.GetString("buttonOK.AccessibleName");
			this.buttonOK.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("buttonOK.Anchor")));
			this.buttonOK.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("buttonOK.BackgroundImage")));
			this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonOK.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("buttonOK.Dock")));
			this.buttonOK.Enabled = ((bool)(resources.GetObject("buttonOK.Enabled")));
			this.buttonOK.FlatStyle = ((System.Windows.Forms.FlatStyle)(resources.GetObject("buttonOK.FlatStyle")));
			this.buttonOK.Font = ((System.Drawing.Font)(resources.GetObject("buttonOK.Font")));
			this.buttonOK.Image = ((System.Drawing.Image)(resources.GetObject("buttonOK.Image")));
			this.buttonOK.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("buttonOK.ImageAlign")));
			this.buttonOK.ImageIndex = ((int)(resources.GetObject("buttonOK.ImageIndex")));
			this.buttonOK.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("buttonOK.ImeMode")));
			this.buttonOK.Location = ((System.Drawing.Point)(resources.GetObject("buttonOK.Location")));
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("buttonOK.RightToLeft")));
			this.buttonOK.Size = ((System.Drawing.Size)(resources.GetObject("buttonOK.Size")));
			this.buttonOK.TabIndex = ((int)(resources.GetObject("buttonOK.TabIndex")));
			this.buttonOK.Text = resources.GetString("buttonOK.Text");
			this.buttonOK.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("buttonOK.TextAlign")));
			this.buttonOK.Visible = ((bool)(resources.GetObject("buttonOK.Visible")));
			this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
			// 
			// buttonCancel
			// 
			this.buttonCancel.AccessibleDescription = resources.GetString("buttonCancel.AccessibleDescription");
			this.buttonCancel.AccessibleName = resources.GetString("buttonCancel.AccessibleName");
			this.buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("buttonCancel.Anchor")));
			this.buttonCancel.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("buttonCancel.BackgroundImage")));
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("buttonCancel.Dock")));
			this.buttonCancel.Enabled = ((bool)(resources.GetObject("buttonCancel.Enabled")));
			this.buttonCancel.FlatStyle = ((System.Windows.Forms.FlatStyle)(resources.GetObject("buttonCancel.FlatStyle")));
			this.buttonCancel.Font = ((System.Drawing.Font)(resources.GetObject("buttonCancel.Font")));
			this.buttonCancel.Image = ((System.Drawing.Image)(resources.GetObject("buttonCancel.Image")));
			this.buttonCancel.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("buttonCancel.ImageAlign")));
			this.buttonCancel.ImageIndex = ((int)(resources.GetObject("buttonCancel.ImageIndex")));
			this.buttonCancel.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("buttonCancel.ImeMode")));
			this.buttonCancel.Location = ((System.Drawing.Point)(resources.GetObject("buttonCancel.Location")));
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("buttonCancel.RightToLeft")));
			this.buttonCancel.Size = ((System.Drawing.Size)(resources.GetObject("buttonCancel.Size")));
			this.buttonCancel.TabIndex = ((int)(resources.GetObject("buttonCancel.TabIndex")));
			this.buttonCancel.Text = resources.GetString("buttonCancel.Text");
			this.buttonCancel.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("buttonCancel.TextAlign")));
			this.buttonCancel.Visible = ((bool)(resources.GetObject("buttonCancel.Visible")));
			// 
			// FieldChooser
			// 
			this.AcceptButton = this.buttonOK;
			this.AccessibleDescription = resources.GetString("$this.AccessibleDescription");
			this.AccessibleName = resources.GetString("$this.AccessibleName");
			this.AutoScaleBaseSize = ((System.Drawing.Size)(resources.GetObject("$this.AutoScaleBaseSize")));
			this.AutoScroll = ((bool)(resources.GetObject("$this.AutoScroll")));
			this.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMargin")));
			this.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMinSize")));
			this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
			this.CancelButton = this.buttonCancel;
			this.ClientSize = ((System.Drawing.Size)(resources.GetObject("$this.ClientSize")));
			this.Controls.Add(this.checkedListBoxValues);
			this.Controls.Add(this.toolBarFilterValues);
			this.Controls.Add(this.toolBarOperations);
			this.Controls.Add(this.buttonOK);
			this.Controls.Add(this.buttonCancel);
			this.Enabled = ((bool)(resources.GetObject("$this.Enabled")));
			this.Font = ((System.Drawing.Font)(resources.GetObject("$this.Font")));
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("$this.ImeMode")));
			this.Location = ((System.Drawing.Point)(resources.GetObject("$this.Location")));
			this.MaximumSize = ((System.Drawing.Size)(resources.GetObject("$this.MaximumSize")));
			this.MinimumSize = ((System.Drawing.Size)(resources.GetObject("$this.MinimumSize")));
			this.Name = "FieldChooser";
			this.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("$this.RightToLeft")));
			this.StartPosition = ((System.Windows.Forms.FormStartPosition)(resources.GetObject("$this.StartPosition")));
			this.Text = resources.GetString("$this.Text");
			this.Load += new System.EventHandler(this.FieldChooser_Load);
			this.ResumeLayout(false);

		}
		#endregion

		#region Load

		#region Field Chooser Load
		private void FieldChooser_Load(object sender, System.EventArgs e) {
			chkValsVal = new System.Collections.ArrayList(TargetField.Keys.Count);
			int index;
			foreach (KeyItem keyItem in TargetField.Keys) {
				// Add returns the new item's index, and chkValsVal gets its entry in the same
				// pass, which keeps both lists aligned.
				index = checkedListBoxValues.Items.Add(keyItem);
				if(keyItem.IsEnabled) {
					checkedListBoxValues.SetItemChecked(index, true);
				}
				chkValsVal.Add(keyItem.IsEnabled);
			}
			bChkValsValLoaded = true;
		}
		#endregion

		#endregion

		#region Filter Values

		#region Check Values Control
		/// <summary>
		/// Only raises the flag; OK later reads the actual check states, so it does not matter that
		/// ItemCheck fires before the new state is applied.
		/// </summary>
		private void checkedListBoxValues_ItemCheck(object sender, System.Windows.Forms.ItemCheckEventArgs e) {
			if (bChkValsValLoaded) {
				bChkValsValItemchecked = true;
			}
		}
		#endregion

		#region OK Button
		private void buttonOK_Click(object sender, System.EventArgs e) {
			if(bChkValsValItemchecked) {
				bool bChkValsValToUpdate = false;
				for (int i = 0; i < checkedListBoxValues.Items.Count; i++) {
					// Example: at load the flags are true,false and the user ticks item 1 then
					// unticks it. The changed flag is set, but every state matches chkValsVal, so
					// nothing is written and the cube is not refreshed.
					if(checkedListBoxValues.GetItemChecked(i) != System.Convert.ToBoolean(chkValsVal[i])) {
						bChkValsValToUpdate = true;
						break;
					}
				}
				if(bChkValsValToUpdate) {
					// Once any key differs, every key's IsEnabled is rewritten, not just the
					// changed ones.
					for (int i = 0; i < checkedListBoxValues.Items.Count; i++) {
						KeyItem keyItem = (KeyItem)checkedListBoxValues.Items[i];
						if(checkedListBoxValues.GetItemChecked(i)) {
							keyItem.IsEnabled = true;
						} else {
							keyItem.IsEnabled = false;
						}
					}
					TargetField.Cube.RefreshCubeFiltered();
				}
			}
		}
		#endregion

		#region Ascending Button, Descending Button, Expand Button, Collapse Button
		/// <summary>
		/// Each button acts on TargetField at once and sets DialogResult to OK. This path never
		/// runs buttonOK_Click, so pending checkbox edits are not written back.
		/// </summary>
		private void toolBarOperations_ButtonClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e) {
			if(e.Button == toolBarButtonAscending) {
				TargetField.Ascending = true;
				DialogResult = DialogResult.OK;
				return;
			}
			if(e.Button == toolBarButtonDescending) {
				TargetField.Ascending = false;
				DialogResult = DialogResult.OK;
				return;
			}
			if(e.Button == toolBarButtonExpand) {
				TargetField.Expand();
				DialogResult = DialogResult.OK;
				return;
			}
			if(e.Button == toolBarButtonCollapse) {
				TargetField.Collapse();
				DialogResult = DialogResult.OK;
				return;
			}
		} 
		#endregion

		#region Filter Values Toolbar
		/// <summary>
		/// Check-all, clear and toggle go through SetItemChecked, which raises ItemCheck and so
		/// sets the change flag. The toolbar's OK and Cancel forward to the form buttons through
		/// PerformClick, so toolbar OK runs the same comparison as the button.
		/// </summary>
		private void toolBarFilterValues_ButtonClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e) {
			if(e.Button == toolBarButtonCheckAll) {
				for (int i = 0; i < checkedListBoxValues.Items.Count; i++) {
					checkedListBoxValues.SetItemChecked(i, true);
				}
				return;
			}
			if(e.Button == toolBarButtonClear) {
				for (int i = 0; i < checkedListBoxValues.Items.Count; i++) {
					checkedListBoxValues.SetItemChecked(i, false);
				}
				return;
			}
			if(e.Button == toolBarButtonToggle) {
				for (int i = 0; i < checkedListBoxValues.Items.Count; i++) {
					checkedListBoxValues.SetItemChecked(i, !checkedListBoxValues.GetItemChecked(i));
				}
				return;
			}
			if(e.Button == toolBarButtonOK) {
				buttonOK.PerformClick();
				return;
			}
			if (e.Button == toolBarButtonCancel) {
				buttonCancel.PerformClick();
				return;
			}
		} 
		#endregion

		#endregion
	}
}
