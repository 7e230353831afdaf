using System.IO;
using MelmeTro;

namespace OAuthClient
{
	// The keywords that ContextRegistry builds and that no part holds, made like their
	// sibling keywords (FinallyElement, FirstElement, IfElement, CaseKeyword, MatchKeyword): each takes its element,
	// runs its children in the context (context.Ev/Y/W and context.c on an error, as the siblings do) and writes
	// its code as FinallyElement does.

	/// <summary>A keyword told of each child element as ContextRegistry builds it (IfElement, MatchKeyword, CallKeyword, RestrictKeyword).</summary>
	internal interface IExecutable
	{
		void nyz(ElementNode child);
	}

	internal partial class IfElement { void IExecutable.nyz(ElementNode child) { this.SetElse(child); } }
	internal sealed partial class MatchKeyword { void IExecutable.nyz(ElementNode child) { this.AttachFallback(child); } }

	/// <summary>The children of a block keyword, run in order and written in order.</summary>
	internal abstract class BlockKeyword : KeywordBase
	{
		protected string name;
		protected ElementNode node;

		protected BlockKeyword(ElementNode element, KeywordInfo info)
		{
			this.node = element;
			this.name = info.r(element);
		}

		public string GetName()
		{
			return this.name;
		}

		protected void RunChildren(ExecutionContext2 context)
		{
			AttributeEnumerator children = this.node.E().j();
			while (children.nwb())
			{
				KeywordBase child = (KeywordBase)((ElementNode)children.nwm()).Q;
				if (child != null)
				{
					child.Execute(context);
				}
			}
		}

		public virtual void Execute(ExecutionContext2 context)
		{
			context.Ev(this.node.A);
			context.Y((KeywordBase)this);
			try
			{
				this.Run(context);
			}
			catch (MIRORELException ex)
			{
				context.c((KeywordBase)this, ex);
				throw;
			}
			finally
			{
				context.W(this);
			}
		}

		protected virtual void Run(ExecutionContext2 context)
		{
			this.RunChildren(context);
		}

		public void Write(CodeBuilderBase builder)
		{
			if (!(builder is DefaultCodeBuilder))
			{
				builder.ThrowNotSupported(this.GetName());
				return;
			}
			((DefaultCodeBuilder)builder).WriteComment(this.GetName()).WriteIndent();
			AttributeEnumerator children = this.node.E().j();
			while (children.nwb())
			{
				KeywordBase child = (KeywordBase)((ElementNode)children.nwm()).Q;
				if (child != null)
				{
					child.Write(builder);
				}
			}
		}

		void KeywordBase.nyp(ExecutionContext2 context) { this.Execute(context); }

		void KeywordBase.nyI(CodeBuilderBase builder) { this.Write(builder); }
	}

	/// <summary>
	/// The root of a script (mirorel:script, the element the runner wraps the script text in): runs its children;
	/// its cache child (H) and its info (g, made by its info child) describe the script's results.
	/// </summary>
	internal sealed class RootDirective : BlockKeyword, IExecutable
	{
		internal static KeywordInfo jtv = new KeywordInfo("script", "mirorel:script", "api:script", "arc:script", System.Array.Empty<string>());
		private CacheElement cache;
		private AttributeRules info;

		public RootDirective(ElementNode element) : base(element, jtv)
		{
		}

		public void nyz(ElementNode child)
		{
			if (child.Q is CacheElement)
			{
				this.cache = (CacheElement)child.Q;
			}
			else if (child.Q is AttributeRules)
			{
				this.info = (AttributeRules)child.Q;
			}
		}

		private string directory;
		private string location;

		/// <summary>The folder of the script (FileInclude.ApplyLocation).</summary>
		public void k(string directory)
		{
			this.directory = directory;
		}

		/// <summary>The path of the script; its cache child reads its source from it.</summary>
		public void c(string location)
		{
			this.location = location;
			if (this.cache != null)
			{
				this.cache.SetSourceUrl(location);
			}
		}

		/// <summary>The cache child of the script, null if it has none.</summary>
		public CacheElement H()
		{
			return this.cache;
		}

		/// <summary>The info of the script, null if it has no info child.</summary>
		public CacheInfo g()
		{
			if (this.info == null && this.node.l() == 1 && this.node.l(0).Q is RootDirective)
			{
				return ((RootDirective)this.node.l(0).Q).g();
			}
			if (this.info == null)
			{
				return null;
			}
			CacheInfo described = this.info.GetInfo();
			if (string.IsNullOrEmpty(described.jrb))
			{
				// Without methods of its own, the info lists those of the scripts inside (087's ScriptBlock.GetInfo).
				System.Collections.Generic.List<string> methods = new System.Collections.Generic.List<string>();
				foreach (ElementNode child in this.node.E())
				{
					foreach (ScriptAttribute attribute in child.Q is RootDirective ? child.jpm : new ItemList2())
					{
						if (attribute.GetLocalName().ToLower() == "method" && attribute.GetValue().Length > 0)
						{
							methods.Add(attribute.GetValue().ToLower());
						}
					}
				}
				described.jrb = string.Join(", ", methods);
			}
			return described;
		}
	}

	/// <summary>
	/// The info block of a script (mirorel:info): it describes the script and runs nothing; the runner prints none
	/// of its text (MirorelScriptRunner.CloseEmptyElement).
	/// </summary>
	internal sealed class AttributeRules : BlockKeyword
	{
		internal static KeywordInfo C = new KeywordInfo("info", "mirorel:info", "api:info", "arc:info", System.Array.Empty<string>());
		private CacheInfo info;

		public AttributeRules(ElementNode element) : base(element, C)
		{
			// The script it describes is built first, so that it hears of its info (087's InfoCommand).
			ContextRegistry.E(element.H());
		}

		public CacheInfo GetInfo()
		{
			if (this.info == null)
			{
				this.info = new CacheInfo(this.node, this.name);
			}
			return this.info;
		}

		protected override void Run(ExecutionContext2 context)
		{
		}
	}

	/// <summary>The else branch of an if, a call, a restrict or a match: its parent detaches it and runs it when its own condition fails.</summary>
	internal sealed class ElseKeyword : BlockKeyword
	{
		internal static KeywordInfo O = new KeywordInfo("else", "mirorel:else", "api:else", "arc:else", System.Array.Empty<string>());

		public ElseKeyword(ElementNode element) : base(element, O)
		{
			if (element.jpm != null && element.jpm.D() != 0)
			{
				throw new ScriptException(this.GetName(), this.GetName() + " should not have any attributes.", this.node);
			}
		}
	}

	/// <summary>
	/// The select of a value (mirorel:select value="..." or attr="item.name", also "switch"; 087's SelectBlock): every
	/// case child (CaseKeyword) that matches the value runs; when none matched, the default child (DefaultKeyword), which the
	/// select takes out of its children as it is built, runs. A break inside ends the select.
	/// </summary>
	internal sealed class ScopeRules : BlockKeyword, IExecutable
	{
		internal static KeywordInfo U = new KeywordInfo("select", "mirorel:select", "api:select", "arc:select", new string[] { "switch" });
		private ValueExpression valueExpression;
		private ValueExpression attrExpression;
		private DefaultKeyword defaultBlock;

		public ScopeRules(ElementNode element) : base(element, U)
		{
			AttributeEnumerator attributes = this.node.jpm.j();
			while (attributes.nwb())
			{
				ScriptAttribute attribute = (ScriptAttribute)attributes.nwm();
				if (StringHelper.i(attribute.GetLocalName(), "value"))
				{
					this.valueExpression = new ValueExpression(attribute.GetValue(), this.node);
				}
				else if (StringHelper.i(attribute.GetLocalName(), "attr"))
				{
					this.attrExpression = new ValueExpression(attribute.GetValue(), this.node);
				}
				else
				{
					throw new ScriptException(this.GetName(), "Unknown attribute " + attribute.GetLocalName() + ".", this.node);
				}
			}
			if (this.valueExpression == null && this.attrExpression == null)
			{
				throw new ScriptException(this.GetName(), "The parameter value OR attr must be specified for " + this.GetName() + ".", this.node);
			}
			if (this.valueExpression != null && this.attrExpression != null)
			{
				throw new ScriptException(this.GetName(), "Both value OR attr cannot be specified for " + this.GetName() + ".", this.node);
			}
		}

		/// <summary>Takes the default child out of the children.</summary>
		public void nyz(ElementNode child)
		{
			if (child.Q is DefaultKeyword)
			{
				this.node.j(child);
				this.defaultBlock = (DefaultKeyword)child.Q;
			}
		}

		private string Selection(ExecutionContext2 context)
		{
			if (this.valueExpression != null)
			{
				return this.valueExpression.B(context);
			}
			string attr = this.attrExpression.B(context);
			int dot = attr.IndexOf('.');
			if (dot != -1)
			{
				return context.B(attr.Substring(0, dot)).GetValue(attr.Substring(dot + 1));
			}
			return context.x().GetValue(attr);
		}

		protected override void Run(ExecutionContext2 context)
		{
			bool matched = false;
			try
			{
				string value = this.Selection(context);
				if (value != null)
				{
					AttributeEnumerator children = this.node.E().j();
					while (children.nwb())
					{
						object child = ((ElementNode)children.nwm()).Q;
						if (child is CaseKeyword && ((CaseKeyword)child).Matches(value, context))
						{
							matched = true;
							try
							{
								((KeywordBase)child).Execute(context);
							}
							catch (BreakException)
							{
							}
						}
					}
				}
				if (!matched && this.defaultBlock != null)
				{
					this.defaultBlock.Execute(context);
				}
			}
			catch (BreakException2)
			{
			}
		}
	}

	/// <summary>The default branch of a select (mirorel:default; 087's DefaultBlock): it runs its children when no case of the select matched.</summary>
	internal sealed class DefaultKeyword : BlockKeyword
	{
		internal static KeywordInfo w = new KeywordInfo("default", "mirorel:default", "api:default", "arc:default", System.Array.Empty<string>());

		public DefaultKeyword(ElementNode element) : base(element, w)
		{
			ContextRegistry.E(element.H());
			if (!ScopeRules.U.Matches(element.H().c()))
			{
				throw new ScriptException(this.GetName(), this.GetName() + " cannot be a child of " + element.H().r() + ".", element);
			}
		}
	}

	/// <summary>
	/// The try block (mirorel:try; ContextRegistry tests it where 087's KeywordFactory tests TryStatement, and the
	/// catch and finally keywords accept it as their parent): its children run; an error goes to its catch children
	/// (CatchNode) in order until one catches it, else it goes on; its finally child runs in any case. The catch and
	/// finally children are taken out of its children as it is built.
	/// </summary>
	internal sealed class ForEachElement : BlockKeyword, IExecutable
	{
		internal static KeywordInfo H = new KeywordInfo("try", "mirorel:try", "api:try", "arc:try", System.Array.Empty<string>());
		private readonly System.Collections.Generic.List<CatchNode> handlers = new System.Collections.Generic.List<CatchNode>();
		private FinallyElement finallyElement;

		public ForEachElement(ElementNode element) : base(element, H)
		{
			if (element.jpm != null && element.jpm.D() != 0)
			{
				throw new ScriptException(this.GetName(), this.GetName() + " should not have any attributes.", this.node);
			}
		}

		public void nyz(ElementNode child)
		{
			if (child.Q is CatchNode)
			{
				this.node.j(child);
				this.handlers.Add((CatchNode)child.Q);
			}
			else if (child.Q is FinallyElement)
			{
				if (this.finallyElement != null)
				{
					throw new ScriptException(KeywordInfo.W(this.GetName(), "script"), KeywordInfo.W(this.GetName(), "finally") + " can not be repeated within a " + KeywordInfo.W(this.GetName(), "script") + " section.", this.node);
				}
				this.finallyElement = (FinallyElement)child.Q;
				this.node.j(child);
			}
		}

		protected override void Run(ExecutionContext2 context)
		{
			try
			{
				this.RunChildren(context);
			}
			catch (MIRORELException ex)
			{
				this.Handle(ex, context);
			}
			catch (System.Exception ex)
			{
				this.Handle(new MIRORELException("system", ErrorCodeException.MessageOf(ex)), context);
			}
			finally
			{
				if (this.finallyElement != null)
				{
					this.finallyElement.Execute(context);
				}
			}
		}

		private void Handle(MIRORELException error, ExecutionContext2 context)
		{
			foreach (CatchNode handler in this.handlers)
			{
				handler.SetPendingException(error);
				handler.Execute(context);
				if (handler.IsCaught())
				{
					return;
				}
			}
			throw error;
		}
	}

	/// <summary>
	/// A loop over the attributes of an item (mirorel:enum item="..."; the current input without it): each attribute
	/// runs the children with an input item whose _attr and _value hold its name and value; continue and break as
	/// in foreach, and a finally child runs after the loop.
	/// </summary>
	internal sealed class EnumElement : BlockKeyword, IExecutable
	{
		internal static KeywordInfo t = new KeywordInfo("enum", "mirorel:enum", "api:enum", "arc:enum", System.Array.Empty<string>());
		private ValueExpression itemExpression;
		private FinallyElement finallyBlock;

		public EnumElement(ElementNode element) : base(element, t)
		{
			AttributeEnumerator attributes = this.node.jpm.j();
			while (attributes.nwb())
			{
				ScriptAttribute attribute = (ScriptAttribute)attributes.nwm();
				if (StringHelper.i(attribute.GetLocalName(), "item"))
				{
					this.itemExpression = new ValueExpression(attribute.GetValue(), this.node);
				}
				else
				{
					throw new ScriptException(this.GetName(), "Unknown attribute " + attribute.GetLocalName() + ".", this.node);
				}
			}
		}

		public void nyz(ElementNode child)
		{
			if (child.Q is FinallyElement)
			{
				this.node.j(child);
				this.finallyBlock = (FinallyElement)child.Q;
			}
		}

		protected override void Run(ExecutionContext2 context)
		{
			Item item = this.itemExpression != null ? context.ER(this.itemExpression.B(context)) : context.x();
			try
			{
				if (item == null)
				{
					return;
				}
				foreach (string attrName in item.GetValues())
				{
					Item current = new Item(attrName);
					current.SetAttribute("_attr", attrName);
					current.SetAttribute("_value", item.GetValue(attrName));
					context.ET(current);
					try
					{
						this.RunChildren(context);
					}
					catch (BreakException)
					{
					}
					catch (BreakException2)
					{
						break;
					}
					finally
					{
						context.cn();
					}
				}
			}
			finally
			{
				if (this.finallyBlock != null)
				{
					this.finallyBlock.Execute(context);
				}
			}
		}
	}

	/// <summary>
	/// The text of a script (mirorel:print, made by the runner for the text between elements, which a adds to): its
	/// [..] parts are read from the context and the text goes to the writer that the runner gives under the name
	/// of the keyword (no writer, no output).
	/// </summary>
	internal sealed class PrintElement : BlockKeyword
	{
		internal static KeywordInfo V = new KeywordInfo("print", "mirorel:print", "api:print", "arc:print", System.Array.Empty<string>());

		public PrintElement(ElementNode element) : base(element, V)
		{
		}

		/// <summary>Adds text to print.</summary>
		public void a(string text)
		{
			this.node.n.nwd(text);
		}

		protected override void Run(ExecutionContext2 context)
		{
			string text = new ValueExpression(this.node.n.ToString(), this.node).B(context);
			TextWriter writer = context.EA(this.GetName()) as TextWriter;
			if (writer != null && text != null)
			{
				writer.Write(text);
			}
		}
	}
}
