namespace SqlFunctions
{
	/// <summary>
	/// The names under which the script engine reads the options of a run (RequestContext.options). The clone list of
	/// ResourceSettings gives the fields, and the readers that fill them by their readable names settle which field each
	/// short name is: the run mode ("info": the operations describe themselves and do not run) is e, the clone's
	/// ScriptText (RequestContext sets it to "info" with @wsdl, @xls, @infocon, @phoneinfo); the output format is
	/// Charset (csv, tsv, atom, soap, iqy, wsdl, ...: dzc in info mode, OutputFormat for the context item's
	/// settings:outputformat); the formatting options are TraceLog (@fmtoptions appends to it, settings:outputformatoptions
	/// replaces it); the TLS protocols of the calls are Timeout (y: RequestHost sets it from ssl_enabled_protocols, -1 the
	/// default); the auth token that the calls run as is Description (dzk: RequestContext's @authtoken, the restrict
	/// keyword reads it so). As in 090's FeatureFlags (the same fields in the same order): the scripts being included,
	/// innermost on top, are Segments (W, IncludeStack and ScriptStack: an include pushes its root and pops it, deeper
	/// than 200 is refused, the top is the running script); the names of the items that a sub-run shares with its parent
	/// are Items (V); the infos of the scripts by file are Properties (C); the script named in the log and the _rsbfile
	/// parameter is ResourceName (N); the items given out are kept read-only, so a pushed or kept item is a copy (u,
	/// IsReadOnly); the input of a script is cut down to the attributes that its info validated (c, IsValidated, on by
	/// default). The members that no field of the clone list matches are fields of their own, as in 090: the folder
	/// searched first for an imported library (dzj) and the application's name, serial number, root and binary folders
	/// that the about and connection items give (set by a host: none here).
	/// </summary>
	internal sealed partial class ResourceSettings
	{
		internal string e { get { return this.ScriptText; } set { this.ScriptText = value; } }

		internal ObjectStack W { get { return this.Segments; } }

		internal ObjectStack IncludeStack { get { return this.Segments; } }

		internal ObjectStack ScriptStack { get { return this.Segments; } }

		internal ObjectList V { get { return this.Items; } }

		internal SynchronizedHashtable C { get { return this.Properties; } }

		internal string N { get { return this.ResourceName; } set { this.ResourceName = value; } }

		internal bool u { get { return this.IsReadOnly; } set { this.IsReadOnly = value; } }

		internal bool c { get { return this.IsValidated; } set { this.IsValidated = value; } }

		internal string dzk { get { return this.Description; } set { this.Description = value; } }

		internal int y { get { return this.Timeout; } set { this.Timeout = value; } }

		internal string OutputFormat { get { return this.Charset; } set { this.Charset = value; } }

		internal string dzc { get { return this.Charset; } }

		internal string OutputFormatOptions { get { return this.TraceLog; } set { this.TraceLog = value; } }

		internal string dzj;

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
