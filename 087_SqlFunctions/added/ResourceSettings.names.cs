namespace SqlFunctions
{
	/// <summary>
	/// The names under which the script engine reads the options of a run (RequestContext.options). The clone list of
	/// ResourceSettings gives the fields; 090's FeatureFlags (the same fields in the same order) names the same readings
	/// (FeatureFlags.Names.cs): the run mode ("info": the operations describe themselves and do not run) is e, read as the
	/// clone's Mode; the scripts being included, innermost on top, are Segments (W, IncludeStack and ScriptStack: an
	/// include pushes its root and pops it, deeper than 200 is refused, the top is the running script); the names of the
	/// items that a sub-run shares with its parent are Items (V); the infos of the scripts by file are Properties (C);
	/// the script named in the log and the _rsbfile parameter is ResourceName (N); the items given out are kept read-only,
	/// so a pushed or kept item is a copy (u, IsReadOnly); the input of a script is cut down to the attributes that
	/// its info validated (c, IsValidated, on by default). The members that no field of the clone list matches are fields
	/// of their own, as in 090, but the auth token that the calls run as (dzk), which the restrict keyword reads as the clone's
	/// Description: the TLS protocols of the calls (y, -1 the
	/// default), the folder searched first for an imported library (dzj), the output format and its options that the
	/// context item sets (OutputFormat, read as dzc in info mode: iqy or wsdl; OutputFormatOptions), the application's
	/// name, serial number, root and binary folders that the about and connection items give (set by a host: none here).
	/// </summary>
	internal sealed partial class ResourceSettings
	{
		internal string e { get { return this.Mode; } set { this.Mode = value; } }

		internal ObjectStack W { get { return this.Segments; } }

		internal ObjectStack IncludeStack { get { return this.Segments; } }

		internal ObjectStack ScriptStack { get { return this.Segments; } }

		internal ObjectList V { get { return this.Items; } }

		internal SynchronizedHashtable C { get { return this.Properties; } }

		internal string N { get { return this.ResourceName; } set { this.ResourceName = value; } }

		internal bool u { get { return this.IsReadOnly; } set { this.IsReadOnly = value; } }

		internal bool c { get { return this.IsValidated; } set { this.IsValidated = value; } }

		internal string dzk { get { return this.Description; } set { this.Description = value; } }

		internal int y = -1;

		internal string dzj;

		internal string OutputFormat;

		internal string dzc { get { return this.OutputFormat; } }

		internal string OutputFormatOptions;

		internal string AppName;

		internal string SerialNumber;

		internal string AppRoot;

		internal string AppBin;
	}

	internal static partial class ObjectStackDepth
	{
		/// <summary>The number of entries (the include depth).</summary>
		public static int GetDepth(this ObjectStack s) { return s.GetCount(); }
	}
}
