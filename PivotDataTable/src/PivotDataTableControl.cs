 /*
  * A Windows Forms control that hosts a MainPanel and forwards its data table, field collections,
  * measures and configuration calls to the CubeView in the panel's bottom part. It owns the brush
  * used for group backgrounds, and rebuilds it and repaints the cube when the color changes.
  * Showing or hiding the toolbar also switches the bottom part's top border.
  */
 using System;
using System.Data;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;

namespace PivotDataTable
{
    public class PivotDataTableControl : UserControl {
		private System.Windows.Forms.Timer m_Timer;
		private IContainer components = null;
        private Color m_GroupBackColor = Color.Yellow;
        private Brush m_GroupBrush = new SolidBrush(Color.Yellow);
        private MainPanel m_mainPanel;

        /// <summary>
        /// This must follow InitializeComponent, because the cube is reached through the panel
        /// built there. The cube is pointed back at this control, and the field list at that same
        /// cube.
        /// </summary>
        public PivotDataTableControl() {
            this.InitializeComponent();

            this.Cube.PivotControl = this;
            this.MainPanel.Bottom.FieldList.Cube = Cube;
        }

		protected override void Dispose( bool disposing ) {
			if( disposing ) {
				if( components != null )
					components.Dispose();
				// The group brush is owned by this control, so it is released here along with the
				// container's components.
				m_GroupBrush.Dispose();
			}
			base.Dispose(disposing);
		}

		#region 组件设计器生成的代码
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
            this.m_mainPanel = new MainPanel();
			this.m_Timer = new System.Windows.Forms.Timer(this.components);
			this.SuspendLayout();
			// 
			// mainPanel
			// 
			this.m_mainPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.m_mainPanel.DockPadding.Bottom = 2;
			this.m_mainPanel.DockPadding.Left = 2;
			this.m_mainPanel.DockPadding.Right = 2;
			this.m_mainPanel.DockPadding.Top = 2;
			this.m_mainPanel.Location = new System.Drawing.Point(0, 0);
			this.m_mainPanel.Name = "mainPanel";
			this.m_mainPanel.Size = new System.Drawing.Size(448, 288);
			this.m_mainPanel.TabIndex = 0;
			// 
			// timer
			// 
			this.m_Timer.Enabled = true;
			this.m_Timer.Interval = 60000;
			this.m_Timer.Tick += new System.EventHandler((object sender, System.EventArgs e) => {
            } );
			// 
			// PivotDataTableCubeView
			// 
			this.Controls.Add(this.m_mainPanel);
			this.Name = "PivotDataTableCubeView";
			this.Size = new System.Drawing.Size(448, 288);
			this.ResumeLayout(false);
		}
		#endregion

		internal MainPanel MainPanel {
			get {
                return m_mainPanel;
			}
		}

		/// <summary>
		/// Each read walks MainPanel.Bottom.CubeView, so it needs the panel built in
		/// InitializeComponent.
		/// </summary>
		internal CubeView Cube {
			get {
				return m_mainPanel.Bottom.CubeView;
			}
		}

        public DataTable Table {
            get {
                return this.Cube.Table;
            }
            set {
                this.Cube.Table = value;
            }
        }

        public CubeFieldCollection RowFields {
            get {
                return this.Cube.RowFields;
            }
        }

        public CubeFieldCollection ColumnFields {
            get {
                return this.Cube.ColumnFields;
            }
        }

        public CubeFieldCollection PageFields {
            get {
                return this.Cube.PageFields;
            }
        }
        public MeasureCollection Measures {
            get {
                return this.Cube.Measures;
            }
        }

        /// <summary>
        /// A visible toolbar gives the bottom part a top 3D border as a divider; hiding the toolbar
        /// removes all its borders. Setting the current value does nothing.
        /// </summary>
        public bool ToolBarVisible {
			get {
				return this.MainPanel.ToolBar.Visible;
			}
			set {
				if (this.MainPanel.ToolBar.Visible != value) {
					this.MainPanel.ToolBar.Visible = value;
					if (value == true)
						this.MainPanel.Bottom.BorderSides = Border3DSide.Top;
					else
						this.MainPanel.Bottom.BorderSides = 0;
				}
			}
		}

        /// <summary>
        /// Page field visibility is the page field collection's Visible flag, the same flag
        /// that sets the page band height in layout.
        /// </summary>
        public bool PageFieldsVisible {
            get {
               return this.Cube.PageFields.Visible;
            }
            set {
                this.Cube.PageFields.Visible = value;
            }
        }


        /// <summary>
        /// The returned brush stays owned by the control and is disposed when GroupBackColor
        /// changes, so callers should not hold it across that change.
        /// </summary>
        internal Brush GroupBrush {
            get {
                return m_GroupBrush;
            }
        }

        public Color GroupBackColor {
            get {
                return m_GroupBackColor;
            }
            set {
                // The old brush is disposed before its replacement is made, then the cube is
                // invalidated so it repaints in the new color. Setting the same color leaves the
                // brush alone.
                if (m_GroupBackColor != value) {
                    m_GroupBackColor = value;
                    m_GroupBrush.Dispose();
                    m_GroupBrush = new SolidBrush(m_GroupBackColor);

                    this.Cube.Invalidate();
                }
            }
        }

        /// <summary>
        /// Forwarded unchanged to the cube, as are ResumeConfig and SwitchAxis.
        /// </summary>
        public void SuspendConfig() {
            this.Cube.SuspendConfig();
        }

        public void ResumeConfig() {
            this.Cube.ResumeConfig();
        }

        public void SwitchAxis() {
            this.Cube.SwitchAxis();
        }
	}
}
