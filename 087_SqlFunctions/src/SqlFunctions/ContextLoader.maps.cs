namespace SqlFunctions
{
	/// <summary>A loaded script or template: its root block and its run for a request, under the names that its callers
	/// and ResourceRedirect use (GetResource, Apply). ScriptRunner and RichTemplate hold the same two members under
	/// their own names (GetRoot/Execute, GetRenderer/Render) and map them in one line each.</summary>
	internal partial interface ContextLoader
	{
		ScriptBlock GetResource();

		void Apply(RequestContext context);
	}

	internal sealed partial class ScriptRunner
	{
		public ScriptBlock GetResource() { return this.GetRoot(); }

		public void Apply(RequestContext context) { this.Execute(context); }
	}

	internal sealed partial class RichTemplate
	{
		public ScriptBlock GetResource() { return this.GetRenderer(); }

		public void Apply(RequestContext context) { this.Render(context); }
	}

	/// <summary>ScriptRunner's names, which callers also call on loaders of any kind.</summary>
	internal static class ContextLoaderNames
	{
		public static ScriptBlock GetRoot(this ContextLoader loader) { return loader.GetResource(); }

		public static void Execute(this ContextLoader loader, RequestContext context) { loader.Apply(context); }
	}
}
