namespace EvdeFen.Sql
{
	public partial class SqlParser
	{
		/// <summary>The error of a statement that could not be parsed, for parsers that keep it instead of throwing it.
		/// The engine's parser throws its error from the constructor, so a parser that was made holds none (null).</summary>
		public System.Exception failedParseException;

		public System.Exception GetFailedParseException()
		{
			return failedParseException;
		}

		public SqlCacheStatement GetCache()
		{
			return statement as SqlCacheStatement;
		}

		public SqlDropStatement GetDrop()
		{
			return statement as SqlDropStatement;
		}

		public SqlCreateTableStatement GetCreateTable()
		{
			return statement as SqlCreateTableStatement;
		}

		public SqlAlterTableStatement GetAlterTable()
		{
			return statement as SqlAlterTableStatement;
		}

		public SqlReplicateStatement GetReplicate()
		{
			return statement as SqlReplicateStatement;
		}

		/// <summary>The normalizer of statements that the driver installs (087's Normalizer over its NormalizationPipeline,
		/// src/SqlFunctions/NormalizerInstaller.cs): it rewrites the statement in place and gives back the error it gathered, or null.
		/// The engine holds no normalizer of its own.</summary>
		public static System.Func<NormalizationOption, SqlStatement, IDataMetadata, System.Exception> Normalizer;

		/// <summary>Normalizes the parsed statement in place with the given options; the normalizer's error is thrown.</summary>
		public void Normalize(NormalizationOption options, IDataMetadata metadata)
		{
			if (statement == null)
			{
				return;
			}
			if (Normalizer == null)
			{
				throw new System.NotSupportedException("No statement normalizer is installed.");
			}
			System.Exception error = Normalizer(options, statement, metadata);
			if (error != null)
			{
				throw error;
			}
		}

		/// <summary>Normalizes a parsed statement for a connection (the normalizer reads the metadata, not the connection).</summary>
		public static void Normalize(SqlParser parser, IDataConnection connection, IDataMetadata metadata, NormalizationOption options)
		{
			parser.Normalize(options, metadata);
		}
	}
}
