namespace DataAccess
{
	/// <summary>
	/// ErrorReporter.Report under the names its EDI callers use: EdiField reports through H and EdiElement through
	/// WriteSegmentChecked, with the argument list of Report (ContainerRule's calls, ConversionOptions' implementation).
	/// </summary>
	internal static class ErrorReporterNames
	{
		// EdiField.Validate/ValidateAgainst/Report.
		public static void H(this ErrorReporter reporter, int code, string message, int segmentIndex, string segmentText, string group, string errorCode, string elementCode, int elementPosition, int line, int column)
		{
			reporter.Report(code, message, segmentIndex, segmentText, group, errorCode, elementCode, elementPosition, line, column);
		}

		// EdiElement.ReportError; EdiTranslator's own calls reach ConversionOptions.Report, which applies its strictness.
		public static void WriteSegmentChecked(this ErrorReporter reporter, int code, string message, int segmentIndex, string segmentText, string group, string errorCode, string elementCode, int elementPosition, int line, int column)
		{
			reporter.Report(code, message, segmentIndex, segmentText, group, errorCode, elementCode, elementPosition, line, column);
		}
	}
}
