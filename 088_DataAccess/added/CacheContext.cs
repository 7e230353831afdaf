namespace DataAccess
{
	/// <summary>
	/// The context of a script operation as its handlers see it (the script engine's ListenerHost is one:
	/// the engine casts the context to it): the input item and its values by name (one or several values
	/// per name), the output item that is pushed as a row, new rows, the objects and services known by
	/// name (connection, statestore, file.service, ...), the call of another operation with an input item,
	/// with or without a receiver of the items it gives out, and the operation's log lines.
	/// </summary>
	internal interface CacheContext
	{
		string GetInput(string name);
		int GetInputCount(string name);
		string GetInputAt(string name, int index);
		ConnectionProperties2 GetInputItem();
		ConnectionProperties2 GetDefaultItem();
		ConnectionProperties2 GetOutputItem();
		ConnectionProperties2 CreateRow();
		void SetOutput(string name, string value);
		void PutFlag(string name, string value);
		void PushRow();
		object GetObject(string name);
		void SetObject(string name, object value);
		void Invoke(CacheHandlerBase handler, ConnectionProperties2 input);
		void InvokeWithPaging(CacheHandlerBase handler, ConnectionProperties2 input, IPageHandler receiver);
		void WriteLog(string name, string message);
		string ResolvePath(string path);
		void Save();
		void FlushResults();

		// The names under which the operations, readers and OAuth code reach the same members.
		string dN(string name) { return GetInput(name); }
		string GetInputValue(string name) { return GetInput(name); }
		string GetProperty(string name) { return GetInput(name); }
		string GetString(string name) { return GetInput(name); }
		string GetValue(string name) { return GetInput(name); }
		string GetSetting(string name) { return GetInput(name); }
		int dX(string name) { return GetInputCount(name); }
		string WF(string name, int index) { return GetInputAt(name, index); }
		ConnectionProperties2 PH() { return GetInputItem(); }
		ConnectionProperties2 GetConnectionProperties() { return GetInputItem(); }
		ConnectionProperties2 GetProperties() { return GetInputItem(); }
		ConnectionProperties2 Pr() { return GetOutputItem(); }
		ConnectionProperties2 GetCurrentRow() { return GetOutputItem(); }
		ConnectionProperties2 GetCurrentItem() { return GetOutputItem(); }
		ConnectionProperties2 GetRow() { return GetOutputItem(); }
		ConnectionProperties2 Pe() { return CreateRow(); }
		ConnectionProperties2 NewRow() { return CreateRow(); }
		void WA(string name, string value) { SetOutput(name, value); }
		void SetOutputValue(string name, string value) { SetOutput(name, value); }
		void Put(string name, string value) { SetOutput(name, value); }
		void SetResponseProperty(string name, string value) { SetOutput(name, value); }
		void Pu() { PushRow(); }
		void PushItem() { PushRow(); }
		void EndRow() { PushRow(); }
		void AddRow() { PushRow(); }
		object dH(string name) { return GetObject(name); }
		object GetOption(string name) { return GetObject(name); }
		object GetService(string name) { return GetObject(name); }
		object dQ(string name) { return GetObject(name); }
		void cX(string name, object value) { SetObject(name, value); }
		void Wd(CacheHandlerBase handler, ConnectionProperties2 input) { Invoke(handler, input); }
		void Hu(CacheHandlerBase handler, ConnectionProperties2 input, IPageHandler receiver) { InvokeWithPaging(handler, input, receiver); }
		void HandleRequest(CacheHandlerBase handler, ConnectionProperties2 input, IPageHandler receiver) { InvokeWithPaging(handler, input, receiver); }
		void WP(string name, string message) { WriteLog(name, message); }
		string dt(string path) { return ResolvePath(path); }
	}

	/// <summary>
	/// An operation that a script or a query runs with its context (CacheContext.Invoke). Each operation
	/// names its run method in its own way (Execute, ExecuteQuery, SendAdminRequest, FetchProfile, ...):
	/// those that do not call it Execute map it in one line.
	/// </summary>
	internal interface CacheHandlerBase
	{
		void Execute(CacheContext context);
	}

	/// <summary>
	/// The receiver of the items that an operation called with paging gives out (CacheContext.InvokeWithPaging).
	/// Each receiver names its method in its own way (ProcessPage, Complete, HandleItem, CollectProfile): those
	/// that do not call it AddItem map it in one line.
	/// </summary>
	internal interface IPageHandler
	{
		void AddItem(ConnectionProperties2 item);
	}
}
