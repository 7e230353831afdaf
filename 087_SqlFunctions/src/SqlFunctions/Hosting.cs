namespace SqlFunctions
{
	/// <summary>
	/// The web request that a script runs under when a web host runs it (HostLocator.GetCurrentHost, data.cs): the user
	/// (a, GetUser) and roles (O), whether the user is authenticated (V), the path mapping (j: "~" the application's root),
	/// the script items of the request (K: _httpheaders, _request, _response, _cookies, _session), the session (X), the
	/// request (F) and the response (E). A data driver runs under no web host: GetCurrentHost gives null, and the keywords
	/// take their branches without a host. 090's twin is EngineConfig (090_OAuthClient/added/Script/Hosting.cs).
	/// </summary>
	internal abstract class HttpContext
	{
		public abstract string a();

		public string GetUser() { return this.a(); }

		public abstract bool O(string role);

		public abstract bool V();

		public abstract string j(string path);

		public abstract object K(string name, RequestContext context);

		public abstract object X();

		public abstract HostRequest F();

		public abstract HostResponse E();

		/// <summary>The service that the request calls, known by the request's URL (v), whose last path step data.cs
		/// reads as the service's name.</summary>
		public ServiceInfo GetServiceInfo() { return new ServiceInfo(this.F().v()); }
	}

	/// <summary>A web service run by the host, as data.cs names it: its URL.</summary>
	internal sealed class ServiceInfo
	{
		private readonly string url;

		public ServiceInfo(string url) { this.url = url; }

		public string GetUrl() { return this.url; }
	}

	/// <summary>The request of a web host: its method (p), a header (T), a query value (G), the URL (v), the client address (q),
	/// the requested path (i) and a server variable (P).</summary>
	internal abstract class HostRequest
	{
		public abstract string p();

		public abstract string T(string header);

		public abstract string G(string name);

		public abstract string v();

		public abstract string q();

		public abstract string i();

		public abstract string P(string name);

		/// <summary>The full path of the request: the requested path (i) followed by its extra path info, from which
		/// flush_keywords' GetUserFromPath reads an "@user" step.</summary>
		public abstract string A();
	}

	/// <summary>The response of a web host: its status code and text (p sets them, d reads the code) and its end (f).</summary>
	internal abstract class HostResponse
	{
		public abstract void p(int status, string text);

		public abstract int d();

		public abstract void f();
	}
}
