namespace OAuthClient
{
	/// <summary>
	/// What a call keyword runs (CallKeyword.Operation, FileFeedSource's handler): an operation by name or object
	/// (OperationCall), an included script (IncludeBase), a feed kept in the cache (CachedFeedCall) or a feed file
	/// (FileFeedSource). Gd runs it in the context; its items go to the context's current receiver.
	/// </summary>
	internal interface OperationHandler
	{
		void Gd(ExecutionContext2 context, bool shareStreams);

		void LoadFeed(ExecutionContext2 context, bool shareStreams) { this.Gd(context, shareStreams); }
	}

	/// <summary>A compiled part of a call keyword (its first, last, else and children blocks) that replaces the interpreted one.</summary>
	internal delegate void HookDelegate(ExecutionContext2 context);

	/// <summary>The compiled catch blocks of a call keyword: whether one of them caught the error.</summary>
	internal delegate bool ErrorHookDelegate(MelmeTro.MIRORELException error, ExecutionContext2 context);

	/// <summary>Told of each change of state of a paged operation run on its own thread (ItemIterator).</summary>
	internal interface PagingPageHandler
	{
		void OnStateChanged(int state);
	}

	/// <summary>The types known to a run by name (TypeResolver): the type of a name and kind (5: a compiled script), and the import of a library under a namespace and prefix.</summary>
	internal interface IRunTypeResolver
	{
		ResolvedType hv(string name, int kind);

		void KQ(string library, string ns, string prefix);
	}

	/// <summary>A type found by name (IRunTypeResolver.hv).</summary>
	internal sealed class ResolvedType
	{
		public System.Type E;
	}
}
