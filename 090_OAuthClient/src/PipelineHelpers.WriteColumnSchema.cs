namespace OAuthClient
{
	/// <summary>PagedOperation's name of the schema row of a column pushed to the context (WriteColumnSchema).</summary>
	partial class PipelineHelpers
	{
		public static void S(MelmeTro.MIRORELContext context, EvdeFen.Sql.ColumnInfo column) { WriteColumnSchema(context, column); }
	}
}
