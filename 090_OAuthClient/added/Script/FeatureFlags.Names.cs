namespace OAuthClient
{
	/// <summary>
	/// The short names under which the script engine reads the options of a run (ExecutionContext2.jrm, cI()).
	/// The fields of FeatureFlags bear numbered names; 087's ResourceSettings clones the same fields in the same
	/// order under readable names (ResourceName, IsCacheable, Handler, ContentType, Charset, ScriptText, TraceLog,
	/// ..., UseEmbeddedResources, SearchPaths, IsScripted, ...), and the twin callers in 087 (MirorelUtils) read
	/// TraceLog, IsScripted, UseEmbeddedResources, SearchPaths, DefaultDirectory, Segments and Items where these
	/// read A, i, jlo, C, B, q and jll. The members that no field of the clone list matches (the run mode o, the reuse of items m, the
	/// current user G, the TLS protocols c, the script named in the log P) are fields of their own.
	/// </summary>
	sealed partial class FeatureFlags
	{
		/// <summary>The trace of the run: tab-separated entries (TraceLog).</summary>
		internal string A { get { return this.Text5; } set { this.Text5 = value; } }

		/// <summary>Scripts are run from their source (IsScripted).</summary>
		internal bool i { get { return this.Flag5; } set { this.Flag5 = value; } }

		/// <summary>The embedded resources are searched (UseEmbeddedResources).</summary>
		internal bool jlo { get { return this.Flag4; } set { this.Flag4 = value; } }

		/// <summary>The folder searched for scripts (SearchPaths).</summary>
		internal string C { get { return this.Text8; } set { this.Text8 = value; } }

		/// <summary>The folder that "~/" paths start from (DefaultDirectory, read where 087's MirorelUtils reads it).</summary>
		internal string B { get { return this.Text19; } set { this.Text19 = value; } }

		/// <summary>The scripts being included, innermost on top (Segments).</summary>
		internal XmlNodeReader q { get { return this.Nodes; } }

		/// <summary>The names of the items that an include or a sub-run shares with its parent (Items).</summary>
		internal ItemList2 jll { get { return this.Items; } }
		internal ItemList2 SharedKeys { get { return this.Items; } }

		/// <summary>The mode of the run ("info": the operations describe themselves and do not run).</summary>
		internal string o;

		/// <summary>The engine reuses its item objects: an item given out is copied before it is kept.</summary>
		internal bool m;
		internal bool ReuseItems { get { return this.m; } set { this.m = value; } }

		/// <summary>The user (or auth token) that the calls run as.</summary>
		internal string G;

		/// <summary>The TLS protocols of the calls (ResourceHelper.ParseSslProtocols), -1 for the default.</summary>
		internal int c = -1;

		/// <summary>The script named in the log entries.</summary>
		internal string P;

		/// <summary>The folder searched first for an imported library.</summary>
		internal string x;

		/// <summary>A copy of the options: Clone's fields and the ones above.</summary>
		public static FeatureFlags N(FeatureFlags options)
		{
			FeatureFlags copy = Clone(options);
			copy.o = options.o;
			copy.m = options.m;
			copy.G = options.G;
			copy.c = options.c;
			copy.P = options.P;
			copy.x = options.x;
			return copy;
		}

		public static FeatureFlags CopyOptions(FeatureFlags options) { return N(options); }

		/// <summary>Whether the global flag is set (IsFlagSet).</summary>
		public static bool r(int flag) { return IsFlagSet(flag); }
		public static bool IsEnabled(int flag) { return IsFlagSet(flag); }
	}
}
