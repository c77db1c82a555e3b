using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Threading;
using PivotDataTable;

namespace PivotDataTable
{
	/// <summary>
	///		Shows the export progress
	/// </summary>
	internal class ExportProgressDlg : PopupForm
	{
		#region Construction, initialization and termination

		/// <summary>
		///		Performs object creation
		/// </summary>
		public ExportProgressDlg()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		/// <summary>
		///		Performs object termination
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing && this.components != null )
			{
				this.components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		///		Performs components initialization
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new Container();
			ComponentResourceManager resources = new ComponentResourceManager(typeof(PivotDataTable.ExportProgressDlg));
			this.labelExporting = new Label();
			this.buttonCancel = new Button();
			this.timerMessage = new System.Windows.Forms.Timer(this.components);

			SuspendLayout();
			resources.ApplyResources(this.labelExporting, "labelExporting");
			this.labelExporting.Name = "labelExporting";
			resources.ApplyResources(this.buttonCancel, "buttonCancel");
			this.buttonCancel.Name = "buttonCancel";
			buttonCancel.Click += new EventHandler(buttonCancel_Click);

			this.timerMessage.Enabled = true;
			this.timerMessage.Interval = 1000;
			this.timerMessage.Tick += new EventHandler(this.timerMessage_Tick);
			resources.ApplyResources(this, "$this");
			this.Controls.AddRange(new Control[] {
				this.buttonCancel,
				this.labelExporting});
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.Name = "ExportProgressDlg";
			this.SizeGripStyle = SizeGripStyle.Hide;
			this.Load += new EventHandler(this.StartExportThread);
			this.ResumeLayout(false);

		}
		#endregion
		#endregion

		#region Properties

		/// <summary>
		///		The exception which caused the export to fail
		/// </summary>
		public Exception ExportError
		{
			get
			{
				return excError;
			}
		}
		#endregion
		#region Event handlers

		/// <summary>
		///		Notifies the export engine that we want the opertion to be interrupted
		/// </summary>
		private void buttonCancel_Click(object sender, EventArgs e)
		{
			// Cancel only makes a request. The dialog closes when the worker thread finishes and
			// then reports Abort.
			exporter.Cancel();
		}
		#endregion

		#region Operations

		/// <summary>
		///		Exports the data on a different thread
		/// </summary>
		private void StartExportThread(object sender, EventArgs e)
		{
			// The base text is captured before the first tick rewrites the label, so the dots
			// replace each other instead of piling up.
			strTimedoutMessage = labelExporting.Text;
			
			// The export runs off the UI thread so the dialog stays responsive. exporter must be
			// set before the dialog is shown, because Load starts the thread.
			m_thrWorkerThread = new Thread(new ThreadStart(delegate()
			{
				try
				{
					exporter.ExportWorkbook();
				}
				catch (Exception ex)
				{
					// The error is kept for ExportError, which callers read after the dialog has
					// closed.
					excError = ex;
				}

				// The form may only be touched on the UI thread, so the result is marshalled
				// there. Setting DialogResult closes a modal dialog.
				this.Invoke(new MethodInvoker(delegate()
				{
					// A cancelled export reports Abort just like a failure. ExportError stays null
					// only when no exception was thrown.
					if (excError != null || exporter.IsCancelled)
					{
						this.DialogResult = DialogResult.Abort;
					}
					else
					{
						this.DialogResult = DialogResult.OK;
					}
				}));
			}));
			
			m_thrWorkerThread.Start();
			
		}


		/// <summary>
		///		Causes the dlalog to be updated each second while the opertion is being executed
		/// </summary>
		private void timerMessage_Tick(object sender, EventArgs e)
		{
			nTicksCount++;
			
			// The count runs 1..10 and then wraps to 0, so the label shows 0 to 10 dots over an
			// 11-tick cycle.
			if (nTicksCount > cnTicksLimit)
			{
				nTicksCount = 0;
			}

			labelExporting.Text = strTimedoutMessage + new String('.', nTicksCount);
		}
		#endregion

		#region Fields

		/// <summary>
		///		Label showing the export message
		/// </summary>
		private Label labelExporting;

		/// <summary>
		///		Button which interrupts the export
		/// </summary>
		private Button buttonCancel;

		/// <summary>
		///		Timer driving the message animation
		/// </summary>
		private System.Windows.Forms.Timer timerMessage;

		/// <summary>
		///		Class used to perform the export
		/// </summary>
		public CubeView.ExcelExporter exporter;
		
		/// <summary>
		///		Resources which must be disposed together with this object
		/// </summary>
		private IContainer components = null;
		
		/// <summary>
		///		Number of ticks before resetting the animation
		/// </summary>
		private int nTicksCount = 0;
		
		/// <summary>
		///		Ticks limit
		/// </summary>
		private int cnTicksLimit = 10;
		
		/// <summary>
		///		Provides the exception which caused the export to fail
		/// </summary>
		private Exception excError = null;
		
		/// <summary>
		///		String used as the base for the animation
		/// </summary>
		private string strTimedoutMessage;
		
		/// <summary>
		///		The thread which performs the export
		/// </summary>
		private Thread m_thrWorkerThread = null;
		#endregion
	}
}
