/*
 * A WinForms user control that edits how one Measure is aggregated and displayed, and lives on a
 * tab page of a TabControl. The caller assigns Measure before the control loads. OnLoad then fills
 * the aggregation and number-format drop-downs with AggregationItem entries, each pairing an enum
 * value with its localized text, and preselects the measure's current settings. The Aggregation,
 * Format and DecimalPlaces properties read the user's choices from the controls; the control never
 * writes them back into Measure.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

namespace PivotDataTable
{
	/// <summary>
	/// Контролл для установки параметров обработки для измерения.
	/// </summary>
	internal class MeasureConfigCtrl : System.Windows.Forms.UserControl
	{        
		private System.Windows.Forms.ComboBox     comboBoxAggType;
		private System.Windows.Forms.Label        labelAggType;
		private System.Windows.Forms.Button       buttonRemove;
		private System.Windows.Forms.Label        labelDecimalPlaces;
		private System.Windows.Forms.NumericUpDown numericUpDownDecimalPlaces;
		private System.Windows.Forms.Label        labelFormat;
		private System.Windows.Forms.ComboBox     comboBoxFormat;
		/// <summary>
		/// Must be assigned before the control loads, because OnLoad dereferences it.
		/// </summary>
		private Measure _Measure = null;
		private System.ComponentModel.Container components = null;

		public MeasureConfigCtrl()
		{
			InitializeComponent();
		}

		protected override void Dispose(bool disposing)
		{
			if(disposing && components != null)
				components.Dispose();
			base.Dispose(disposing);
		}

		#region Component Designer generated code
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(MeasureConfigCtrl));
			this.comboBoxAggType = new System.Windows.Forms.ComboBox();
			this.labelAggType = new System.Windows.Forms.Label();
			this.buttonRemove = new System.Windows.Forms.Button();
			this.labelDecimalPlaces = new System.Windows.Forms.Label();
			this.numericUpDownDecimalPlaces = new System.Windows.Forms.NumericUpDown();
			this.labelFormat = new System.Windows.Forms.Label();
			this.comboBoxFormat = new System.Windows.Forms.ComboBox();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownDecimalPlaces)).BeginInit();
			this.SuspendLayout();
			// 
			// comboBoxAggType
			// 
			this.comboBoxAggType.AccessibleDescription = resources.GetString("comboBoxAggType.AccessibleDescription");
			this.comboBoxAggType.AccessibleName = resources.GetString("comboBoxAggType.AccessibleName");
			this.comboBoxAggType.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("comboBoxAggType.Anchor")));
			this.comboBoxAggType.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("comboBoxAggType.BackgroundImage")));
			this.comboBoxAggType.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("comboBoxAggType.Dock")));
			this.comboBoxAggType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxAggType.Enabled = ((bool)(resources.GetObject("comboBoxAggType.Enabled")));
			this.comboBoxAggType.Font = ((System.Drawing.Font)(resources.GetObject("comboBoxAggType.Font")));
			this.comboBoxAggType.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("comboBoxAggType.ImeMode")));
			this.comboBoxAggType.IntegralHeight = ((bool)(resources.GetObject("comboBoxAggType.IntegralHeight")));
			this.comboBoxAggType.ItemHeight = ((int)(resources.GetObject("comboBoxAggType.ItemHeight")));
			this.comboBoxAggType.Location = ((System.Drawing.Point)(resources.GetObject("comboBoxAggType.Location")));
			this.comboBoxAggType.MaxDropDownItems = ((int)(resources.GetObject("comboBoxAggType.MaxDropDownItems")));
			this.comboBoxAggType.MaxLength = ((int)(resources.GetObject("comboBoxAggType.MaxLength")));
			this.comboBoxAggType.Name = "comboBoxAggType";
			this.comboBoxAggType.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("comboBoxAggType.RightToLeft")));
			this.comboBoxAggType.Size = ((System.Drawing.Size)(resources.GetObject("comboBoxAggType.Size")));
			this.comboBoxAggType.TabIndex = ((int)(resources.GetObject("comboBoxAggType.TabIndex")));
			this.comboBoxAggType.Text = resources.GetString("comboBoxAggType.Text");
			this.comboBoxAggType.Visible = ((bool)(resources.GetObject("comboBoxAggType.Visible")));
			// 
			// labelAggType
			// 
			this.labelAggType.AccessibleDescription = resources.GetString("labelAggType.AccessibleDescription");
			this.labelAggType.AccessibleName = resources.GetString("labelAggType.AccessibleName");
			this.labelAggType.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("labelAggType.Anchor")));
			this.labelAggType.AutoSize = ((bool)(resources.GetObject("labelAggType.AutoSize")));
			this.labelAggType.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("labelAggType.Dock")));
			this.labelAggType.Enabled = ((bool)(resources.GetObject("labelAggType.Enabled")));
			this.labelAggType.Font = ((System.Drawing.Font)(resources.GetObject("labelAggType.Font")));
			this.labelAggType.Image = ((System.Drawing.Image)(resources.GetObject("labelAggType.Image")));
			this.labelAggType.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("labelAggType.ImageAlign")));
			this.labelAggType.ImageIndex = ((int)(resources.GetObject("labelAggType.ImageIndex")));
			this.labelAggType.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("labelAggType.ImeMode")));
			this.labelAggType.Location = ((System.Drawing.Point)(resources.GetObject("labelAggType.Location")));
			this.labelAggType.Name = "labelAggType";
			this.labelAggType.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("labelAggType.RightToLeft")));
			this.labelAggType.Size = ((System.Drawing.Size)(resources.GetObject("labelAggType.Size")));
			this.labelAggType.TabIndex = ((int)(resources.GetObject("labelAggType.TabIndex")));
			this.labelAggType.Text = resources.GetString("labelAggType.Text");
			this.labelAggType.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("labelAggType.TextAlign")));
			this.labelAggType.Visible = ((bool)(resources.GetObject("labelAggType.Visible")));
			// 
			// buttonRemove
			// 
			this.buttonRemove.AccessibleDescription = resources.GetString("buttonRemove.AccessibleDescription");
			this.buttonRemove.AccessibleName = resources.GetString("buttonRemove.AccessibleName");
			this.buttonRemove.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("buttonRemove.Anchor")));
			this.buttonRemove.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("buttonRemove.BackgroundImage")));
			this.buttonRemove.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("buttonRemove.Dock")));
			this.buttonRemove.Enabled = ((bool)(resources.GetObject("buttonRemove.Enabled")));
			this.buttonRemove.FlatStyle = ((System.Windows.Forms.FlatStyle)(resources.GetObject("buttonRemove.FlatStyle")));
			this.buttonRemove.Font = ((System.Drawing.Font)(resources.GetObject("buttonRemove.Font")));
			this.buttonRemove.ForeColor = Color.Red;
			this.buttonRemove.Image = ((System.Drawing.Image)(resources.GetObject("buttonRemove.Image")));
			this.buttonRemove.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("buttonRemove.ImageAlign")));
			this.buttonRemove.ImageIndex = ((int)(resources.GetObject("buttonRemove.ImageIndex")));
			this.buttonRemove.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("buttonRemove.ImeMode")));
			this.buttonRemove.Location = ((System.Drawing.Point)(resources.GetObject("buttonRemove.Location")));
			this.buttonRemove.Name = "buttonRemove";
			this.buttonRemove.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("buttonRemove.RightToLeft")));
			this.buttonRemove.Size = ((System.Drawing.Size)(resources.GetObject("buttonRemove.Size")));
			this.buttonRemove.TabIndex = ((int)(resources.GetObject("buttonRemove.TabIndex")));
			this.buttonRemove.Text = resources.GetString("buttonRemove.Text");
			this.buttonRemove.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("buttonRemove.TextAlign")));
			this.buttonRemove.Visible = ((bool)(resources.GetObject("buttonRemove.Visible")));
			this.buttonRemove.Click += new System.EventHandler(this.buttonRemove_Click);
			// 
			// labelDecimalPlaces
			// 
			this.labelDecimalPlaces.AccessibleDescription = resources.GetString("labelDecimalPlaces.AccessibleDescription");
			this.labelDecimalPlaces.AccessibleName = resources.GetString("labelDecimalPlaces.AccessibleName");
			this.labelDecimalPlaces.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("labelDecimalPlaces.Anchor")));
			this.labelDecimalPlaces.AutoSize = ((bool)(resources.GetObject("labelDecimalPlaces.AutoSize")));
			this.labelDecimalPlaces.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("labelDecimalPlaces.Dock")));
			this.labelDecimalPlaces.Enabled = ((bool)(resources.GetObject("labelDecimalPlaces.Enabled")));
			this.labelDecimalPlaces.Font = ((System.Drawing.Font)(resources.GetObject("labelDecimalPlaces.Font")));
			this.labelDecimalPlaces.Image = ((System.Drawing.Image)(resources.GetObject("labelDecimalPlaces.Image")));
			this.labelDecimalPlaces.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("labelDecimalPlaces.ImageAlign")));
			this.labelDecimalPlaces.ImageIndex = ((int)(resources.GetObject("labelDecimalPlaces.ImageIndex")));
			this.labelDecimalPlaces.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("labelDecimalPlaces.ImeMode")));
			this.labelDecimalPlaces.Location = ((System.Drawing.Point)(resources.GetObject("labelDecimalPlaces.Location")));
			this.labelDecimalPlaces.Name = "labelDecimalPlaces";
			this.labelDecimalPlaces.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("labelDecimalPlaces.RightToLeft")));
			this.labelDecimalPlaces.Size = ((System.Drawing.Size)(resources.GetObject("labelDecimalPlaces.Size")));
			this.labelDecimalPlaces.TabIndex = ((int)(resources.GetObject("labelDecimalPlaces.TabIndex")));
			this.labelDecimalPlaces.Text = resources.GetString("labelDecimalPlaces.Text");
			this.labelDecimalPlaces.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("labelDecimalPlaces.TextAlign")));
			this.labelDecimalPlaces.Visible = ((bool)(resources.GetObject("labelDecimalPlaces.Visible")));
			// 
			// numericUpDownDecimalPlaces
			// 
			this.numericUpDownDecimalPlaces.AccessibleDescription = resources.GetString("numericUpDownDecimalPlaces.AccessibleDescription");
			this.numericUpDownDecimalPlaces.AccessibleName = resources.GetString("numericUpDownDecimalPlaces.AccessibleName");
			this.numericUpDownDecimalPlaces.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("numericUpDownDecimalPlaces.Anchor")));
			this.numericUpDownDecimalPlaces.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("numericUpDownDecimalPlaces.Dock")));
			this.numericUpDownDecimalPlaces.Enabled = ((bool)(resources.GetObject("numericUpDownDecimalPlaces.Enabled")));
			this.numericUpDownDecimalPlaces.Font = ((System.Drawing.Font)(resources.GetObject("numericUpDownDecimalPlaces.Font")));
			this.numericUpDownDecimalPlaces.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("numericUpDownDecimalPlaces.ImeMode")));
			this.numericUpDownDecimalPlaces.Location = ((System.Drawing.Point)(resources.GetObject("numericUpDownDecimalPlaces.Location")));
			this.numericUpDownDecimalPlaces.Maximum = new decimal(new int[] {
																				10,
																				0,
																				0,
																				0});
			this.numericUpDownDecimalPlaces.Name = "numericUpDownDecimalPlaces";
			this.numericUpDownDecimalPlaces.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("numericUpDownDecimalPlaces.RightToLeft")));
			this.numericUpDownDecimalPlaces.Size = ((System.Drawing.Size)(resources.GetObject("numericUpDownDecimalPlaces.Size")));
			this.numericUpDownDecimalPlaces.TabIndex = ((int)(resources.GetObject("numericUpDownDecimalPlaces.TabIndex")));
			this.numericUpDownDecimalPlaces.TextAlign = ((System.Windows.Forms.HorizontalAlignment)(resources.GetObject("numericUpDownDecimalPlaces.TextAlign")));
			this.numericUpDownDecimalPlaces.ThousandsSeparator = ((bool)(resources.GetObject("numericUpDownDecimalPlaces.ThousandsSeparator")));
			this.numericUpDownDecimalPlaces.UpDownAlign = ((System.Windows.Forms.LeftRightAlignment)(resources.GetObject("numericUpDownDecimalPlaces.UpDownAlign")));
			this.numericUpDownDecimalPlaces.Visible = ((bool)(resources.GetObject("numericUpDownDecimalPlaces.Visible")));
			// 
			// labelFormat
			// 
			this.labelFormat.AccessibleDescription = resources.GetString("labelFormat.AccessibleDescription");
			this.labelFormat.AccessibleName = resources.GetString("labelFormat.AccessibleName");
			this.labelFormat.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("labelFormat.Anchor")));
			this.labelFormat.AutoSize = ((bool)(resources.GetObject("labelFormat.AutoSize")));
			this.labelFormat.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("labelFormat.Dock")));
			this.labelFormat.Enabled = ((bool)(resources.GetObject("labelFormat.Enabled")));
			this.labelFormat.Font = ((System.Drawing.Font)(resources.GetObject("labelFormat.Font")));
			this.labelFormat.Image = ((System.Drawing.Image)(resources.GetObject("labelFormat.Image")));
			this.labelFormat.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("labelFormat.ImageAlign")));
			this.labelFormat.ImageIndex = ((int)(resources.GetObject("labelFormat.ImageIndex")));
			this.labelFormat.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("labelFormat.ImeMode")));
			this.labelFormat.Location = ((System.Drawing.Point)(resources.GetObject("labelFormat.Location")));
			this.labelFormat.Name = "labelFormat";
			this.labelFormat.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("labelFormat.RightToLeft")));
			this.labelFormat.Size = ((System.Drawing.Size)(resources.GetObject("labelFormat.Size")));
			this.labelFormat.TabIndex = ((int)(resources.GetObject("labelFormat.TabIndex")));
			this.labelFormat.Text = resources.GetString("labelFormat.Text");
			this.labelFormat.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("labelFormat.TextAlign")));
			this.labelFormat.Visible = ((bool)(resources.GetObject("labelFormat.Visible")));
			// 
			// comboBoxFormat
			// 
			this.comboBoxFormat.AccessibleDescription = resources.GetString("comboBoxFormat.AccessibleDescription");
			this.comboBoxFormat.AccessibleName = resources.GetString("comboBoxFormat.AccessibleName");
			this.comboBoxFormat.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("comboBoxFormat.Anchor")));
			this.comboBoxFormat.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("comboBoxFormat.BackgroundImage")));
			this.comboBoxFormat.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("comboBoxFormat.Dock")));
			this.comboBoxFormat.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxFormat.Enabled = ((bool)(resources.GetObject("comboBoxFormat.Enabled")));
			this.comboBoxFormat.Font = ((System.Drawing.Font)(resources.GetObject("comboBoxFormat.Font")));
			this.comboBoxFormat.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("comboBoxFormat.ImeMode")));
			this.comboBoxFormat.IntegralHeight = ((bool)(resources.GetObject("comboBoxFormat.IntegralHeight")));
			this.comboBoxFormat.ItemHeight = ((int)(resources.GetObject("comboBoxFormat.ItemHeight")));
			this.comboBoxFormat.Location = ((System.Drawing.Point)(resources.GetObject("comboBoxFormat.Location")));
			this.comboBoxFormat.MaxDropDownItems = ((int)(resources.GetObject("comboBoxFormat.MaxDropDownItems")));
			this.comboBoxFormat.MaxLength = ((int)(resources.GetObject("comboBoxFormat.MaxLength")));
			this.comboBoxFormat.Name = "comboBoxFormat";
			this.comboBoxFormat.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("comboBoxFormat.RightToLeft")));
			this.comboBoxFormat.Size = ((System.Drawing.Size)(resources.GetObject("comboBoxFormat.Size")));
			this.comboBoxFormat.TabIndex = ((int)(resources.GetObject("comboBoxFormat.TabIndex")));
			this.comboBoxFormat.Text = resources.GetString("comboBoxFormat.Text");
			this.comboBoxFormat.Visible = ((bool)(resources.GetObject("comboBoxFormat.Visible")));
			// 
			// MeasureConfigCtrl
			// 
			this.AccessibleDescription = resources.GetString("$this.AccessibleDescription");
			this.AccessibleName = resources.GetString("$this.AccessibleName");
			this.AutoScroll = ((bool)(resources.GetObject("$this.AutoScroll")));
			this.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMargin")));
			this.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMinSize")));
			this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
			this.Controls.Add(this.labelFormat);
			this.Controls.Add(this.comboBoxFormat);
			this.Controls.Add(this.buttonRemove);
			this.Controls.Add(this.labelAggType);
			this.Controls.Add(this.comboBoxAggType);
			this.Controls.Add(this.labelDecimalPlaces);
			this.Controls.Add(this.numericUpDownDecimalPlaces);
			this.Enabled = ((bool)(resources.GetObject("$this.Enabled")));
			this.Font = ((System.Drawing.Font)(resources.GetObject("$this.Font")));
			this.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("$this.ImeMode")));
			this.Location = ((System.Drawing.Point)(resources.GetObject("$this.Location")));
			this.Name = "MeasureConfigCtrl";
			this.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("$this.RightToLeft")));
			this.Size = ((System.Drawing.Size)(resources.GetObject("$this.Size")));
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownDecimalPlaces)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion
		public Measure Measure
		{
			get
			{
				return _Measure;
			}
			set
			{
				_Measure = value;
			}
		}

		private void buttonRemove_Click(object sender, EventArgs e)
		{
			// Assumes this control sits directly on a TabPage whose parent is a TabControl; any
			// other parent makes these casts throw.
			TabPage page = (TabPage)Parent;
			TabControl ctrl = (TabControl)page.Parent;
			ctrl.TabPages.Remove(page);
			// Removing the page from the collection does not dispose it, so it is disposed here,
			// which disposes this control too.
			page.Dispose();
		}
		public AggregationType Aggregation
		{
			get
			{
				// Valid only after OnLoad has bound the list; SelectedValue is the chosen item's
				// Value through ValueMember.
				return (AggregationType)this.comboBoxAggType.SelectedValue;
			}
		}
		public NumberFormat Format
		{
			get
			{
				return (NumberFormat)this.comboBoxFormat.SelectedValue;
			}
		}
		public int DecimalPlaces
		{
			get
			{
				// The designer sets Maximum to 10 and leaves the default Minimum of 0, so the
				// result is within 0 to 10.
				return Convert.ToInt32(this.numericUpDownDecimalPlaces.Value);
			}
		}

		protected override void OnLoad(EventArgs e)
		{
			#region Заполнение списка
			ArrayList data = new ArrayList();
			// Non-numeric columns are offered only the two counting aggregations.
			if(PaintHelper.IsNumericType(Measure.DataColumn.DataType))
			{
				Array types = Enum.GetValues(typeof(AggregationType));
				foreach(AggregationType type in types)
				{
					data.Add(new AggregationItem(type));
				}
			}
			else
			{
				data.Add(new AggregationItem(AggregationType.Count));
				data.Add(new AggregationItem(AggregationType.DistinctCount));
			}
			this.comboBoxAggType.DataSource = data;
			#endregion
			this.comboBoxAggType.DisplayMember = "_AggregationText";
			this.comboBoxAggType.ValueMember = "Value";
			// If Measure.Aggregation is not in the list (for example Sum on a text column), the
			// first item stays selected.
			this.comboBoxAggType.SelectedValue = Measure.Aggregation;
			if(this.comboBoxAggType.SelectedIndex < 0)
				this.comboBoxAggType.SelectedIndex = 0;
			#region Заполнение списка форматов
			ArrayList list = new ArrayList();
			Array formats = Enum.GetValues(typeof(NumberFormat));
			foreach(NumberFormat format in formats)
			{
				list.Add(new AggregationItem(format));
			}
			this.comboBoxFormat.DataSource = list;
			this.comboBoxFormat.DisplayMember = "_AggregationText";
			this.comboBoxFormat.ValueMember = "Value";
			this.comboBoxFormat.SelectedValue = Measure.NumberFormat;
			
			// A stored value outside 0 to 10 makes NumericUpDown throw ArgumentOutOfRangeException
			// here.
			this.numericUpDownDecimalPlaces.Value = Measure.DecimalPlaces;
			#endregion
			base.OnLoad (e);
		}
	}

	internal class AggregationItem
	{
		private object _Value;
		private string _Text;

		public AggregationItem(object value)
		{
			_Value = value;
			// The enum value's name serves as the resource key for the displayed text.
			_Text = ResourceText.GetString(_Value.ToString(), new object[0]);
		}

		public object Value
		{
			get
			{
				return _Value;
			}
		}

		/// <summary>
		/// Both combo boxes bind to this property by name as DisplayMember, so renaming it breaks
		/// their text.
		/// </summary>
		public string _AggregationText
		{
			get
			{
				return _Text;
			}
		}
	}
}
