namespace DataAccess
{
	/// <summary>
	/// The options of a script run (ExecutionContext.jxy and pp(): ScriptElement, MirorelIterator, EngineContext,
	/// DataAccessBase2) and the engine's switches (S, V). It follows 087's ResourceSettings
	/// (087_SqlFunctions/src/SqlFunctions/ResourceSettings.cs), which ScriptBlock and RequestContext read at the same places,
	/// with the members 088's callers use: x the infos of the scripts by file name (Properties), C the command ("info"; 087's
	/// options.e), K the output format ("iqy", "wsdl"), l the script's file (ResourceName, "_rsbfile"), f whether a script's
	/// input is cut to its declared inputs (IsValidated, on), B the names of the inputs a new context copies, e, jql, jqk and G
	/// as their setters leave them; w a copy (CloneSettings).
	/// </summary>
	internal sealed partial class ExecutionFlags
	{
		private static readonly object flagLock = new object();
		private static long flagBits;

		/// <summary>087's static constructor: switches 10, 2 and 3 set off.</summary>
		static ExecutionFlags()
		{
			lock (flagLock)
			{
				S(10, false);
				S(2, false);
				S(3, false);
			}
		}

		public ColumnIndex x = new ColumnIndex();
		public string C;
		public string K;
		public string l;
		public bool f = true;
		public ObjectList B = new ObjectList();
		public bool e;
		public bool jql;
		public bool jqk;
		public string G;

		/// <summary>A copy of the options (087's CloneSettings): the infos and the input names copied entry by entry.</summary>
		public static ExecutionFlags w(ExecutionFlags source)
		{
			ExecutionFlags copy = new ExecutionFlags();
			copy.C = source.C;
			copy.K = source.K;
			copy.l = source.l;
			copy.f = source.f;
			copy.e = source.e;
			copy.jql = source.jql;
			copy.jqk = source.jqk;
			copy.G = source.G;
			foreach (object key in source.x.Keys)
			{
				copy.x.Y(key, source.x.T(key));
			}
			copy.B.b(source.B);
			copy.IncludeStack.AddRange(source.IncludeStack);
			return copy;
		}

		/// <summary>
		/// Sets an engine switch (087's SetFlag; EngineContext turns 40 and 41 off for its disabled options), in 087's bits: a
		/// switch whose bit is clear reads on, except 0 and 1, which read on with their bit set; 64 and above are ignored.
		/// </summary>
		public static void S(int flag, bool value)
		{
			if (flag >= 64)
			{
				return;
			}
			lock (flagLock)
			{
				if (value ^ IsDefaultOn(flag))
				{
					flagBits &= ~(1L << flag);
				}
				else
				{
					flagBits |= 1L << flag;
				}
			}
		}

		/// <summary>An engine switch (087's GetFlag), off for 64 and above.</summary>
		public static bool V(int flag)
		{
			if (flag >= 64)
			{
				return false;
			}
			return ((flagBits >> flag & 1L) == 0L) ^ IsDefaultOn(flag);
		}

		private static bool IsDefaultOn(int flag)
		{
			return flag == 1 || flag == 0;
		}
	}

	internal partial class ExecutionContext
	{
		/// <summary>The options of the run (087's RequestContext.options).</summary>
		internal ExecutionFlags jxy = new ExecutionFlags();

		/// <summary>The options of the run (087's GetOptions).</summary>
		public ExecutionFlags pp() { return this.jxy; }

		/// <summary>The meta item on top (087's GetCurrentData; RssFeedProcessor pushes the feed's header with xK, FeedParser fills it).</summary>
		public DataItem D() { return this.metas.Count == 0 ? null : this.metas[this.metas.Count - 1]; }
	}
}
