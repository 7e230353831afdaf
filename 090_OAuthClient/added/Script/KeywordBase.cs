namespace OAuthClient
{
	/// <summary>
	/// A keyword of a script, made from its element by ContextRegistry: it runs in an execution context (nyp) and
	/// writes its code (nyI). Keywords name the two under their own names (Run/Emit, Execute/Generate,
	/// Authorize/WriteCode, Execute/Write, ...); the callers' names below lead to the same two.
	/// </summary>
	internal interface KeywordBase
	{
		void nyp(ExecutionContext2 context);

		void nyI(CodeBuilderBase builder);

		void Execute(ExecutionContext2 context) { this.nyp(context); }

		void Authorize(ExecutionContext2 context) { this.nyp(context); }

		void Generate(CodeBuilderBase builder) { this.nyI(builder); }

		void WriteCode(CodeBuilderBase builder) { this.nyI(builder); }

		void Write(CodeBuilderBase builder) { this.nyI(builder); }
	}

	/// <summary>A script that can be run: its root block (nyA) and its run in a context (nww).</summary>
	internal interface IScriptHandler
	{
		RootDirective nyA();

		void nww(ExecutionContext2 context);
	}
}
