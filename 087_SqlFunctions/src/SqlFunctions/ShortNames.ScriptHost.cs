namespace SqlFunctions
{
	// Members as the callers named on each member call them.

	/// <summary>By: a request value by name (RequestContext.GetStringValue/GetStreamValue), LookupValue, the only member of
	/// a name giving an object of CoreOpTypeResolver, DataSource's only implementer.</summary>
	internal partial interface DataSource
	{
		object LookupValue(string name);

		object By(string name) => this.LookupValue(name);
	}

	/// <summary>s: the home folder of the script host when no web host runs (MirorelUtils.NormalizeUrlPath), 090's
	/// BusContextBase.GetHostInfo at the same place of its twin ResourceHelper.</summary>
	internal static partial class NullMarker
	{
		public static string s() { return AppConstants.GetHostInfo(); }
	}

	/// <summary>PrintsInDefaultEncoding: whether a print keyword's output is written in the default encoding (true) or as UTF-8 (false)
	/// (PrintKeyword.EmitOutput, GetOutputBytes): a static flag, false and set by nothing, as elj; 090's BusContextBase
	/// declares IsLoaded like IsEnabled (elj's twin), and sets neither.</summary>
	internal static partial class NullMarker
	{
		public static bool PrintsInDefaultEncoding;
	}

	/// <summary>StringUtil2.QP(context): the file service of a connection's request (OpenWriteStream opens the file through
	/// it), as 087's own MirorelUtils.ReadTextWithEncoding reaches it from a ConnectionProperties: its request (OperationContext.n)
	/// under a FileServiceRouter. A static extension of EvdeFen.Sql's StringUtil2, which cannot name 087's IFileService.</summary>
	internal static class StringUtil2FileService
	{
		extension(StringUtil2)
		{
			public static IFileService QP(ConnectionProperties connection)
			{
				RequestContext request = connection == null ? null : ((OperationContext)(object)connection).n();
				return new FileServiceRouter(request);
			}
		}
	}

	/// <summary>RunEvent: the run of a queued asynchronous call in a new request (EventQueue.Dispatch): the named operation
	/// with the input, the call's sink under a CacheTagHandler and the two output items, as InvokeWithTwoOutputsCore runs
	/// it, without its checks, which StartAsyncCore made before queuing (the queue hands the items back read-only); 090's
	/// event queue runs its queued calls with ExecutionContext2.F in the same way.</summary>
	internal partial interface ConnectionProperties
	{
		void RunEvent(string operation, DataRow2 inputItem, FeedSink sink, DataRow2 outputItem, DataRow2 secondOutputItem);
	}

	internal sealed partial class OperationContext
	{
		public void RunEvent(string operation, DataRow2 inputItem, FeedSink sink, DataRow2 outputItem, DataRow2 secondOutputItem)
		{
			this.context.ExecuteNamed(operation, inputItem == null ? null : ((MirorelItemAdapter)inputItem).GetRecord(), new CacheTagHandler(sink),
				outputItem == null ? null : ((MirorelItemAdapter)outputItem).GetRecord(),
				secondOutputItem == null ? null : ((MirorelItemAdapter)secondOutputItem).GetRecord());
		}
	}
}
