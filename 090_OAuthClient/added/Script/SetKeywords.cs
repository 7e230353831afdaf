using System.IO;
using MelmeTro;

namespace OAuthClient
{
	// The set keywords that ContextRegistry builds and that no part of 090 holds, written after their twins of 087
	// (src/SqlFunctions/symbols.SetNode.cs and symbols.SetContextNode.cs), which 087's KeywordFactory tests in the
	// same places: set (ScriptValueBlock) and setc (bQC).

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

		private void Apply(ExecutionContext2 context)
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
	internal sealed class bQC : ScriptValueBlock
	{
		internal static KeywordInfo A = new KeywordInfo("setc", "mirorel:setc", "api:setc", "arc:setc", System.Array.Empty<string>());
		private string keywordName;

		public bQC(ElementNode node) : base(node)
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
	internal sealed class bXy : KeywordBase
	{
		internal static KeywordInfo H = new KeywordInfo("unset", "mirorel:unset", "api:unset", "arc:unset", System.Array.Empty<string>());
		private string name;
		private ValueExpression itemExpression;
		private ValueExpression attrExpression;
		private ValueExpression namespaceExpression;
		private ElementNode node;

		public bXy(ElementNode element)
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
	internal sealed class bQr : KeywordBase
	{
		internal static KeywordInfo O = new KeywordInfo("throw", "mirorel:throw", "api:throw", "arc:throw", System.Array.Empty<string>());
		private string name;
		private ValueExpression codeExpression;
		private ValueExpression detailsExpression;
		private ValueExpression descriptionExpression;
		private ElementNode node;

		public bQr(ElementNode element)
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
