namespace OAuthClient
{
	// The keywords, receivers and parse handlers name the members of KeywordBase (nyp, nyI), ICompilable (fz),
	// ScriptParserBase and IScriptHandler under their own names: one line a member leads each name to its own.

	internal sealed partial class CatchNode { void KeywordBase.nyp(ExecutionContext2 context) { this.Execute(context); } void KeywordBase.nyI(CodeBuilderBase builder) { this.Generate(builder); } }
	internal sealed partial class ContinueNode { void KeywordBase.nyp(ExecutionContext2 context) { this.Execute(context); } void KeywordBase.nyI(CodeBuilderBase builder) { this.Generate(builder); } }
	internal sealed partial class CacheElement { void KeywordBase.nyp(ExecutionContext2 context) { this.Execute(context); } void KeywordBase.nyI(CodeBuilderBase builder) { this.Accept(builder); } }
	internal sealed partial class CaseKeyword { void KeywordBase.nyp(ExecutionContext2 context) { this.Run(context); } void KeywordBase.nyI(CodeBuilderBase builder) { this.Emit(builder); } }
	internal sealed partial class MatchKeyword { void KeywordBase.nyp(ExecutionContext2 context) { this.Accept(context); } void KeywordBase.nyI(CodeBuilderBase builder) { this.Emit(builder); } }
	internal sealed partial class ExecLastKeyword { public void nyp(ExecutionContext2 context) { this.Accept(context); } public void nyI(CodeBuilderBase builder) { this.Emit(builder); } }
	internal sealed partial class FinallyElement { void KeywordBase.nyp(ExecutionContext2 context) { this.Execute(context); } void KeywordBase.nyI(CodeBuilderBase builder) { this.Write(builder); } }
	internal sealed partial class FirstElement { void KeywordBase.nyp(ExecutionContext2 context) { this.Execute(context); } void KeywordBase.nyI(CodeBuilderBase builder) { this.Write(builder); } }
	internal partial class IfElement { void KeywordBase.nyp(ExecutionContext2 context) { this.Execute(context); } void KeywordBase.nyI(CodeBuilderBase builder) { this.Write(builder); } }
	internal sealed partial class ImportElement { void KeywordBase.nyp(ExecutionContext2 context) { this.Execute(context); } void KeywordBase.nyI(CodeBuilderBase builder) { this.Write(builder); } }
	internal sealed partial class CallKeyword { void KeywordBase.nyp(ExecutionContext2 context) { this.Run(context); } void KeywordBase.nyI(CodeBuilderBase builder) { this.Emit(builder); } void IExecutable.nyz(ElementNode child) { this.AddChild(child); } void ICompilable.fz(ExecutionContext2 context, Item item) { this.Process(context, item); } }
	internal sealed partial class MapKeyword { void KeywordBase.nyp(ExecutionContext2 context) { this.Accept(context); } void KeywordBase.nyI(CodeBuilderBase builder) { this.Emit(builder); } }
	internal sealed partial class RestrictKeyword { void KeywordBase.nyp(ExecutionContext2 context) { this.Authorize(context); } void KeywordBase.nyI(CodeBuilderBase builder) { this.WriteCode(builder); } void IExecutable.nyz(ElementNode child) { this.AddChildBlock(child); } }
	internal sealed partial class CallbackItemSink { void ICompilable.fz(ExecutionContext2 context, Item item) { this.HandleItem(context, item); } }
	internal partial class IncludeBase { void ICompilable.fz(ExecutionContext2 context, Item item) { this.Forward(context, item); } }
	internal sealed partial class ItemIterator { void ICompilable.fz(ExecutionContext2 context, Item item) { this.Deliver(context, item); } }
	internal sealed partial class OperationCall { void ICompilable.fz(ExecutionContext2 context, Item item) { this.Forward(context, item); } }
	internal sealed partial class OperationCall { void OperationHandler.Gd(ExecutionContext2 context, bool shareStreams) { this.Execute(context, shareStreams); } }
	internal partial class IncludeBase { void OperationHandler.Gd(ExecutionContext2 context, bool shareStreams) { this.Execute(context, shareStreams); } }
	internal sealed partial class CachedFeedCall { void OperationHandler.Gd(ExecutionContext2 context, bool shareStreams) { this.PlayCachedItems(context, shareStreams); } }
	internal sealed partial class FileFeedSource { void OperationHandler.Gd(ExecutionContext2 context, bool shareStreams) { this.LoadFeed(context, shareStreams); } }
	internal sealed partial class FeedDeduplicator { void ICompilable.fz(ExecutionContext2 context, Item item) { this.AddItem(context, item); } }

	internal sealed partial class MirorelScriptRunner
	{
		void ScriptParserBase.nyA(string text) { this.WriteOutput(text); }
		void ScriptParserBase.nys(string text) { this.HandleDeclaration(text); }
		void ScriptParserBase.LQ(string namespaceUri, string localName, string rawName, bool empty) { this.CloseElement(namespaceUri, localName, rawName, empty); }
		void ScriptParserBase.nyf(string text) { this.HandleWhitespace(text); }
		void ScriptParserBase.Gs(int code, string name) { this.HandleEntityRef(code, name); }
		void ScriptParserBase.Gf(string name, string[] arguments) { this.HandleDirective(name, arguments); }
		void ScriptParserBase.nyG(string text) { this.AppendText(text); }
		void ScriptParserBase.nyh(string text) { this.PrintComment(text); }
		void ScriptParserBase.nyX(string text) { this.PrintProcessingInstruction(text); }
		void ScriptParserBase.GG(string target, string data) { this.HandleAttribute(target, data); }
		void ScriptParserBase.Ln(string namespaceUri, string localName, string rawName, bool empty) { this.CloseEmptyElement(namespaceUri, localName, rawName, empty); }
		void ScriptParserBase.Gh(string prefix, string namespaceUri) { this.HandleEndAttribute(prefix, namespaceUri); }
		RootDirective IScriptHandler.nyA() { return this.GetRootBlock(); }
		void IScriptHandler.nww(ExecutionContext2 context) { this.Execute(context); }
	}
}

namespace OAuthClient
{
	// The names under which the keywords call KeywordInfo and ParameterValue.
	internal sealed partial class KeywordInfo
	{
		public string r(ElementNode node) { return this.ResolveKeyword(node); }
		public bool P(string name) { return this.Matches(name); }
		public static string W(string qualifiedName, string name) { return Qualify(qualifiedName, name); }
		public static void H(ParseContext context) { RegisterPrefixes(context); }
	}

	internal sealed partial class ParameterValue { internal string v { get { return this.Value; } } }
}

namespace OAuthClient
{
	// The keywords build their parent's keyword first under the name E (Create does nothing for a node that has one).
	internal sealed partial class ContextRegistry { public static KeywordBase E(ElementNode node) { return Create(node); } }
}

namespace OAuthClient
{
	// The feed reader reads an attribute's value under the name D.
	internal sealed partial class ScriptAttribute { internal string D { get { return this.attributeValue; } } }
}

namespace OAuthClient
{
	// The feed readers feed a FeedParser by chunks (q) and read its error code and message (S, l).
	sealed partial class FeedParser
	{
		public void q(string text) { this.Parse(text); }

		public string S() { return this.GetErrorCode(); }

		public string l() { return this.GetErrorMessage(); }
	}
}

namespace OAuthClient
{
	// ItemIterator is the iterator that ScriptContext.Iterate hands out (MIRORELIterator), under its own names; a sink
	// of its items is told of each under the name Deliver.
	internal sealed partial class ItemIterator : MelmeTro.MIRORELIterator
	{
		bool MelmeTro.MIRORELIterator.HasNext() { return this.TryWait(-1); }
		bool MelmeTro.MIRORELIterator.HasNext(int waitTimeMS) { return this.TryWait(waitTimeMS); }
		MelmeTro.MIRORELItem MelmeTro.MIRORELIterator.Next() { return this.NextItem(); }
		MelmeTro.MIRORELItem MelmeTro.MIRORELIterator.Current() { return this.PeekItem(); }
		void MelmeTro.MIRORELIterator.Push(MelmeTro.MIRORELContext ctx) { this.Read(ctx); }
		void MelmeTro.MIRORELIterator.End() { this.AbortWithError(null); }
		void MelmeTro.MIRORELIterator.End(MelmeTro.MIRORELException error) { this.AbortWithError(error); }
		MelmeTro.MIRORELItem MelmeTro.MIRORELIterator.GetStatus() { return this.ToItem(); }

		System.Collections.Generic.IEnumerator<MelmeTro.MIRORELItem> System.Collections.Generic.IEnumerable<MelmeTro.MIRORELItem>.GetEnumerator()
		{
			while (this.TryWait(-1))
			{
				yield return this.NextItem();
			}
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return ((System.Collections.Generic.IEnumerable<MelmeTro.MIRORELItem>)this).GetEnumerator();
		}
	}

	internal static class ItemSinkNames
	{
		public static void Deliver(this ICompilable sink, ExecutionContext2 source, Item item) { sink.fz(source, item); }
	}
}
