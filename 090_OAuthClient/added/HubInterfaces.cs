using EvdeFen.Sql;

namespace OAuthClient
{
	// Interfaces of the hub src/OAuthClient.10.cs, which is still out (it names PooledConnection and five other classes
	// whose files are out): the ones whose signatures name only types in the build, with the members declared there.
	// When OAuthClient.10.cs builds, this file is the copy and goes.

	/// <summary>The message tables (Messages.GetMessage: the text of a message in a culture).</summary>
	internal interface ITextMatcher
	{
		string MatchText(string text, string pattern);
	}

	internal interface IColumnSource
	{
		string GetSourceName();

		ProviderUtilities.FieldKind GetSourceKind();

		ColumnInfo GetSourceColumn();

		ItemList<string> GetSourceNames();

		void SetSourceName(string name);

		void SetSourceKind(ProviderUtilities.FieldKind kind);

		void SetSourceColumn(ColumnInfo column);

		void SetSourceNames(ItemList<string> names);
	}

	internal interface IRecordSink
	{
		void SinkRecordName(string name);

		void ClearRecords();

		void SinkRecordText(string text);

		void SinkRecordKey(string key);
	}

	internal interface IMessageSink
	{
		void SinkMessage(string message);

		void ClearMessages();
	}

	internal interface ITextTransform
	{
		string TransformText(string text);
	}

	internal interface ICharWriter
	{
		void WriteChars(char[] buffer, int offset, int count);
	}

	internal interface ITextWriter
	{
		void WriteCharBuffer(char[] buffer);

		void WriteCharRange(char[] buffer, int offset, int count);

		void FlushText();

		void CloseText();
	}

	internal interface IKeyValueSink
	{
		void SetKeyValue(string key, int value);
	}

	internal interface IRangeWriter
	{
		void WriteRange(byte[] buffer, int offset, int count);
	}

	/// <summary>The check of a server's certificate and the log of a secure exchange (HttpRequestSettings' trust store, NoOpSslValidator).</summary>
	internal interface ILogWriter
	{
		void WriteLog(ILogger logger, byte[] data, object state, bool[] flags);

		bool IsLogOpen();
	}

	/// <summary>The receiver of joined paths (ErrorResponseParser: a response walked as joined paths).</summary>
	internal interface IJoinSink
	{
		void SinkJoin(TextBuilder2 builder);

		void SinkJoinNamed(TextBuilder2 builder, string name);
	}
}
