namespace OAuthClient
{
	/// <summary>The form in which an operation reads or writes its data (CsvOperationBase2.GetDialect, WebRequestBuilder).</summary>
	internal enum DialectType
	{
		Raw,
		Json,
		JsonDocument,
		JsonFlat,
		JsonStream,
		JsonTable,
		JsonOther,
		XmlStream,
		XmlRows,
		XmlBuffered,
		XmlBufferedAlt,
		XmlBufferedBeta,
		File,
		Csv
	}
}
