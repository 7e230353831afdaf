using System.IO;
using MelmeTro;

namespace OAuthClient
{
	// The set keywords that ContextRegistry builds and that no part of 090 holds, following their twins of 087
	// (src/SqlFunctions/symbols.SetNode.cs and symbols.SetContextNode.cs), which 087's KeywordFactory tests in the
	// same places: set (ScriptValueBlock) and setc (SetcKeyword).

	/// <summary>
	/// Sets an attribute (mirorel:set attr="name" value="..." or item="..."): of the named item (item="...", or the
	/// "item." part of attr) or else the current output item; without a value, the text that its children print is
	/// the value. ns="xmlns:p=uri" declares a namespace of the item, copyfrom="item" merges another item into it.
	/// </summary>
	internal class ScriptValueBlock : KeywordBase
	{
		internal static KeywordInfo F = new KeywordInfo("set", "mirorel:set", "api:set", "arc:set", System.Array.Empty<string>());
		private string keywordName;
		private ValueExpression attrExpression;
		private ValueExpression copyFromExpression;
		private ValueExpression itemExpression;
		private ValueExpression namespaceExpression;
		protected internal ElementNode Element;
		protected internal string ValueText;

		public ScriptValueBlock(ElementNode node)
		{
			this.Element = node;
			this.keywordName = F.r(node);
			string item = null;
			string attr = null;
			string value = null;
			string ns = null;
			string copyFrom = null;
			AttributeEnumerator attributes = this.Element.jpm.j();
			while (attributes.nwb())
			{
				ScriptAttribute attribute = (ScriptAttribute)attributes.nwm();
				string name = attribute.GetLocalName();
				string text = attribute.GetValue();
				if (name.Equals("item"))
				{
					item = text;
				}
				else if (name.Equals("attr"))
				{
					attr = text;
				}
				else if (name.Equals("value"))
				{
					value = text;
				}
				else if (name.Equals("ns"))
				{
					ns = text;
				}
				else if (name.Equals("copyfrom"))
				{
					copyFrom = text;
				}
				else
				{
					throw new ScriptException(this.GetName(), "Unknown attribute \"" + name + "\".", this.Element);
				}
			}
			this.Initialize(item, attr, value, ns, copyFrom);
		}

		/// <summary>A set of the given parts without an element (the lines of a setm).</summary>
		public ScriptValueBlock(string name, string item, string attr, string value, string ns, string copyFrom)
		{
			this.keywordName = name;
			this.Initialize(item, attr, value, ns, copyFrom);
		}

		private void Initialize(string item, string attr, string value, string ns, string copyFrom)
		{
			if (item != null)
			{
				this.itemExpression = new ValueExpression(item, this.Element);
			}
			if (attr != null)
			{
				this.attrExpression = new ValueExpression(attr, this.Element);
			}
			this.ValueText = value;
			if (ns != null)
			{
				this.namespaceExpression = new ValueExpression(ns, this.Element);
			}
			if (copyFrom != null)
			{
				this.copyFromExpression = new ValueExpression(copyFrom, this.Element);
			}
			if (this.attrExpression == null && this.itemExpression == null)
			{
				throw new ScriptException(this.GetName(), "The 'attr' or the 'item' parameter  must be specified.", this.Element);
			}
			if (this.copyFromExpression != null && this.attrExpression != null)
			{
				throw new ScriptException(this.GetName(), "You cannot copy an item into an attribute.", this.Element);
			}
		}

		public virtual string GetName()
		{
			return this.keywordName;
		}

		public void nyp(ExecutionContext2 context)
		{
			context.Ev(this.Element.A);
			context.Y((KeywordBase)this);
			try
			{
				this.Apply(context);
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

		internal void Apply(ExecutionContext2 context)
		{
			Item target = this.itemExpression != null ? context.B(this.itemExpression.B(context)) : context.cd();
			string attr = this.attrExpression == null ? null : this.attrExpression.B(context);
			if (attr != null)
			{
				string value = this.ResolveValue(context);
				int dot = attr.IndexOf('.');
				if (this.itemExpression != null && dot != -1)
				{
					throw new ScriptException(this.GetName(), "You can either specify an item name using the item parameter or as part of the attr not both. Item parameter specified is " + this.itemExpression.B(context) + " and attr parameter specified is " + attr + ".", this.Element);
				}
				if (dot != -1)
				{
					context.B(attr.Substring(0, dot)).SetAttribute(attr.Substring(dot + 1), value);
				}
				else
				{
					target.SetAttribute(attr, value);
				}
			}
			if (this.namespaceExpression != null)
			{
				XmlnsDeclaration declaration = new XmlnsDeclaration(this.namespaceExpression.B(context));
				if (declaration.Prefix != null && declaration.NamespaceUri != null)
				{
					target.SetMetadata(declaration.Prefix, declaration.NamespaceUri);
				}
			}
			if (this.copyFromExpression != null)
			{
				Item source = context.q(this.copyFromExpression.B(context));
				if (source == null)
				{
					throw new ScriptException(this.GetName(), "The item " + this.copyFromExpression.B(context) + " does not exist.", this.Element);
				}
				target.MergeFrom(source, true);
			}
		}

		/// <summary>The value: the value attribute with its [..] parts, or else the text that the children print.</summary>
		protected internal virtual string ResolveValue(ExecutionContext2 context)
		{
			if (this.ValueText != null)
			{
				return new ValueExpression(this.ValueText, this.Element).B(context);
			}
			if (this.Element == null)
			{
				return "";
			}
			BinaryValue saved = context.cw();
			try
			{
				MemoryStream capture = new MemoryStream();
				context.EL(capture);
				AttributeEnumerator children = this.Element.E().j();
				while (children.nwb())
				{
					KeywordBase child = (KeywordBase)((ElementNode)children.nwm()).Q;
					if (child != null)
					{
						child.nyp(context);
					}
				}
				return StreamFactory.i(capture.ToArray());
			}
			finally
			{
				context.EL(saved);
			}
		}

		public void nyI(CodeBuilderBase builder)
		{
			if (builder is DefaultCodeBuilder)
			{
				this.WriteSet((DefaultCodeBuilder)builder, "MIRORELSetKeyWord");
			}
			else
			{
				builder.ThrowNotSupported(this.GetName());
			}
		}

		protected internal void WriteSet(DefaultCodeBuilder builder, string className)
		{
			if (this.Element != null)
			{
				builder.WriteSourceComment(this.Element).WriteIndent();
			}
			if (this.ValueText == null && this.Element != null)
			{
				string streamVariable = builder.DeclareVariable("");
				builder.Write("OutputStream " + streamVariable + " = null").EndStatement();
				builder.Write("try {").WriteIndent().Indent();
				builder.Write("ByteArrayOutputStream memStream = new ByteArrayOutputStream()").EndStatement();
				builder.Write(streamVariable + " = ");
				builder.WriteCurrentContext().Write(".getTemplateStream()").EndStatement();
				builder.WriteCurrentContext().Write(".setTemplateStream(memStream)").EndStatement();
				AttributeEnumerator children = this.Element.E().j();
				while (children.nwb())
				{
					KeywordBase child = (KeywordBase)((ElementNode)children.nwm()).Q;
					if (child != null)
					{
						child.nyI(builder);
					}
				}
				ParameterValue streamValue = new ParameterValue();
				streamValue.Value = "streamVal";
				builder.Write("String streamVal = Utilities.getString(memStream.toByteArray())").EndStatement();
				builder.Write("MIRORELSetcKeyWord").Write(".Exec(");
				builder.WriteConstructorCall("MIRORELSetcKeyWord", this.GetName(), this.itemExpression, this.attrExpression, streamValue, this.namespaceExpression, this.copyFromExpression).Write(", ").WriteCurrentContext().Write(")").EndStatement().Outdent();
				builder.Write("} finally {").WriteIndent().Indent().WriteCurrentContext().Write(".setTemplateStream(" + streamVariable + ")").EndStatement().Outdent();
				builder.Write("}").WriteIndent();
			}
			else if (this.ValueText != null)
			{
				builder.Write(className).Write(".Exec(");
				builder.WriteConstructorCall(className, this.GetName(), this.itemExpression, this.attrExpression, this.ValueText, this.namespaceExpression, this.copyFromExpression).Write(", ").WriteCurrentContext().Write(")").EndStatement();
			}
		}
	}

	/// <summary>Sets an attribute to the text that its children print, its value attribute aside (mirorel:setc).</summary>
	internal sealed class SetcKeyword : ScriptValueBlock
	{
		internal static KeywordInfo A = new KeywordInfo("setc", "mirorel:setc", "api:setc", "arc:setc", System.Array.Empty<string>());
		private string keywordName;

		public SetcKeyword(ElementNode node) : base(node)
		{
			this.keywordName = A.r(node);
		}

		public override string GetName()
		{
			return this.keywordName;
		}

		protected internal override string ResolveValue(ExecutionContext2 context)
		{
			if (this.ValueText == null && this.Element != null)
			{
				return this.Element.n.ToString();
			}
			return this.ValueText ?? "";
		}
	}
}

namespace OAuthClient
{
	/// <summary>
	/// Removes attributes or an item (mirorel:unset attr="name" or item="..."; 087's UnsetStatement): the attributes
	/// of the name (with its "item." part, or of the named item, or else of the current output item), or else the
	/// whole named item; ns="xmlns:p=uri" removes a namespace declaration of the item.
	/// </summary>
	internal sealed class UnsetKeyword : KeywordBase
	{
		internal static KeywordInfo H = new KeywordInfo("unset", "mirorel:unset", "api:unset", "arc:unset", System.Array.Empty<string>());
		private string name;
		private ValueExpression itemExpression;
		private ValueExpression attrExpression;
		private ValueExpression namespaceExpression;
		private ElementNode node;

		public UnsetKeyword(ElementNode element)
		{
			this.node = element;
			this.name = H.r(element);
			AttributeEnumerator attributes = this.node.jpm.j();
			while (attributes.nwb())
			{
				ScriptAttribute attribute = (ScriptAttribute)attributes.nwm();
				string attrName = attribute.GetLocalName();
				string attrValue = attribute.GetValue();
				if (StringHelper.i(attrName, "item"))
				{
					this.itemExpression = new ValueExpression(attrValue, this.node);
				}
				else if (StringHelper.i(attrName, "attr"))
				{
					this.attrExpression = new ValueExpression(attrValue, this.node);
				}
				else if (StringHelper.i(attrName, "ns"))
				{
					this.namespaceExpression = new ValueExpression(attrValue, this.node);
				}
				else
				{
					throw new ScriptException(this.GetName(), "Unknown attribute \"" + attrName + "\".", this.node);
				}
			}
		}

		public string GetName()
		{
			return this.name;
		}

		public void nyp(ExecutionContext2 context)
		{
			context.Ev(this.node.A);
			context.Y((KeywordBase)this);
			try
			{
				this.Delete(context);
			}
			catch (MelmeTro.MIRORELException ex)
			{
				context.c((KeywordBase)this, ex);
				throw;
			}
			finally
			{
				context.W(this);
			}
		}

		private void Delete(ExecutionContext2 context)
		{
			Item item = this.itemExpression != null ? context.q(this.itemExpression.B(context)) : context.cd();
			string attrName = null;
			if (this.attrExpression != null)
			{
				attrName = this.attrExpression.B(context);
				int dot = attrName.IndexOf('.');
				if (dot != -1)
				{
					item = context.q(attrName.Substring(0, dot));
					attrName = attrName.Substring(dot + 1);
				}
			}
			if (this.namespaceExpression != null && item != null)
			{
				XmlnsDeclaration declaration = new XmlnsDeclaration(this.namespaceExpression.B(context));
				if (declaration.Prefix != null)
				{
					item.RemoveMetadata(declaration.Prefix, declaration.NamespaceUri);
				}
			}
			if (item == null)
			{
				return;
			}
			if (attrName != null)
			{
				item.RemoveAttributes(attrName);
			}
			else if (this.itemExpression != null)
			{
				string itemName = this.itemExpression.B(context);
				if (itemName.StartsWith("_"))
				{
					throw new ScriptException(this.GetName(), "You cannot delete an item whose name start with _ :" + itemName, this.node);
				}
				context.V().Remove(itemName);
				item.Name = "";
			}
		}

		public void nyI(CodeBuilderBase builder)
		{
			if (!(builder is DefaultCodeBuilder))
			{
				builder.ThrowNotSupported(this.GetName());
				return;
			}
			DefaultCodeBuilder writer = (DefaultCodeBuilder)builder;
			if (this.node != null)
			{
				writer.WriteSourceComment(this.node).WriteIndent();
			}
			writer.Write("MIRORELUnsetKeyWord.Exec(");
			writer.WriteConstructorCall("MIRORELUnsetKeyWord", this.GetName(), this.itemExpression, this.attrExpression, this.namespaceExpression).Write(", ");
			writer.WriteCurrentContext().Write(")").EndStatement();
		}
	}

	/// <summary>Stops the script with an error (mirorel:throw code="..." desc="..." details="..."; 087's ThrowStatement).</summary>
	internal sealed class ThrowKeyword : KeywordBase
	{
		internal static KeywordInfo O = new KeywordInfo("throw", "mirorel:throw", "api:throw", "arc:throw", System.Array.Empty<string>());
		private string name;
		private ValueExpression codeExpression;
		private ValueExpression detailsExpression;
		private ValueExpression descriptionExpression;
		private ElementNode node;

		public ThrowKeyword(ElementNode element)
		{
			this.node = element;
			this.name = O.r(element);
			AttributeEnumerator attributes = this.node.jpm.j();
			while (attributes.nwb())
			{
				ScriptAttribute attribute = (ScriptAttribute)attributes.nwm();
				string attrName = attribute.GetLocalName();
				string attrValue = attribute.GetValue();
				if (attrName.Equals("code"))
				{
					this.codeExpression = new ValueExpression(attrValue, this.node);
				}
				else if (attrName.StartsWith("desc") || attrName.StartsWith("mes"))
				{
					this.descriptionExpression = new ValueExpression(attrValue, this.node);
				}
				else if (attrName.StartsWith("details"))
				{
					this.detailsExpression = new ValueExpression(attrValue, this.node);
				}
				else
				{
					throw new ScriptException(this.GetName(), "Unknown attribute " + attrName + ".", this.node);
				}
			}
			if (this.codeExpression == null)
			{
				throw new ScriptException(this.GetName(), "Attribute code must be specified.", this.node);
			}
			this.descriptionExpression = this.descriptionExpression ?? new ValueExpression("", this.node);
			this.detailsExpression = this.detailsExpression ?? new ValueExpression("", this.node);
		}

		public string GetName()
		{
			return this.name;
		}

		public void nyp(ExecutionContext2 context)
		{
			context.Ev(this.node.A);
			context.Y((KeywordBase)this);
			try
			{
				ScriptException error = new ScriptException(this.codeExpression.B(context), this.descriptionExpression.B(context), this.node);
				error.SetDetails(this.detailsExpression.B(context));
				throw error;
			}
			catch (MelmeTro.MIRORELException ex)
			{
				context.c((KeywordBase)this, ex);
				throw;
			}
			finally
			{
				context.W(this);
			}
		}

		public void nyI(CodeBuilderBase builder)
		{
			if (!(builder is DefaultCodeBuilder))
			{
				builder.ThrowNotSupported(this.GetName());
				return;
			}
			DefaultCodeBuilder writer = (DefaultCodeBuilder)builder;
			if (this.node != null)
			{
				writer.WriteSourceComment(this.node).WriteIndent();
			}
			writer.Write("MIRORELThrowKeyWord.Exec(");
			writer.WriteConstructorCall("MIRORELThrowKeyWord", this.GetName(), this.codeExpression, this.descriptionExpression, this.detailsExpression).Write(", ");
			writer.WriteCurrentContext().Write(")").EndStatement();
		}
	}
}

namespace OAuthClient
{
	/// <summary>
	/// Several sets at once (mirorel:setm item="..." ns="..."; 087's SetStatement): each line of its text is
	/// name = value, the value bare, in double quotes or between triple quotes over several lines.
	/// </summary>
	internal sealed class SetmKeyword : KeywordBase
	{
		internal static KeywordInfo jup = new KeywordInfo("setm", "mirorel:setm", "api:setm", "arc:setm", System.Array.Empty<string>());
		private string name;
		private string itemName;
		private string namespaceName;
		private string code;
		private ElementNode node;

		public SetmKeyword(ElementNode element)
		{
			this.node = element;
			this.name = jup.r(element);
			this.code = element.n.ToString();
			AttributeEnumerator attributes = this.node.jpm.j();
			while (attributes.nwb())
			{
				ScriptAttribute attribute = (ScriptAttribute)attributes.nwm();
				string attrName = attribute.GetLocalName();
				if (attrName.Equals("item"))
				{
					this.itemName = attribute.GetValue();
				}
				else if (attrName.Equals("ns"))
				{
					this.namespaceName = attribute.GetValue();
				}
				else
				{
					throw new ScriptException(this.GetName(), "Unknown attribute \"" + attrName + "\".", this.node);
				}
			}
		}

		public string GetName()
		{
			return this.name;
		}

		public void nyp(ExecutionContext2 context)
		{
			context.Ev(this.node.A);
			context.Y((KeywordBase)this);
			try
			{
				System.Collections.Generic.List<ScriptValueBlock> sets = this.ParseSets();
				try
				{
					foreach (ScriptValueBlock set in sets)
					{
						set.Apply(context);
					}
				}
				catch (MelmeTro.MIRORELException ex)
				{
					throw new ScriptException(this.GetName(), "Failed to execute set code: \"" + this.code + "\". Error: " + ex.GetMessage(), this.node);
				}
			}
			catch (MelmeTro.MIRORELException ex)
			{
				context.c((KeywordBase)this, ex);
				throw;
			}
			finally
			{
				context.W(this);
			}
		}

		private System.Collections.Generic.List<ScriptValueBlock> ParseSets()
		{
			System.Collections.Generic.List<ScriptValueBlock> result = new System.Collections.Generic.List<ScriptValueBlock>();
			string separator = "\n";
			string[] lines = this.code.Split(separator);
			for (int i = 0; i < lines.Length; i++)
			{
				string line = lines[i];
				if (string.IsNullOrWhiteSpace(line))
				{
					continue;
				}
				int equals = line.IndexOf('=');
				if (equals <= 0)
				{
					throw new ScriptException(this.GetName(), "Invalid set code: \"" + line + "\".", this.node);
				}
				string key = line.Substring(0, equals).Trim();
				string value = line.Substring(equals + 1).Trim();
				if (value.StartsWith("'''"))
				{
					value = value.Substring(3);
					while (!value.EndsWith("'''") && i < lines.Length - 1)
					{
						value = value + separator + lines[++i];
					}
					if (value.EndsWith("'''"))
					{
						value = value.Substring(0, value.Length - 3);
					}
				}
				else if (value.StartsWith("\""))
				{
					value = value.Substring(1);
					if (value.EndsWith("\""))
					{
						value = value.Substring(0, value.Length - 1);
					}
				}
				result.Add(new ScriptValueBlock(this.GetName(), this.itemName, key, value, this.namespaceName, null));
			}
			return result;
		}

		public void nyI(CodeBuilderBase builder)
		{
			builder.WriteSourceComment(this.node).WriteIndent();
			foreach (ScriptValueBlock set in this.ParseSets())
			{
				set.nyI(builder);
			}
		}
	}
}

namespace OAuthClient
{
	/// <summary>
	/// Gives an item out of the script (mirorel:push item="..." meta="..." encoding="..."; 087's PushKeyword): the
	/// named item or else the current output item goes to the context's own receiver, with the named meta item as
	/// the current meta item meanwhile. When the run keeps its items read-only, a copy of the named item is pushed and
	/// the item itself emptied.
	/// </summary>
	internal sealed class PushKeyword : KeywordBase
	{
		internal static KeywordInfo n = new KeywordInfo("push", "mirorel:push", "api:push", "arc:push", System.Array.Empty<string>());
		private string keywordName;
		private ValueExpression encoding;
		private ValueExpression description;
		private ValueExpression title;
		private ValueExpression meta;
		private ValueExpression itemName;
		private ElementNode element;

		public PushKeyword(ElementNode element)
		{
			this.element = element;
			this.keywordName = n.r(element);
			AttributeEnumerator attributes = this.element.jpm.j();
			while (attributes.nwb())
			{
				ScriptAttribute attribute = (ScriptAttribute)attributes.nwm();
				string name = attribute.GetLocalName();
				string text = attribute.GetValue();
				if (StringHelper.i(name, "item"))
				{
					this.itemName = new ValueExpression(text, this.element);
				}
				else if (StringHelper.i(name, "title"))
				{
					this.title = new ValueExpression(text, this.element);
				}
				else if (name.ToLower().StartsWith("desc"))
				{
					this.description = new ValueExpression(text, this.element);
				}
				else if (name.ToLower().StartsWith("meta"))
				{
					this.meta = new ValueExpression(text, this.element);
				}
				else if (name.ToLower().StartsWith("encod"))
				{
					this.encoding = new ValueExpression(text, this.element);
				}
				else
				{
					throw new ScriptException(this.GetKeywordName(), "Unknown attribute " + name + ".", this.element);
				}
			}
		}

		public string GetKeywordName()
		{
			return this.keywordName;
		}

		public void nyp(ExecutionContext2 context)
		{
			context.Ev(this.element.A);
			context.Y((KeywordBase)this);
			try
			{
				this.Push(context);
			}
			catch (MelmeTro.MIRORELException ex)
			{
				context.c((KeywordBase)this, ex);
				throw;
			}
			finally
			{
				context.W(this);
			}
		}

		private void Push(ExecutionContext2 context)
		{
			bool evdefen = this.encoding != null && this.encoding.B(context).ToLower().Equals("evdefen");
			Item item;
			if (this.itemName != null)
			{
				item = context.q(this.itemName.B(context));
				if (item == null)
				{
					throw new ScriptException(this.GetKeywordName(), "No such item " + this.itemName.B(context), this.element);
				}
				if (context.jrm.ReadOnly && !FeatureFlags.IsFlagSet(40) && !FeatureFlags.IsFlagSet(41))
				{
					Item copy = Item.Duplicate(item, true);
					item.RemoveAttributes("*");
					item = copy;
				}
			}
			else
			{
				item = context.cd();
			}
			if (evdefen)
			{
				item.AssignAttribute("_evdefen_description", "true");
			}
			Item metaItem = this.meta == null ? null : context.q(this.meta.B(context));
			if (metaItem != null)
			{
				context.Eu(metaItem);
			}
			try
			{
				context.EM(item);
			}
			finally
			{
				if (metaItem != null)
				{
					context.cT();
				}
			}
		}

		public void nyI(CodeBuilderBase builder)
		{
			if (!(builder is DefaultCodeBuilder))
			{
				builder.ThrowNotSupported(this.GetKeywordName());
				return;
			}
			DefaultCodeBuilder writer = (DefaultCodeBuilder)builder;
			if (this.element != null)
			{
				writer.WriteSourceComment(this.element).WriteIndent();
			}
			writer.Write("MIRORELPushKeyWord.Exec(");
			writer.WriteConstructorCall("MIRORELPushKeyWord", this.GetKeywordName(), this.itemName, this.title, this.description, this.meta, this.encoding);
			ItemList2 children = this.element.E();
			if (children.Count > 0)
			{
				writer.TruncateOutput(1).Write("/*@*/) {/*@*/").WriteIndent().Indent();
				writer.Write("/*@*/protected void execChildren/*@*//*#, delegate#*/(MIRORELIntContext ").Write(writer.DeclareContext()).Write(") throws MIRORELException {").WriteIndent().Indent();
				foreach (object child in children)
				{
					KeywordBase keyword = (KeywordBase)((ElementNode)child).Q;
					if (keyword != null)
					{
						keyword.nyI(writer);
					}
				}
				writer.Outdent().Write("}").WriteIndent();
				writer.ReleaseContext();
				writer.Outdent().Write("/*@*/}/*@*//*#)#*/");
			}
			else
			{
				writer.TruncateOutput(1).Write("/*#, null#*/)");
			}
			writer.Write(", ");
			writer.WriteCurrentContext().Write(")").EndStatement();
		}
	}
}

namespace OAuthClient
{
	/// <summary>
	/// Requires a setting (mirorel:validate item="..." attr="..." code="..." desc="...", also "assert"; 087's
	/// ValidateStatement): the item must exist and, with an attribute (its "item." part, or of the item, or else of
	/// the current input item), the attribute must hold a value that is not empty; otherwise the script stops with
	/// the code and message given, or "The ... setting is required.".
	/// </summary>
	internal sealed class ValidateKeyword : KeywordBase
	{
		internal static KeywordInfo d = new KeywordInfo("validate", "mirorel:validate", "api:validate", "arc:validate", new string[] { "assert" });
		private string name;
		private ValueExpression itemExpression;
		private ValueExpression attrExpression;
		private ValueExpression codeExpression;
		private ValueExpression messageExpression;
		private ElementNode sourceNode;

		public ValidateKeyword(ElementNode element)
		{
			this.sourceNode = element;
			this.name = d.r(element);
			AttributeEnumerator attributes = this.sourceNode.jpm.j();
			while (attributes.nwb())
			{
				ScriptAttribute attribute = (ScriptAttribute)attributes.nwm();
				string attrName = attribute.GetLocalName().ToLower();
				string attrValue = attribute.GetValue();
				if (attrName.Equals("item"))
				{
					this.itemExpression = new ValueExpression(attrValue, this.sourceNode);
				}
				else if (attrName.StartsWith("attr"))
				{
					this.attrExpression = new ValueExpression(attrValue, this.sourceNode);
				}
				else if (attrName.Equals("code"))
				{
					this.codeExpression = new ValueExpression(attrValue, this.sourceNode);
				}
				else if (attrName.StartsWith("desc") || attrName.StartsWith("mes"))
				{
					this.messageExpression = new ValueExpression(attrValue, this.sourceNode);
				}
				else
				{
					throw new ScriptException(this.GetName(), "Unknown attribute " + attrName + ".", this.sourceNode);
				}
			}
			if (this.attrExpression == null && this.itemExpression == null)
			{
				throw new ScriptException(this.GetName(), "Attribute 'item' or 'attr' must be specified for " + this.GetName() + ".", this.sourceNode);
			}
		}

		public string GetName()
		{
			return this.name;
		}

		public void nyp(ExecutionContext2 context)
		{
			context.Ev(this.sourceNode.A);
			context.Y((KeywordBase)this);
			try
			{
				this.Validate(context);
			}
			catch (MelmeTro.MIRORELException ex)
			{
				context.c((KeywordBase)this, ex);
				throw;
			}
			finally
			{
				context.W(this);
			}
		}

		private void Validate(ExecutionContext2 context)
		{
			string attrName = "";
			string itemName = "";
			Item item = null;
			if (this.itemExpression != null)
			{
				itemName = this.itemExpression.B(context);
				item = context.q(itemName);
			}
			if (this.attrExpression != null)
			{
				attrName = this.attrExpression.B(context);
				int dot = attrName.IndexOf('.');
				if (dot >= 0)
				{
					itemName = attrName.Substring(0, dot);
					item = context.q(itemName);
					attrName = attrName.Substring(dot + 1);
				}
				else if (this.itemExpression == null)
				{
					item = context.x();
				}
			}
			bool valid = item != null;
			if (valid && !ResourceHelper.IsNullOrEmpty(attrName))
			{
				valid = item.CountAttributeValues(attrName) > 0 && !ResourceHelper.IsNullOrEmpty(item.GetValue(attrName));
			}
			if (!valid)
			{
				string code = this.codeExpression != null ? this.codeExpression.B(context) : this.GetName();
				string message = this.messageExpression != null ? this.messageExpression.B(context) : "The " + (ResourceHelper.IsNullOrEmpty(attrName) ? itemName : attrName) + " setting is required.";
				throw new ScriptException(code, message, this.sourceNode);
			}
		}

		public void nyI(CodeBuilderBase builder)
		{
			if (!(builder is DefaultCodeBuilder))
			{
				builder.ThrowNotSupported(this.GetName());
				return;
			}
			DefaultCodeBuilder writer = (DefaultCodeBuilder)builder;
			if (this.sourceNode != null)
			{
				writer.WriteSourceComment(this.sourceNode).WriteIndent();
			}
			writer.Write("MIRORELValidateKeyWord.Exec(");
			writer.WriteConstructorCall("MIRORELValidateKeyWord", this.GetName(), this.itemExpression, this.attrExpression, this.codeExpression, this.messageExpression).Write(", ");
			writer.WriteCurrentContext().Write(")").EndStatement();
		}
	}
}

namespace OAuthClient
{
	/// <summary>
	/// Copies a file into the output (mirorel:includec file="..."; 087's IncludeElement): a path with "~" is resolved
	/// from the run's folder, another one from the folder of the script; without an output stream nothing is copied.
	/// </summary>
	internal sealed class IncludecKeyword : KeywordBase
	{
		internal static KeywordInfo W = new KeywordInfo("includec", "mirorel:includec", "api:includec", "arc:includec", System.Array.Empty<string>());
		private string name;
		private ElementNode element;
		private ValueExpression fileExpression;
		private string basePath;

		public IncludecKeyword(ElementNode element)
		{
			this.element = element;
			this.name = W.r(element);
			this.basePath = this.element.jps == null ? null : this.element.jps.K;
			AttributeEnumerator attributes = this.element.jpm.j();
			while (attributes.nwb())
			{
				ScriptAttribute attribute = (ScriptAttribute)attributes.nwm();
				string attrName = attribute.GetLocalName();
				if (attrName.ToLower().StartsWith("file") || attrName.ToLower().StartsWith("document"))
				{
					this.fileExpression = new ValueExpression(attribute.GetValue(), this.element);
				}
				else
				{
					throw new ScriptException(this.GetName(), "Unknown attribute " + attrName + ".", this.element);
				}
			}
		}

		public string GetName()
		{
			return this.name;
		}

		public void nyp(ExecutionContext2 context)
		{
			context.Ev(this.element.A);
			context.Y((KeywordBase)this);
			try
			{
				this.IncludeFile(context);
			}
			catch (MelmeTro.MIRORELException ex)
			{
				context.c((KeywordBase)this, ex);
				throw;
			}
			finally
			{
				context.W(this);
			}
		}

		private void IncludeFile(ExecutionContext2 context)
		{
			BinaryValue output = context.cw();
			if (output == null)
			{
				return;
			}
			string file = this.fileExpression.B(context);
			try
			{
				if (file != null && !file.Equals(""))
				{
					if (file.IndexOf('~') != -1)
					{
						file = ResourceHelper.CombinePathWithBase(context, null, file);
					}
					else if (this.basePath != null)
					{
						file = ResourceHelper.CombinePathWithBase(context, System.IO.Path.GetDirectoryName(this.basePath), file);
					}
					BinaryValue input = null;
					try
					{
						input = (BinaryValue)((MelmeTro.MIRORELFileService)new DefaultScriptLoader(context)).Open(file, "r", false);
						byte[] buffer = new byte[10240];
						int count;
						while ((count = input.Read(buffer, 0, buffer.Length)) > 0)
						{
							output.Write(buffer, 0, count);
						}
					}
					finally
					{
						if (input != null)
						{
							input.Close();
						}
					}
				}
			}
			catch (System.Exception ex)
			{
				throw new ScriptException(this.GetName(), "Could not include file " + file + ". " + ErrorCodeException.MessageOf(ex), this.element);
			}
		}

		public void nyI(CodeBuilderBase builder)
		{
			if (!(builder is DefaultCodeBuilder))
			{
				builder.ThrowNotSupported(this.GetName());
				return;
			}
			DefaultCodeBuilder writer = (DefaultCodeBuilder)builder;
			if (this.element != null)
			{
				writer.WriteSourceComment(this.element).WriteIndent();
			}
			writer.Write("MIRORELIncludecKeyWord.Exec(");
			writer.WriteConstructorCall("MIRORELIncludecKeyWord", this.GetName(), this.fileExpression, "getWorkingDirectory()").Write(", ");
			writer.WriteCurrentContext().Write(")").EndStatement();
		}
	}
}

namespace OAuthClient
{
	/// <summary>
	/// Runs another script in this run (mirorel:include file="..." resolvelocal="true" language="..."; 087's
	/// IncludeTag): the script is found as an imported compiled script, else as a local file, and loaded once per
	/// path; its root element is hung under the include element. With language="..." nothing runs: the file's text
	/// is read by ReadContent. An include deeper than 200 levels (a script that includes itself) stops the run.
	/// </summary>
	internal sealed class IncludeKeyword : KeywordBase
	{
		internal static KeywordInfo E = new KeywordInfo("include", "mirorel:include", "api:include", "arc:include", System.Array.Empty<string>());
		private string tagName;
		private ElementNode element;
		private ValueExpression fileExpression;
		private string language;
		private string baseDirectory;
		private readonly HeaderCollection cache = new HeaderCollection();

		public IncludeKeyword(ElementNode node)
		{
			this.element = node;
			this.tagName = E.r(node);
			this.baseDirectory = this.element.jps == null || this.element.jps.K == null ? null : System.IO.Path.GetDirectoryName(this.element.jps.K);
			bool resolveLocal = false;
			AttributeEnumerator attributes = this.element.jpm.j();
			while (attributes.nwb())
			{
				ScriptAttribute attribute = (ScriptAttribute)attributes.nwm();
				string name = attribute.GetLocalName();
				string value = attribute.GetValue();
				if (name.ToLower().StartsWith("file") || name.ToLower().StartsWith("document"))
				{
					this.fileExpression = new ValueExpression(value, this.element);
				}
				else if (name.StartsWith("resolvelocal"))
				{
					if (value.ToLower().Equals("true"))
					{
						resolveLocal = true;
					}
				}
				else if (name.StartsWith("language"))
				{
					this.language = value;
				}
				else
				{
					throw new ScriptException(this.GetTagName(), "Unknown attribute " + name + ".", this.element);
				}
			}
			if (this.language != null && (this.fileExpression == null || this.fileExpression.ToString().Equals("")))
			{
				throw new ScriptException(this.GetTagName(), "The file to be included must be specified when language is set.", this.element);
			}
			if (resolveLocal && this.language == null && this.fileExpression != null)
			{
				this.LoadInclude(null, this.fileExpression.ToString(), true);
			}
		}

		public string GetTagName()
		{
			return this.tagName;
		}

		public string GetLanguage()
		{
			return this.language;
		}

		public void nyp(ExecutionContext2 context)
		{
			if (this.language != null)
			{
				return;
			}
			context.Ev(this.element.A);
			context.Y((KeywordBase)this);
			try
			{
				IScriptHandler loader = this.LoadInclude(context, this.fileExpression.B(context), false);
				if (loader != null)
				{
					if (context.jrm.q.g() > 200)
					{
						throw new ScriptException(this.GetTagName(), "Unable to include file because scripts circular references.", this.element);
					}
					context.jrm.q.k(loader.nyA());
					try
					{
						loader.nww(context);
					}
					finally
					{
						context.jrm.q.t();
					}
				}
			}
			catch (MelmeTro.MIRORELException ex)
			{
				context.c((KeywordBase)this, ex);
				throw;
			}
			finally
			{
				context.W(this);
			}
		}

		/// <summary>The text of the file of a language include, read once.</summary>
		public string ReadContent()
		{
			string path = ResourceHelper.CombinePathWithBase(null, this.baseDirectory, this.fileExpression.ToString());
			if (this.cache.ContainsKey(path))
			{
				return (string)this.cache.k(path);
			}
			string content;
			try
			{
				content = ResourceHelper.GetScriptOutput(path);
			}
			catch (MelmeTro.MIRORELException ex)
			{
				throw new ScriptException(this.GetTagName(), "Unable to read the file specified in include." + ErrorCodeException.MessageOf(ex), this.element);
			}
			this.cache.t(path, content);
			return content;
		}

		private IScriptHandler LoadInclude(ExecutionContext2 context, string path, bool resolveLocal)
		{
			try
			{
				string originalPath = path;
				string cacheKey = path;
				if (this.cache.ContainsKey(cacheKey))
				{
					return (IScriptHandler)this.cache.k(cacheKey);
				}
				if (path == null || path.Equals(""))
				{
					return null;
				}
				string baseDir = this.baseDirectory;
				if (path.StartsWith("compiled://"))
				{
					path = path.Substring("compiled://".Length);
				}
				if (path.IndexOf('~') != -1)
				{
					originalPath = path = ResourceHelper.CombinePathWithBase(context, null, path);
				}
				else if (baseDir != null)
				{
					path = ResourceHelper.CombinePathWithBase(context, baseDir, path);
				}
				string fullPath = path;
				string directory = resolveLocal ? baseDir : ResourceHelper.GetDirectoryPath(path);
				IScriptHandler loader = null;
				if (FeatureFlags.IsFlagSet(1) && context != null)
				{
					loader = ResourceHelper.OpenFileItem(context, fullPath, directory);
				}
				if (loader == null && context != null)
				{
					loader = ResourceHelper.TryImportItem(context, path, this.baseDirectory, originalPath);
				}
				if (loader == null && context != null)
				{
					loader = ResourceHelper.OpenFileItem(context, fullPath, directory);
				}
				if (loader == null)
				{
					MirorelScriptRunner runner = new MirorelScriptRunner(fullPath, directory);
					runner.ParseFile();
					loader = runner;
				}
				if (loader is MirorelScriptRunner && ((MirorelScriptRunner)loader).rootElement != null)
				{
					ElementNode root = ((MirorelScriptRunner)loader).rootElement;
					this.element.x(root);
					root.H(this.element);
				}
				this.cache.t(cacheKey, loader);
				return loader;
			}
			catch (System.Exception ex)
			{
				throw new ScriptException(this.GetTagName(), "Could not include file " + path + ". " + ErrorCodeException.MessageOf(ex), this.element);
			}
		}

		public void nyI(CodeBuilderBase builder)
		{
			if (!(builder is DefaultCodeBuilder))
			{
				builder.ThrowNotSupported(this.GetTagName());
				return;
			}
			DefaultCodeBuilder writer = (DefaultCodeBuilder)builder;
			if (this.element != null)
			{
				writer.WriteSourceComment(this.element).WriteIndent();
			}
			writer.Write("MIRORELIncludeKeyWord").Write(".Exec(");
			writer.WriteConstructorCall("MIRORELIncludeKeyWord", this.GetTagName(), this.fileExpression, this.language, "getWorkingDirectory()").Write(", ");
			writer.WriteCurrentContext().Write(")").EndStatement();
		}
	}
}
