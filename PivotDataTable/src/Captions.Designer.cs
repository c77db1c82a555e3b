namespace PivotDataTable
{
	using System;
	using System.Resources;
	
	internal sealed class Captions
	{
		public const string PageFieldsCaption = "Page Fields";
		public const string RowFieldsCaption = "Row Fields";
		public const string ColumnFieldsCaption = "Column Fields";
		public const string DataFieldsCaption = "Data Fields";
		public const string DataCaption = "Data";
		public const string Total = "Total";
		public const string Average = "Average";
		public const string Count = "Count";
		public const string Minimum = "Minimum";
		public const string Maximum = "Maximum";
		public const string DistinctCount = "DistinctCount";
		public const string Currency = "Currency";
		public const string Number = "Number";
		public const string Percent = "Percent";
		public const string AggFieldCaption = "AggFieldCaption";
		public const string AggNodeCaption = "AggNodeCaption";
		public const string DBNull = "DBNull";
		public const string PageNumberCaption = "PageNumber";
		public const string InformationTitle = "Information";
		public const string ErrorTitle = "Error";
		public const string AllCaption = "All";
		public const string EvalMessage = "EvalMsg";
		public const string ConfigSuspendedMessage = "ConfigSuspended";

		private Captions()
		{
		}
	}
}
