using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using PivotDataTable;

namespace PivotDataTable
{
	/// <summary>
	///		Base form for popup windows
	/// </summary>
	internal class PopupForm : Form
	{
		#region Construction and termination

		/// <summary>
		///		Constructs a new empty object
		/// </summary>
		public PopupForm()
		{
			// With no control box, no taskbar entry and a manual start position, the caller must
			// set Location and close the form.
			this.InitializeComponent();
		}

		/// <summary>
		///		Performs object termination
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		///		Initializes components
		/// </summary>
		private void InitializeComponent()
		{
			this.AutoScaleBaseSize = new Size(5, 13);
			this.ClientSize = new Size(144, 240);
			this.ControlBox = false;
			this.FormBorderStyle = FormBorderStyle.SizableToolWindow;
			this.Name = "PopupWindow";
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.Manual;
		}
		#endregion

		#region Fields

		/// <summary>
		///		Resources which must be disposed together with this object
		/// </summary>
		private IContainer components = null;
		#endregion
	}
}
