using System;

namespace DataAccess
{
	internal sealed partial class ContextBinder
	{
		// EventQueueWorker's C(), 089's EventHost.N (087's RequestHost.GetConfiguration): the resolver of the operations' types; events wait while there is none
		public ITypeResolver C() { return CoreOperationResolver.GetInstance(); }

		// EventQueueWorker's o(sink, in, out, knownOperations, 8), 089's EventHost.v (087's RequestHost.CreateRequest, mode 8: no web-host values): a context over a new run with the sink as its receiver
		public CacheContext o(RowCollectorListener sink, StreamWrapper inPayload, StreamWrapper outPayload, ITypeResolver knownOperations, int mode)
		{
			return new EngineScriptContext(new ExecutionContext(sink, null));
		}
	}

	internal static class CacheContextEvents
	{
		// EventQueueWorker's NP, 089's SourceHost.rp (087's OperationContext.RunEvent): the event's operation run with its data as input, its sender as the receiver of its rows, and the two other items as output and meta
		public static void NP(this CacheContext context, string name, MirorelItemView input, IPageHandler sender, MirorelItemView output, MirorelItemView meta)
		{
			((ListenerHost)context).Y().a(name, input == null ? null : input.GetRow(), sender == null ? null : new EngineScriptContext.PageSink(sender),
				output == null ? null : output.GetRow(), meta == null ? null : meta.GetRow());
		}
	}

	internal static class ErrorEventTime
	{
		// the timestamp of an error event (EventDispatcher, EventQueueWorker), 089's TimeUtil.W (087's ErrorLogger.Timestamp): local time to milliseconds
		public static string Timestamp() { return DateTime.Now.ToString("yyyy-MM-dd'T'HH:mm:ss.fff"); }
	}

	internal static partial class AttributeKeys
	{
		// EventDispatcher's check before queueing, 089's KeyFactory.f (087's MirorelUtils.IsLegacyMode): never legacy mode
		public static bool i() { return false; }
	}
}
