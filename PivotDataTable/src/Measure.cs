using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace PivotDataTable 
{
	/// <summary>
	/// Specifies a measure to display along with a cube's data
	/// </summary>
	public class Measure
	{

		private CubeView cube;
		private MeasureCollection measureCollection;
		private DataColumn dataColumn;
		private AggregationType aggType;
		private int width;
		private int textWidth;
		private string caption = "";
		private NumberFormat numberFormat = NumberFormat.Number;
		private string strNumberFormat = "N2";
		private string strNumberFormatDisplay = "#,0.00";
		private int decimalPlaces = 2;

		/// <summary>
		/// Creates a new Measure object
		/// </summary>
		/// <param name="cube">The cube to which the measure will be added</param>
		/// <param name="collection">The measure collection</param>
		/// <param name="dataColumn">The data column</param>
		/// <param name="aggType">The aggregation type</param>
		/// <remarks>Use the Add method of the MeasureCollection class to add a member instead of calling this constructor directly</remarks>
		internal Measure(CubeView cube, MeasureCollection collection, DataColumn dataColumn, AggregationType aggType)
		{
			this.cube = cube;
			this.measureCollection = collection;
			this.dataColumn = dataColumn;
			this.aggType = aggType;
			// The caption is rebuilt from the aggregation and column name, so a custom caption set
			// earlier is replaced whenever the aggregation changes.
			this.caption = string.Format(ResourceText.GetString("AggFieldCaption"), ResourceText.GetString(aggType.ToString()), dataColumn.ColumnName);
			// The width must be measured with the cube's font right away, because the collection
			// sums CaptionWidth once the measure is inserted.
			using (Graphics g = cube.CreateGraphics())
			{
				this.ComputeWidth(g);
			}
		}

		/// <summary>
		/// Gets a reference to the cube to which the parent measure collection belongs
		/// </summary>
		internal CubeView Cube
		{
			get
			{
				return cube;
			}
		}

		/// <summary>
		/// Gets a reference to the parent measure collection
		/// </summary>
		internal MeasureCollection Collection
		{
			get
			{
				return measureCollection;
			}
		}

		/// <summary>
		/// Gets the associated data column
		/// </summary>
		public DataColumn DataColumn
		{
			get
			{
				return dataColumn;
			}
		}

		/// <summary>
		/// Gets or sets the aggregation type. The aggregation type specifies how the data for the measure are summarized.
		/// </summary>
		public AggregationType Aggregation
		{
			get
			{
				return aggType;
			}
			set
			{
				// A negative index means the value is not a defined member of the enum, for
				// example a cast integer.
				if (PaintHelper.GetEnumIndex(value) < 0)
				{
					throw new CubeException(ResourceText.GetErrorMessage("InvalidAggType"));
				}

				if (aggType != value)
				{
					aggType = value;
					this.caption = string.Format(ResourceText.GetString("AggFieldCaption"), ResourceText.GetString(this.Aggregation.ToString()), this.DataColumn.ColumnName);
					// Width is recomputed before the collection total so that
					// RecalculateTotalWidth sums the new caption width.
					using (Graphics g = this.Cube.CreateGraphics())
					{
						this.ComputeWidth(g);
						this.Collection.RecalculateTotalWidth();
					}
					// The cell index is refreshed by position, so the measure must already be in
					// its collection; IndexOf returns -1 otherwise.
					int i = this.Collection.IndexOf(this);
					this.Cube.CellIndex.UpdateMeasure(i, this);
				}
			}
		}

		/// <summary>
		/// Gets the width of the cell
		/// </summary>
		internal int TotalWidth
		{
			get
			{
				return width;
			}
		}

		/// <summary>
		/// Gets/Sets the width of the text
		/// </summary>
		internal int CaptionWidth
		{
			get
			{
				return textWidth;
			}
			set
			{
				if (textWidth != value)
				{
					textWidth = value;
					this.Collection.RecalculateTotalWidth();
				}
			}
		}

		/// <summary>
		/// Computes the cell width needed to accomodate the measure
		/// </summary>
		/// <param name="G">A graphics object</param>
		/// <returns>The width of the cell</returns>
		internal int ComputeWidth(Graphics G)
		{
			// Four pixels less than the row height is reserved beside the text. With a row height
			// of 20 and a 50 pixel caption, textWidth is 56 and the total width is 72.
			int cellMinimum = this.Cube.RowHeight - 4;
			Size labelSize = System.Drawing.Size.Ceiling(G.MeasureString(this.Caption, this.Cube.Font));
			// The 2 and 4 pixel pads must match MeasureCollection.Measure so that both widths are
			// sized alike.
			textWidth = labelSize.Width + 2 + 4;
			width = textWidth + cellMinimum;
			return labelSize.Width + 2 + 4 + cellMinimum;
		}

		/// <summary>
		/// Gets/Sets the caption
		/// </summary>
		public string Caption
		{
			get
			{
				return caption;
			}
			set
			{
				// Setting the caption does not recompute either width, so painted text can outgrow
				// its cell until ComputeWidth runs again.
				caption = value;
			}
		}

		/// <summary>
		/// Gets or sets the number format. The number formatting specifies how the measures for a cell are displayed
		/// </summary>
		public NumberFormat NumberFormat
		{
			get
			{
				return numberFormat;
			}
			set
			{
				if (PaintHelper.GetEnumIndex(value) < 0)
				{
					throw new CubeException(ResourceText.GetErrorMessage("InvalidNumFormat"));
				}

				if (numberFormat != value)
				{
					numberFormat = value;
					UpdateNumberFormat();
					this.Cube.Invalidate();
				}
			}
		}

		/// <summary>
		/// Gets the number format which can be passed to the ToString method
		/// </summary>
		internal string FormatString
		{
			get
			{
				return strNumberFormat;
			}
		}

		/// <summary>
		/// Gets the number format for display (different from what .NET calls format)
		/// </summary>
		internal string CustomFormat
		{
			get
			{
				return strNumberFormatDisplay;
			}
		}

		/// <summary>
		/// Gets or sets the number of decimal places to display
		/// </summary>
		public int DecimalPlaces
		{
			get
			{
				return decimalPlaces;
			}
			set
			{
				if (decimalPlaces != value)
				{
					// The range check runs only when the value differs, so the current value is
					// always accepted as it stands.
					if (value < 0 || value > 10)
					{
						throw new CubeException(ResourceText.GetErrorMessage("InvalidDecimalPlaces"));
					}

					decimalPlaces = value;
					UpdateNumberFormat();
					this.Cube.Invalidate();
				}
			}
		}

		/// <summary>
		/// Called when the number format or decimal places changes
		/// </summary>
		private void UpdateNumberFormat()
		{
			switch (numberFormat)
			{
				case NumberFormat.Currency:
					strNumberFormat = "C";
					break;
				case NumberFormat.Number:
					strNumberFormat = "N";
					break;
				case NumberFormat.Percent:
					strNumberFormat = "P";
					break;
			}

			// The decimal count is appended to the .NET standard format letter, so Number with 2
			// places gives "N2" and Currency with 0 gives "C0".
			strNumberFormat += decimalPlaces;

			if(numberFormat == NumberFormat.Currency)
			{
				// The display pattern is built apart from the .NET format; for example, Percent
				// with 3 places gives "#,0.000 %".
				strNumberFormatDisplay = "$#,0";
			}
			else
			{
				strNumberFormatDisplay = "#,0";
			}

			// With zero places no decimal point is added, so the pattern stays "#,0".
			if(decimalPlaces > 0)
			{
				string decs = new string('0', decimalPlaces);
				strNumberFormatDisplay += '.' + decs;
			}

			if(numberFormat == NumberFormat.Percent)
			{
				strNumberFormatDisplay += " %";
			}
		}
	}
}
