namespace OAuthClient
{
	/// <summary>
	/// The kind of operation that a transform pipeline runs for (TransformPipelineOperation of BoxhcExecuter.cs: the
	/// script's "_op" input read as select, insert, update, listviews, listtables or listcolumns; any other is UNDEFINED,
	/// the value a pipeline starts with). Held by no part (OperationNames.OperationKind is another one, the HDFS operations).
	/// </summary>
	internal enum OperationKind
	{
		UNDEFINED,
		READ,
		CREATE,
		UPDATE,
		LIST_VIEWS,
		LIST_TABLES,
		LIST_COLUMNS
	}
}
