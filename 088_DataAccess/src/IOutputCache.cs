namespace DataAccess
{
	/// <summary>
	/// The cache keyword of a script, as ScriptElement keeps the one among its children (one per script section)
	/// and calls it: HandleQuery before the script runs, f whether the cache answered the request (then the script does
	/// not run), h when the script ended (with its error, or null), R its keyword text in the code the script compiles to,
	/// U the script's path when the script is renamed; 087's ScriptBlock calls its CacheElement at the same places
	/// (ProcessRequest, IsOutputWritten, CloseCacheWriter, ToKeywordText, SetSourcePath). 088 holds no cache keyword, so only the members ScriptElement calls are declared.
	/// </summary>
	internal interface IOutputCache
	{
		void HandleQuery(ExecutionContext context);

		bool f();

		void h(ExecutionContext context, System.Exception failure);

		string R(CodeEmitter2 emitter);

		void U(string path);
	}
}
