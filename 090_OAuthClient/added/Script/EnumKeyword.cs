using MelmeTro;

namespace OAuthClient
{
	/// <summary>
	/// The enum loop (mirorel:enum; ContextRegistry tests it where 087's KeywordFactory tests EnumerateKeyword, and
	/// the last keyword accepts it as its parent), like its 087 twin: it runs its children once per attribute of an
	/// item (item="...", "_" for the current input; attr="prefix*" or ns="..." to choose the attributes; expand="true"
	/// to run once per value), once per value of one attribute (attr="name"), once per entry of a list
	/// (list="..." separator="...") or once per step of a range (range="1..20", "a..z"). Each run sees a loop item
	/// as its input and output, child of the enumerated item, with _attr, _value, _index, _count and _separator
	/// (empty on the first run); its first child runs before the first run and its last child after the last.
	/// </summary>
	internal sealed class EnumElementType : KeywordBase, IExecutable
	{
		internal static KeywordInfo c = new KeywordInfo("enum", "mirorel:enum", "api:enum", "arc:enum", System.Array.Empty<string>());
		private string label;
		private ValueExpression listSeparator;
		private ValueExpression attrPrefix;
		private ValueExpression recurse;
		private ValueExpression list;
		private ValueExpression range;
		private ValueExpression separator;
		private bool expand;
		private ValueExpression itemName;
		private ValueExpression ns;
		private ElementNode element;
		private FirstElement firstElement;
		private ExecLastKeyword lastKeyword;
		private Item enumItem;
		private bool started;

		public EnumElementType(ElementNode element)
		{
			this.label = c.r(element);
			this.element = element;
			AttributeEnumerator attributes = this.element.jpm.j();
			while (attributes.nwb())
			{
				ScriptAttribute attribute = (ScriptAttribute)attributes.nwm();
				string attr = attribute.GetLocalName();
				string value = attribute.GetValue();
				if (StringHelper.i(attr, "item"))
				{
					this.itemName = new ValueExpression(value, this.element);
				}
				else if (StringHelper.i(attr, "attr") || StringHelper.i(attr, "prefix"))
				{
					this.attrPrefix = new ValueExpression(value, this.element);
				}
				else if (StringHelper.i(attr, "ns"))
				{
					this.ns = new ValueExpression(value, this.element);
				}
				else if (attr.StartsWith("sep"))
				{
					this.separator = new ValueExpression(value, this.element);
				}
				else if (attr.StartsWith("listseparator"))
				{
					this.listSeparator = new ValueExpression(value, this.element);
				}
				else if (StringHelper.i(attr, "range"))
				{
					this.range = new ValueExpression(value, this.element);
				}
				else if (StringHelper.i(attr, "list"))
				{
					this.list = new ValueExpression(value, this.element);
				}
				else if (StringHelper.i(attr, "recurse"))
				{
					this.recurse = new ValueExpression(value, this.element);
				}
				else if (StringHelper.i(attr, "expand"))
				{
					this.expand = StringHelper.i(value, "true");
				}
				else
				{
					throw new ScriptException(this.GetLabel(), "Unknown attribute " + attr + ".", this.element);
				}
			}
			if (this.ns != null && this.attrPrefix != null)
			{
				throw new ScriptException(this.GetLabel(), "An item can be enumerated based on a prefix OR a namespace, not both.", this.element);
			}
			if (this.list != null && (this.itemName != null || this.attrPrefix != null || this.ns != null || this.range != null))
			{
				throw new ScriptException(this.GetLabel(), "Only list and separator may be specified when enumerating through a list.", this.element);
			}
			if (this.range != null && (this.itemName != null || this.attrPrefix != null || this.ns != null))
			{
				throw new ScriptException(this.GetLabel(), "Item, prefix or separator should not be specified while enumerating through a range", this.element);
			}
		}

		public string GetLabel()
		{
			return this.label;
		}

		/// <summary>Takes the first and last children out of the children: they run once around the loop.</summary>
		public void nyz(ElementNode child)
		{
			if (child.Q is FirstElement)
			{
				this.element.j(child);
				this.firstElement = (FirstElement)child.Q;
			}
			else if (child.Q is ExecLastKeyword)
			{
				this.element.j(child);
				this.lastKeyword = (ExecLastKeyword)child.Q;
			}
		}

		private void RunChildren(ExecutionContext2 context)
		{
			AttributeEnumerator children = this.element.E().j();
			while (children.nwb())
			{
				KeywordBase child = (KeywordBase)((ElementNode)children.nwm()).Q;
				if (child != null)
				{
					child.nyp(context);
				}
			}
		}

		/// <summary>One run of the children; a continue (BreakException) ends the run.</summary>
		private void RunIteration(ExecutionContext2 context)
		{
			try
			{
				string separatorText = ",";
				if (this.separator != null)
				{
					separatorText = this.separator.B(context);
				}
				if (this.listSeparator != null)
				{
					separatorText = this.listSeparator.B(context);
				}
				if (!this.started)
				{
					if (this.firstElement != null)
					{
						this.firstElement.Execute(context);
					}
					separatorText = "";
				}
				this.started = true;
				this.enumItem.AssignAttribute("_separator", separatorText);
				this.RunChildren(context);
			}
			catch (BreakException)
			{
			}
		}

		private void EnumerateList(ExecutionContext2 context)
		{
			string text = this.list.B(context);
			string separatorText = this.separator != null ? this.separator.B(context) : "\n";
			string[] parts = text.Split(separatorText.ToCharArray());
			this.enumItem.AssignAttribute("_count", "" + parts.Length);
			for (int i = 0; i < parts.Length; i++)
			{
				string value = parts[i].Trim();
				if (!value.Equals(""))
				{
					this.enumItem.AssignAttribute("_index", "" + (i + 1));
					this.enumItem.AssignAttribute("_value", value);
					this.RunIteration(context);
				}
			}
		}

		private void EnumerateRange(ExecutionContext2 context)
		{
			string text = this.range.B(context);
			string first;
			string last;
			int dots = text.IndexOf("..");
			if (dots != -1)
			{
				first = text.Substring(0, dots);
				last = text.Substring(dots + 2);
			}
			else
			{
				last = text;
				first = ResourceHelper.IsInteger(last) ? "1" : "a";
			}
			if (ResourceHelper.IsInteger(last))
			{
				if (!ResourceHelper.IsInteger(first))
				{
					throw new ScriptException(this.GetLabel(), "Invalid range, e.g of valid ranges are 1..20, a..z, A..z, z..a etc :", this.element);
				}
				int from = ResourceHelper.ParseIntSafe(first);
				int to = ResourceHelper.ParseIntSafe(last);
				int step = to < from ? -1 : 1;
				for (int i = from; i != to + step; i += step)
				{
					this.enumItem.AssignAttribute("_value", "" + i);
					this.RunIteration(context);
				}
			}
			else if (last.Length == 1 && first.Length == 1)
			{
				char from = first[0];
				char to = last[0];
				int step = to < from ? -1 : 1;
				for (int i = from; i != to + step; i += step)
				{
					this.enumItem.AssignAttribute("_value", ((char)i).ToString());
					this.RunIteration(context);
				}
			}
			else
			{
				throw new ScriptException(this.GetLabel(), "Invalid range, e.g of valid ranges are 1..20, a..z, A..z, z..a etc :", this.element);
			}
		}

		public void nyp(ExecutionContext2 context)
		{
			context.Ev(this.element.A);
			context.Y((KeywordBase)this);
			try
			{
				this.RunEnumeration(context);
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

		private void RunEnumeration(ExecutionContext2 context)
		{
			this.started = false;
			string attrName = "*";
			string prefix = null;
			Item source = null;
			if (this.enumItem == null)
			{
				this.enumItem = context.x(context.Ef("_enum"));
			}
			if (this.attrPrefix != null)
			{
				attrName = this.attrPrefix.B(context);
				int dot = attrName.IndexOf('.');
				if (this.itemName != null && dot != -1)
				{
					throw new ScriptException(this.GetLabel(), "You can either specify an item name using the item parameter or as part of the attr parameter but not both. Item parameter specified is " + this.itemName.B(context) + " and attr parameter specified is " + attrName + ".", this.element);
				}
				if (dot != -1)
				{
					if (dot == attrName.Length - 1)
					{
						throw new ScriptException(this.GetLabel(), "The attr parameter should not end in '.'", this.element);
					}
					source = context.q(attrName.Substring(0, dot));
					attrName = attrName.Substring(dot + 1).ToLower();
				}
			}
			if (this.itemName != null)
			{
				string name = this.itemName.B(context);
				source = name.Equals("_") ? context.x() : context.q(name);
				if (source == null)
				{
					throw new ScriptException(this.GetLabel(), "The item " + this.itemName.B(context) + " does not exist.", this.element);
				}
			}
			else if (source == null)
			{
				source = context.x();
			}
			if (this.ns != null)
			{
				prefix = this.ns.B(context);
			}
			this.enumItem.ClearParents();
			this.enumItem.AddParent(source);
			try
			{
				context.ET(this.enumItem);
				context.ES(this.enumItem);
				if (this.range != null)
				{
					this.EnumerateRange(context);
				}
				else if (this.list != null)
				{
					this.EnumerateList(context);
				}
				else
				{
					bool recursive = this.recurse == null || !this.recurse.B(context).ToLower().Equals("false");
					if (attrName.EndsWith("#") || !attrName.EndsWith("*"))
					{
						if (attrName.EndsWith("#"))
						{
							attrName = attrName.Substring(0, attrName.Length - 1);
						}
						ColumnKey key = ResourceHelper.GetCachedItem(attrName, source.IsCaseSensitive());
						ItemList2 values = key == null ? null : source.FindValues(key.F, true);
						if (values != null)
						{
							for (int i = 0; i < values.Count; i++)
							{
								this.enumItem.AssignAttribute("_attr", attrName + "#" + (i + 1));
								this.enumItem.AssignAttribute("_value", (string)values[i]);
								this.enumItem.AssignAttribute("_index", "" + (i + 1));
								this.RunIteration(context);
							}
						}
					}
					else
					{
						ItemList2 names = source.FindAttributes(prefix != null ? "@" + prefix : attrName, recursive);
						names.Sort();
						string separatorText = this.separator != null ? this.separator.B(context) : "\n";
						int index = 0;
						for (int i = 0; i < names.Count; i++)
						{
							string name = (string)names[i];
							if (name.StartsWith("_"))
							{
								continue;
							}
							index++;
							ColumnKey key = ResourceHelper.GetCachedItem(name, source.IsCaseSensitive());
							ItemList2 values = key == null ? null : source.FindValues(key.F, true);
							if (values == null)
							{
								continue;
							}
							if (this.expand && values.Count > 1)
							{
								for (int j = 0; j < values.Count; j++)
								{
									this.enumItem.SetAttribute("_count", "" + values.Count);
									this.enumItem.AssignAttribute("_attr", name + "#" + (j + 1));
									this.enumItem.AssignAttribute("_value", (string)values[j]);
									this.enumItem.AssignAttribute("_index", "" + index);
									this.RunIteration(context);
								}
							}
							else
							{
								string line = "";
								for (int j = 0; j < values.Count; j++)
								{
									if (j != 0)
									{
										line += separatorText;
									}
									line += (string)values[j];
								}
								this.enumItem.SetAttribute("_count", "" + values.Count);
								this.enumItem.SetAttribute("_attr", name);
								this.enumItem.SetAttribute("_value", line);
								this.enumItem.SetAttribute("_index", "" + index);
								this.RunIteration(context);
							}
						}
					}
				}
			}
			catch (BreakException2)
			{
			}
			finally
			{
				this.enumItem.RemoveAttributes(null);
				this.enumItem.ClearParents();
				context.cE();
				context.cn();
			}
			if (this.started && this.lastKeyword != null)
			{
				this.lastKeyword.nyp(context);
			}
		}

		public void nyI(CodeBuilderBase builder)
		{
			if (!(builder is DefaultCodeBuilder))
			{
				builder.ThrowNotSupported(this.GetLabel());
				return;
			}
			DefaultCodeBuilder writer = (DefaultCodeBuilder)builder;
			if (this.element != null)
			{
				writer.WriteSourceComment(this.element).WriteIndent();
			}
			writer.Write("MIRORELEnumKeyWord.Exec(");
			writer.WriteConstructorCall("MIRORELEnumKeyWord", this.GetLabel(), this.itemName, this.attrPrefix, this.ns, this.separator, this.listSeparator, this.range, this.list, this.recurse, this.expand);
			ItemList2 children = this.element.E();
			if (this.firstElement != null || children.Count > 0 || this.lastKeyword != null)
			{
				writer.TruncateOutput(1).Write("/*@*/) {/*@*/").WriteIndent().Indent();
				if (this.firstElement != null)
				{
					writer.Write("/*@*/protected void execFirst/*@*//*#, delegate#*/(MIRORELIntContext ").Write(writer.DeclareContext()).Write(") throws MIRORELException {").WriteIndent().Indent();
					((KeywordBase)this.firstElement).nyI(writer);
					writer.Outdent().Write("}").WriteIndent();
					writer.ReleaseContext();
				}
				else
				{
					writer.Write("/*#, null#*/");
				}
				if (children.Count > 0)
				{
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
				}
				else
				{
					writer.Write("/*#, null#*/");
				}
				if (this.lastKeyword != null)
				{
					writer.Write("/*@*/protected void execLast/*@*//*#, delegate#*/(MIRORELIntContext ").Write(writer.DeclareContext()).Write(") throws MIRORELException {").WriteIndent().Indent();
					this.lastKeyword.nyI(writer);
					writer.Outdent().Write("}").WriteIndent();
					writer.ReleaseContext();
				}
				else
				{
					writer.Write("/*#, null#*/");
				}
				writer.Outdent().Write("/*@*/}/*@*//*#)#*/");
			}
			else
			{
				writer.TruncateOutput(1).Write("/*#, null, null, null#*/)");
			}
			writer.Write(", ");
			writer.WriteCurrentContext().Write(")").EndStatement();
		}
	}
}
