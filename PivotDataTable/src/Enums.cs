namespace PivotDataTable
{
	#region public enum AggregationType Collection of all allowed aggregation types
	/// <summary>
	/// Collection of all allowed aggregation types.
	/// </summary>
	public enum AggregationType
	{
		/// <summary>
		/// Summe
		/// </summary>
		Total=2,
		/// <summary>
		/// Durchschnitt
		/// </summary>
		Average=3,
		
		/// <summary>
		/// Anzahl
		/// </summary>
		Count=5,
		
		/// <summary>
		/// Minimum
		/// </summary>
		Minimum=8,
		
		/// <summary>
		/// Maximum
		/// </summary>
		Maximum=10,
		/// <summary>
		/// Anzahl unterschiedliche Werte
		/// </summary>
		DistinctCount=101
	}
	#endregion
	#region public enum FieldOrientation
	/// <summary>
	/// None (0) is the orientation of measures dragged outside every area.
	/// </summary>
	public enum FieldOrientation
	{
		None=0,
		/// <summary>
		/// GetEnumIndex returns 1 for Page, the same as its numeric value.
		/// </summary>
		Page=1,
		Row=2,
		Column=3
	}
	#endregion
	#region public enum PrintOrder
	public enum PrintOrder
	{
		/// <summary>
		/// Values start at 1, so default(PrintOrder) is not a defined member.
		/// </summary>
		HorizontalFirst=1,
		VerticalFirst=2

	}
	#endregion

	#region public enum BorderStyle Collection of possible Border-Styles
	/// <summary>
	/// Collection of possible Border-Styles
	/// </summary>
	public enum BorderStyle
	{
		/// <summary>
		/// No border
		/// </summary>
		None		= 0,
		/// <summary>
		/// Bump border
		/// </summary>
		Bump		= 9,
		/// <summary>
		/// Etched border
		/// </summary>
		Etched		= 6,
		/// <summary>
		/// Raised border
		/// </summary>
		Raised		= 5,
		/// <summary>
		/// Sunken border
		/// </summary>
		Sunken		= 10

	}
	#endregion
	#region public enum NumberFormat Collection af all supported Number Format types
	/// <summary>
	/// Collection af all supported Number Format types
	/// </summary>
	public enum NumberFormat
	{
		/// <summary>
		/// Values start at 1. A zero-initialised NumberFormat matches none of these members.
		/// </summary>
		Currency	= 1,
		Number		= 2,
		Percent		= 3,
	}
	#endregion
}
