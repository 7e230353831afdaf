namespace SqlFunctions
{
	/// <summary>
	/// The script engine of the driver's schema scripts and operations (MetadataCacheManager.CreateScriptHost; 089's twin
	/// StandardProvider, made by EntityProvider.CreateODataJavaEngine at the same place, and 088's JsonKeywordSetFactory in
	/// EngineContext): made with a name (none), the folder of the driver's assemblies, the data source of the known operations
	/// and the run mode (8: no web host, RequestContext.IsMode(8)), over a RequestHost of that folder (RequestHost(null, path):
	/// its second argument is the folder its AssemblyConnectorLoader reads). It keeps a first context (f), which the thread that
	/// makes the engine takes (G) and then clears, and makes a new one for every other request (r): RequestHost.CreateRequest
	/// with no callback and no payloads.
	/// </summary>
	internal partial class AppConstants
	{
		/// <summary>The name of the environment that a script's "env" item gives (AboutItem); none (null) until a host sets it.</summary>
		public static string EnvironmentName;

		/// <summary>The host, made once per process from the first caller's arguments (later ones are ignored), as 090's
		/// twin BusContextBase keeps its FeedUrls.</summary>
		private static RequestHost host;
		private readonly DataSource dataSource;
		private readonly int mode;

		public ConnectionProperties f;

		public AppConstants() : this(null, null, null, 8) { }

		public AppConstants(string name, string path, DataSource dataSource, int mode)
		{
			if (host == null)
			{
				lock (typeof(AppConstants))
				{
					if (host == null)
					{
						host = new RequestHost(name, path);
					}
				}
			}
			this.dataSource = dataSource;
			this.mode = mode;
			this.f = this.r();
		}

		/// <summary>The host's folder, "" before a host is made (NullMarker.s: 090's BusContextBase.GetHostInfo).</summary>
		public static string GetHostInfo() { return host == null ? "" : host.GetApplicationName(); }

		public ConnectionProperties G() { return this.f; }

		public ConnectionProperties r() { return host.CreateRequest(null, null, null, this.dataSource, this.mode); }
	}

	/// <summary>The listener of a try keyword's blocks, as ItemCollector.HandleItem calls it: BeginRun once before the first item
	/// of a run, OnUntakenItem with each item that neither the list nor the sink takes.</summary>
	internal interface TryBlockListener
	{
		void BeginRun(RequestContext context);

		void OnUntakenItem(RequestContext context, AttributeItem item);
	}
}
