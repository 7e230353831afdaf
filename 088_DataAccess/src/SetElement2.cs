/*
 * Assigns a value to an attribute of a data item, and can also set a namespace and copy another
 * item into the target. The constructor maps item, attr, value, ns and copyfrom to Initialize,
 * which requires attr or item and forbids copyfrom with attr. Assign resolves the target and runs
 * attribute, namespace and copy steps in that order. GetValue renders the value attribute or,
 * without one, captures what child handlers write. WriteSet emits matching code, switching to
 * MIRORELSetcKeyWord when the value comes from child output.
 */
using System;
namespace DataAccess
{
	/// <summary>Implementation for set statements, ie: &lt;mirorel:set&gt; elements.</summary>
	internal class SetElement2 : IQueryHandler
	{
		private string handlerName;
		private FormatString attribute;
		private FormatString copyFrom;
		private FormatString item;
		private FormatString ns;
		/// <summary>
		/// Null when built by the name-based constructor; GetValue then returns "" unless a value
		/// is given.
		/// </summary>
		protected internal ParseNode entry;
		/// <summary>
		/// Raw value attribute, rendered as a new FormatString on each GetValue call.
		/// </summary>
		protected internal string fixedValue;
		internal static ElementDefinition SetKeyword;
		/// <summary>
		/// Attribute names are matched exactly, and any name besides the five throws.
		/// </summary>
		public SetElement2(ParseNode node)
		{
			this.entry = null;
			this.entry = node;
			this.handlerName = SetElement2.SetKeyword.Y(node);
			string itemText = null;
			string attrText = null;
			string valueText = null;
			string nsText = null;
			string copyFromText = null;
			int index = 0;
			DictionaryEnumerator attributes = this.entry.X.C();
			while (attributes.XtN())
			{
				AttributeEntry attributeEntry = (AttributeEntry)attributes.XtX();
				string attrName = attributeEntry.Y();
				string attrValue = attributeEntry.q();
				if (attrName.Equals("item"))
				{
					itemText = attrValue;
				}
				else
				{
					if (attrName.Equals("attr"))
					{
						attrText = attrValue;
					}
					else
					{
						if (attrName.Equals("value"))
						{
							valueText = attrValue;
						}
						else
						{
							if (attrName.Equals("ns"))
							{
								nsText = attrValue;
							}
							else
							{
								if (!attrName.Equals("copyfrom"))
								{
									throw new FormatterError(this.GetHandlerName(), "Unknown attribute \"" + attrName + "\".", this.entry);
								}
								copyFromText = attrValue;
							}
						}
					}
				}
				index++;
			}
			this.Initialize(itemText, attrText, valueText, nsText, copyFromText);
		}
		/// <summary>
		/// Builds the element without a parse node, so errors carry no node and values never come
		/// from children.
		/// </summary>
		public SetElement2(string handlerName, string itemText, string attrText, string valueText, string nsText, string copyFromText)
		{
			this.entry = null;
			this.handlerName = handlerName;
			this.Initialize(itemText, attrText, valueText, nsText, copyFromText);
		}
		private void Initialize(string itemText, string attrText, string valueText, string nsText, string copyFromText)
		{
			if (itemText != null)
			{
				this.item = new FormatString(itemText, this.entry);
			}
			if (attrText != null)
			{
				this.attribute = new FormatString(attrText, this.entry);
			}
			if (valueText != null)
			{
				this.fixedValue = valueText;
			}
			if (nsText != null)
			{
				this.ns = new FormatString(nsText, this.entry);
			}
			if (copyFromText != null)
			{
				this.copyFrom = new FormatString(copyFromText, this.entry);
			}
			// Needs attr or item; copyfrom copies a whole item, so it is rejected alongside attr.
			if (this.attribute == null && this.item == null)
			{
				throw new FormatterError(this.GetHandlerName(), "The 'attr' or the 'item' parameter  must be specified.", this.entry);
			}
			if (this.copyFrom != null && this.attribute != null)
			{
				throw new FormatterError(this.GetHandlerName(), "You cannot copy an item into an attribute.", this.entry);
			}
		}
		public void HandleQuery(ExecutionContext context)
		{
			context.xj(this.entry.L);
			context.p((IQueryHandler)this);
			try
			{
				SetElement2.Assign(this, context);
			}
			catch (ProviderException error)
			{
				context.D((IQueryHandler)this, error);
				throw;
			}
			finally
			{
				context.C((IQueryHandler)this);
			}
		}
		public static void Assign(SetElement2 element, ExecutionContext context)
		{
			DataItem target = null;
			// The target is the item named by item, or context.C() when item is absent.
			if (element.item != null)
			{
				target = context.E(element.item.Render(context));
			}
			else
			{
				target = context.C();
			}
			string attrName = null;
			if (element.attribute != null)
			{
				attrName = element.attribute.Render(context);
			}
			if (attrName != null)
			{
				string value = element.GetValue(context);
				// attr "row.name" writes name into item row via context.E; giving item as well as
				// a dotted attr throws.
				int dot = attrName.IndexOf('.');
				if (element.item != null && dot != -1)
				{
					throw new FormatterError(element.GetHandlerName(), "You can either specify an item name using the item parameter or as part of the attr not both. Item parameter specified is " + element.item.Render(context) + " and attr parameter specified is " + attrName + ".", element.entry);
				}
				if (dot != -1)
				{
					context.E(StringSlicer.T(attrName, 0, dot)).jQ(StringSlicer.T(attrName, dot + 1), value);
				}
				else
				{
					target.jQ(attrName, value);
				}
			}
			if (element.ns != null)
			{
				NamespaceSpec spec = new NamespaceSpec(element.ns.Render(context));
				if (spec != null)
				{
					target.jt(spec.F, spec.k);
				}
				else
				{
					throw new FormatterError(element.GetHandlerName(), "Invalid namespace: " + element.ns.Render(context), element.entry);
				}
			}
			// A missing source item throws; otherwise target.sd copies from it with true as its
			// second argument.
			if (element.copyFrom != null)
			{
				DataItem source = context.R(element.copyFrom.Render(context));
				if (source == null)
				{
					throw new FormatterError(element.GetHandlerName(), "The item " + element.copyFrom.Render(context) + " does not exist.", element.entry);
				}
				target.sd(source, true);
			}
		}
		/// <summary>
		/// Without a value attribute, the context stream is swapped for a GrowableBuffer while
		/// children run and the captured bytes, through StringSplitter.q, become the value; the
		/// previous stream is restored in finally even when a child throws.
		/// </summary>
		protected internal virtual string GetValue(ExecutionContext context)
		{
			string result = "";
			if (this.fixedValue == null && this.entry != null)
			{
				StreamWrapper previousStream = null;
				try
				{
					GrowableBuffer buffer = new GrowableBuffer();
					previousStream = context.pY();
					context.xa(buffer);
					DictionaryEnumerator children = this.entry.l().C();
					while (children.XtN())
					{
						IQueryHandler handler = (IQueryHandler)((ParseNode)children.XtX()).jve;
						if (handler != null)
						{
							handler.HandleQuery(context);
						}
					}
					result = StringSplitter.q(buffer.GetBytes());
				}
				finally
				{
					context.xa(previousStream);
				}
			}
			else
			{
				if (this.fixedValue != null)
				{
					result = new FormatString(this.fixedValue, this.entry).Render(context);
				}
			}
			return result;
		}
		public virtual string GetHandlerName()
		{
			return this.handlerName;
		}
		public void HandleCommand(CodeEmitter emitter)
		{
			if (emitter is CodeEmitter2)
			{
				this.WriteSet((CodeEmitter2)emitter, "MIRORELSetKeyWord");
				return;
			}
			emitter.p(this.GetHandlerName());
		}
		/// <summary>
		/// Child-output values emit the same stream swap inside try/finally, restoring the template
		/// stream afterwards.
		/// </summary>
		protected internal void WriteSet(CodeEmitter2 emitter, string className)
		{
			if (this.entry != null)
			{
				emitter.g(this.entry).b();
			}
			if (this.fixedValue == null && this.entry != null)
			{
				string savedStream = emitter.i("");
				emitter.E("OutputStream " + savedStream + " = null").E();
				emitter.E("try {").b().p();
				emitter.E("ByteArrayOutputStream memStream = new ByteArrayOutputStream()").E();
				emitter.E(savedStream + " = ");
				emitter.h().E(".getTemplateStream()").E();
				emitter.h().E(".setTemplateStream(memStream)").E();
				DictionaryEnumerator children = this.entry.l().C();
				while (children.XtN())
				{
					IQueryHandler handler = (IQueryHandler)((ParseNode)children.XtX()).jve;
					if (handler != null)
					{
						handler.HandleCommand(emitter);
					}
				}
				// Names the streamVal variable so the emitted Exec call receives the captured
				// string as its value.
				StreamValueHolder streamValue = new StreamValueHolder();
				streamValue.E = "streamVal";
				emitter.E("String streamVal = Utilities.getString(memStream.toByteArray())").E();
				emitter.E("MIRORELSetcKeyWord").E(".Exec(");
				emitter.a("MIRORELSetcKeyWord", new object[]
				{
					this.GetHandlerName(),
					this.item,
					this.attribute,
					streamValue,
					this.ns,
					this.copyFrom
				}).E(", ");
				emitter.h().E(")").E().x();
				emitter.E("} finally {").b().p();
				emitter.h().E(".setTemplateStream(" + savedStream + ")").E().x();
				emitter.E("}").b();
			}
			else
			{
				if (this.fixedValue != null)
				{
					emitter.E(className).E(".Exec(");
					emitter.a(className, new object[]
					{
						this.GetHandlerName(),
						this.item,
						this.attribute,
						this.fixedValue,
						this.ns,
						this.copyFrom
					}).E(", ");
					emitter.h().E(")").E();
				}
			}
		}
		static SetElement2()
		{
			SetElement2.SetKeyword = new ElementDefinition("set", "mirorel:set", "api:set", "arc:set", System.Array.Empty<string>());
		}
	}
}
