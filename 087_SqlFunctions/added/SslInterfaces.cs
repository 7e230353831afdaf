using System;

namespace SqlFunctions
{
	// Copies, as they stand, of sixteen interfaces of src/nsoftware/Sys/Internal/Public/ssl.cs (out of the build with the knot) that
	// name no type of the knot, so that the files implementing or calling them build; to delete when ssl.cs builds.
	internal interface IValueReader
	{
		bool ReadBoolean();
		int ReadInt32();
		int ReadLength();
		int ReadOffset();
		int ReadCount();
		long ReadInt64();
		float ReadSingle();
		double ReadDouble();
		int ReadIndex();
		int ReadKind();
		int ReadFlags();
		long ReadTicks();
		float ReadRatio();
		double ReadScore();
		/// <summary>
		/// Reads exactly count bytes from the source.
		/// </summary>
		byte[] ReadBytes(int count);
		/// <summary>
		/// Decodes text of the given length using the supplied encoding.
		/// </summary>
		string ReadText(int length, System.Text.Encoding encoding);
	}
	internal interface ITransformListener
	{
		void OnTransform(EvdeFen.Sql.TransformEventArgs e);
	}
	internal interface IColumnNames
	{
		string[] GetNames(string catalog, string schema, string table);
	}
	internal interface IValueFormatter
	{
		bool HasValue();
		object ReadValue(EvdeFen.Sql.IResultSet resultSet, int index);
		string ReadName(EvdeFen.Sql.IResultSet resultSet);
		EvdeFen.Sql.ColumnInfo GetColumn();
	}
	internal interface IStringListSource
	{
		string[] GetItems();
	}
	internal interface ITokenSource
	{
		ItemList<string> GetTokens();
		string Normalize(string token);
	}
	internal interface ITimer
	{
		void Start();
		void Stop();
		long ElapsedTicks();
	}
	internal interface IStatementSink
	{
		void Execute(string sql);
		void Finish();
	}
	internal interface IConfigStore
	{
		string GetValue(string key);
		void SetValue(string key, string value);
		void SetNumber(string key, int value);
		void Remove(string key);
		bool Contains(string key);
	}
	internal interface IValueWriter
	{
		void WriteValue(string value, int level);
	}
	internal interface IFlushable
	{
		void Flush();
	}
	internal interface INamedLocks
	{
		void Register(string name, IFlushable item);
		IFlushable Lookup(string name);
		void Unregister(string name);
		void ClearAll();
	}
	internal interface ICharWriter
	{
		/// <summary>
		/// Writes count characters of buffer starting at offset.
		/// </summary>
		void WriteChars(char[] buffer, int offset, int count);
	}
	internal interface IStateHolder
	{
		object GetState();
		void SetState(object state);
	}
	internal interface IExecutionListener
	{
		void OnStart(IStateHolder state);
		void OnComplete(IStateHolder state);
		void OnFinish(IStateHolder state);
		void OnBeforeCall(IStateHolder state, IErrorReporter reporter);
		void OnAfterCall(IStateHolder state, IErrorReporter reporter);
		/// <summary>
		/// OnError receives the same state and reporter as the before and after calls, together
		/// with the exception raised.
		/// </summary>
		void OnError(IStateHolder state, IErrorReporter reporter, Exception error);
	}
	internal interface IErrorReporter
	{
		string GetMessage();
		void Report(IStateHolder state);
	}
}
