// The page readers' own names for the slots of PageProvider2, one line each (the readers got the word partial).
using System;
using EvdeFen.Sql;
using MelmeTro;

namespace OAuthClient
{
	internal sealed partial class BufferedPageReader
	{
		public void ResetPage() { this.Close(); }
		public bool HasMorePages() { return this.AdvancePage(); }
		public string GetPageToken() { return this.GetNextToken(); }
		public ItemList<MIRORELItem> GetPage() { return this.ReadNextPage(); }
		public ItemList<MIRORELItem> GetSchemaRows() { return this.GetCurrentItems(); }
		public ColumnInfoCollection GetSchemaResult() { return this.GetPageInfo(); }
		public Exception GetLastError() { return this.GetError(); }
	}

	internal sealed partial class AsyncBufferedPageReader
	{
		public void ResetPage() { this.Close(); }
		public bool HasMorePages() { return this.AdvancePage(); }
		public string GetPageToken() { return this.GetNextToken(); }
		public ItemList<MIRORELItem> GetPage() { return this.ReadNextPage(); }
		public ItemList<MIRORELItem> GetSchemaRows() { return this.GetCurrentItems(); }
		public ColumnInfoCollection GetSchemaResult() { return this.GetPageInfo(); }
		public Exception GetLastError() { return this.GetError(); }
	}

	internal sealed partial class MultiQueryPageReader
	{
		public void ResetPage() { this.Close(); }
		public bool HasMorePages() { return this.AdvanceQuery(); }
		public string GetPageToken() { return this.GetNextToken(); }
		public ItemList<MIRORELItem> GetPage() { return this.ReadNextPage(); }
		public ItemList<MIRORELItem> GetSchemaRows() { return this.GetCurrentItems(); }
		public ColumnInfoCollection GetSchemaResult() { return this.GetPageInfo(); }
		public Exception GetLastError() { return this.GetError(); }
	}

	internal sealed partial class PagedResultReader
	{
		public void ResetPage() { this.ResetPager(); }
		public bool HasMorePages() { return this.HasMore(); }
		public string GetPageToken() { return this.GetCurrentToken(); }
		public ItemList<MIRORELItem> GetPage() { return this.ReadPage(); }
		public ItemList<MIRORELItem> GetSchemaRows() { return this.GetPageItems(); }
		public ColumnInfoCollection GetSchemaResult() { return this.GetPageColumns(); }
	}
}

namespace OAuthClient
{
	/// <summary>The page slot's names for the item receiver and the page state listener (ThreadedPageProvider and PageSlot got the word partial).</summary>
	internal sealed partial class ThreadedPageProvider
	{
		internal sealed partial class PageSlot
		{
			public void fz(ExecutionContext2 context, Item item) { this.OnPageRows(context, item); }

			public void OnStateChanged(int state) { this.OnStatusChanged(state); }
		}
	}

	/// <summary>The maker of a proxy around a data access (RetryProxyFactory): its target (N), the connection (a) and the invoker of the target's calls it makes (iwx, CreateInvoker).</summary>
	internal abstract class ProxyFactoryBase
	{
		public IDataAccess N;
		public IDataConnection a;
		public DelegateInvokerBase iwx;

		public abstract void CreateInvoker();
	}

	/// <summary>The invoker of a proxied access's calls: runs a call with its arguments (RetryingDelegateInvoker retries it).</summary>
	internal abstract class DelegateInvokerBase
	{
		public abstract object InvokeWithRetry(System.Delegate method, object[] args);
	}
}
