// What ResourceHolder and RetryingRequest (SqlWriteCommand.cs) call on the job's script context, like 090's RetryExecutor and
// 089's ResourceHolder/RetryingInvoker. RetryingRequest reads the job's script or operation from JobContext.State (090's
// ExecutionContext.d); JobContext.Operation is the request's operation number that OnStart binds.
namespace SqlFunctions
{
	internal partial interface DisposableResource
	{
		// 089's DisposableHandle.Dr: the iterator released by its holder
		void Release();
	}

	internal sealed partial class MirorelEnumerable
	{
		// 089's OperationIterator.Dr: the operation's iterator stopped
		public void Release() { this.Stop(); }
	}

	internal partial interface ConnectionProperties
	{
		// 090's MIRORELContext.Call(operation, item): the operation run with the item as its input (InvokeWithItem)
		void Execute(OperationBase operation, DataRow2 inputItem) { this.InvokeWithItem(operation, inputItem); }

		// 090's MIRORELContext.Call(path), as MetadataCacheManager.ExecuteFileLoad runs a schema file of no content (NV)
		void ExecuteFile(string path) { this.CallOperation(path); }
	}

	internal sealed partial class OperationContext
	{
		// 090's ScriptContext.GetExecution: the context's request (GetContext)
		public RequestContext GetRequestContext() { return this.GetContext(); }
	}
}
