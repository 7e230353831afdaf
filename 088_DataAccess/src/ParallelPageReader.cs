namespace DataAccess
{
	internal partial class ParallelPageReader
	{
		/// <summary>
		/// What a job of the reader runs (RetryRunner reads it from the worker's state and retries it; the caller settles it, 089's
		/// ParallelPageReader.PageJobContext holds its own job's state so): D the operation, an operation object or the name of
		/// an object, Y the context it runs in, jgw the engine that resolves the name.
		/// </summary>
		internal sealed class JobArguments
		{
			public object D;
			public CacheContext Y;
			public EngineContext jgw;
		}
	}

	internal static class EngineContextNames
	{
		// RetryRunner's jgw.a(name): EngineContext.ResolveObject, the location of an object by name
		public static ObjectLocation a(this EngineContext engine, string name) { return engine.ResolveObject(name); }
	}
}
