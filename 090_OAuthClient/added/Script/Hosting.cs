using System.Collections;
using MelmeTro;

namespace OAuthClient
{
	/// <summary>
	/// The web request that a script runs under when a web host runs it (087's HttpContext, given by HostLocator):
	/// the path mapping (x), the user (t) and roles (w), the request (d) and the response (r). A data driver runs
	/// under no web host: ContextProvider.S() gives null, and the keywords take their branches without a host.
	/// </summary>
	internal abstract class EngineConfig
	{
		/// <summary>The physical path of a virtual path ("~" the application's root).</summary>
		public abstract string x(string path);

		/// <summary>The authenticated user's name.</summary>
		public abstract string t();

		/// <summary>Whether the user is in the role.</summary>
		public abstract bool w(string role);

		public abstract HostRequest d();

		public abstract HostResponse r();
	}

	/// <summary>The request of a web host: method (K), a header (m), a query value (w), the URL (r), the client address (X), the path (a), the application path (J), a server variable (b).</summary>
	internal abstract class HostRequest
	{
		public abstract string K();

		public abstract string m(string header);

		public abstract string w(string name);

		public abstract string r();

		public abstract string X();

		public abstract string a();

		public abstract string J();

		public abstract string b(string name);
	}

	/// <summary>The response of a web host: x sets the status code and text.</summary>
	internal abstract class HostResponse
	{
		public abstract void x(int status, string text);
	}

	/// <summary>The web request being served (087's HostLocator.GetCurrentHost): a data driver runs under none.</summary>
	internal static class ContextProvider
	{
		public static EngineConfig S()
		{
			return null;
		}
	}

	/// <summary>
	/// The scripts that a driver embeds, by upper-case name (087's ScriptRegistry): r() is the set of the driver,
	/// null when the driver embeds none, and x(name) the text of a script, null when it is not in the set. No part
	/// holds embedded scripts of the REST driver, so its set is empty (r() gives null) and scripts come from files.
	/// </summary>
	internal sealed partial class ResourceProvider
	{
		private static ResourceProvider current;
		private readonly HeaderCollection scripts = new HeaderCollection();

		public static ResourceProvider r()
		{
			return current;
		}

		public string x(string name)
		{
			if (string.IsNullOrEmpty(name))
			{
				return null;
			}
			return (string)this.scripts.k(name.ToUpper());
		}
	}

	/// <summary>
	/// A template document (.xlsx/.xltx, template://) loaded as a script (087's RichTemplate): templates are not
	/// supported in this edition; 087's twin refuses them with the same error.
	/// </summary>
	internal sealed class RichTemplate : IScriptHandler
	{
		public RichTemplate(string name, string root)
		{
			throw new MIRORELException("mirorel:rich_template", "Not supported in this edition.");
		}

		public void H(BinaryValue template)
		{
			throw new MIRORELException("mirorel:rich_template", "Not supported in this edition.");
		}

		public void H()
		{
			throw new MIRORELException("mirorel:rich_template", "Not supported in this edition.");
		}

		public RootDirective nyA()
		{
			return null;
		}

		public void nww(ExecutionContext2 context)
		{
			throw new MIRORELException("mirorel:rich_template", "Not supported in this edition.");
		}
	}

	/// <summary>
	/// The "_mirorel" item of a run (087's MirorelItem): authuser is the web host's user, else the user that a
	/// restrict keyword authorized (y); script is the path of the script being run.
	/// </summary>
	internal sealed class SessionState : Item
	{
		private readonly ExecutionContext2 context;

		/// <summary>The user authorized by a restrict keyword.</summary>
		public string y = "";

		public SessionState(ExecutionContext2 context) : base("_mirorel")
		{
			this.context = context;
		}

		public override string ResolveValue(string name, bool inherit)
		{
			if (string.Equals(name, "authuser", System.StringComparison.OrdinalIgnoreCase))
			{
				EngineConfig host = ContextProvider.S();
				string user = host == null ? null : host.t();
				return string.IsNullOrEmpty(user) ? this.y : user;
			}
			if (name == "script")
			{
				return (string)this.context.U.a();
			}
			return base.ResolveValue(name, inherit);
		}
	}

	/// <summary>The properties of a category ("_connection") that a bus context shows to its scripts as an item (bsN).</summary>
	internal interface PropertyProvider
	{
		ArrayList GetPropertyValues(string name);

		string SetPropertyValue(string name, string value);

		string[] GetPropertyNames();

		string GetPropertyCategory();
	}

	internal static class PropertyProviderNames
	{
		/// <summary>The category, the name of the item (GetPropertyCategory).</summary>
		public static string dO(this PropertyProvider provider) { return provider.GetPropertyCategory(); }
	}

	/// <summary>The item of a property provider, named after its category: a value is the provider's first value of the name, and a value set is given to the provider.</summary>
	internal sealed class bsN : Item
	{
		private readonly PropertyProvider provider;

		public bsN(PropertyProvider provider) : base(provider.GetPropertyCategory())
		{
			this.provider = provider;
		}

		public override string ResolveValue(string name, bool inherit)
		{
			ArrayList values = this.provider.GetPropertyValues(name);
			return values == null || values.Count == 0 ? null : (string)values[0];
		}

		public override void SetAttribute(string name, string value)
		{
			this.provider.SetPropertyValue(name, value);
		}
	}
}
