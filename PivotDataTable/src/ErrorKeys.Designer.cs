namespace PivotDataTable
{
	internal sealed class ErrorKeys
	{
		public const string NoDataTable = "NoDataTable";
		public const string DataColumnNotFound = "DataColumnNotFound";
		public const string DataColumnInPageFields = "DataColumnInPageFields";
		public const string DataColumnInRowFields = "DataColumnInRowFields";
		public const string DataColumnInColumnFields = "DataColumnInColumnFields";
		public const string DataColumnNotInTable = "DataColumnNotInTable";
		public const string MeasureAlreadyExists = "MeasureAlreadyExists";
		public const string InvalidDecimalPlaces = "InvalidDecimalPlaces";
		public const string ConfigNotSuspended = "ConfigNotSuspended";
		public const string InvalidNumberOfDecimalPlaces = "InvalidNumberOfDecimalPlaces";
		public const string NothingToPrint = "NothingToPrint";
		public const string ExportSucceed = "ExportSucceed";
		public const string NothingToExport = "NothingToExport";
		public const string InvalidAggType = "InvalidAggType";
		public const string DuplicateKeyValue = "DuplicateKeyValue";

		private ErrorKeys()
		{
		}
	}
}
