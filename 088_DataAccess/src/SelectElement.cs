/*
 * Runs a switch-like select block. The constructor requires exactly one of the value or attr
 * attributes, and ResolveMatch turns it into a match string at run time. HandleQuery offers that
 * string to each IMatchCase child in node order and runs every case that accepts it, not just the
 * first. The otherwise element, recorded by Visit, runs only when no case ran, including when the
 * match is null. WriteSelect emits the same logic as source text.
 */
using System;
namespace DataAccess
{
	/// <summary>Implementation for switch statement blocks, ie: &lt;mirorel:select&gt; elements.
	/// </summary>
	internal sealed class SelectElement : IQueryHandler, IVisitor
	{
		private string handlerName;
		private FormatString value;
		private FormatString attribute;
		private OtherwiseElement otherwise;
		private ParseNode node;
		internal static ElementDefinition SelectKeyword;
		/// <summary>
		/// Attributes other than value or attr throw, and so does having neither or both.
		/// </summary>
		public SelectElement(ParseNode node)
		{
			this.node = node;
			this.handlerName = SelectElement.SelectKeyword.Y(node);
			int index = 0;
			DictionaryEnumerator attributes = this.node.X.C();
			while (attributes.XtN())
			{
				AttributeEntry entry = (AttributeEntry)attributes.XtX();
				string attrName = entry.Y();
				string attrValue = entry.q();
				if (StringSlicer.o(attrName, "value"))
				{
					this.value = new FormatString(attrValue, this.node);
				}
				else
				{
					if (!StringSlicer.o(attrName, "attr"))
					{
						throw new FormatterError(this.GetHandlerName(), "Unknown attribute " + attrName + ".", this.node);
					}
					this.attribute = new FormatString(attrValue, this.node);
				}
				index++;
			}
			if (this.value == null && this.attribute == null)
			{
				throw new FormatterError(this.GetHandlerName(), "The parameter value OR attr must be specified for " + this.GetHandlerName() + ".", this.node);
			}
			if (this.value != null && this.attribute != null)
			{
				throw new FormatterError(this.GetHandlerName(), "Both value OR attr cannot be specified for " + this.GetHandlerName() + ".", this.node);
			}
		}
		public void HandleQuery(ExecutionContext context)
		{
			bool matched = false;
			context.xj(this.node.L);
			context.p((IQueryHandler)this);
			try
			{
				string match = SelectElement.ResolveMatch(this, context);
				// A BreakException from a case or from otherwise ends the whole select quietly.
				try
				{
					if (match != null)
					{
						DictionaryEnumerator children = this.node.l().C();
						while (children.XtN())
						{
							ParseNode child = (ParseNode)children.XtX();
							if (child.jve is IMatchCase)
							{
								IMatchCase matchCase = (IMatchCase)child.jve;
								// A ScriptSkipException from a case is swallowed and still counts
								// as a match, because matched is set in finally.
								if (matchCase.Y(match, context))
								{
									try
									{
										try
										{
											matchCase.HandleQuery(context);
										}
										catch (ScriptSkipException)
										{
										}
									}
									finally
									{
										matched = true;
									}
								}
							}
						}
					}
					if (!matched && this.otherwise != null)
					{
						this.otherwise.HandleQuery(context);
					}
				}
				catch (BreakException)
				{
				}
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
		/// <summary>
		/// value renders directly; attr "user.id" reads id from the item named user through
		/// context.E, while "id" reads from context.l(), where dot + 1 is 0 so the whole name is
		/// used.
		/// </summary>
		public static string ResolveMatch(SelectElement select, ExecutionContext context)
		{
			string match = null;
			if (select.value != null)
			{
				match = select.value.Render(context);
			}
			else
			{
				string attrName = select.attribute.Render(context);
				int dot = attrName.IndexOf('.');
				if (dot != -1)
				{
					match = context.E(StringSlicer.T(attrName, 0, dot)).U(StringSlicer.T(attrName, dot + 1));
				}
				else
				{
					match = context.l().U(StringSlicer.T(attrName, dot + 1));
				}
			}
			return match;
		}
		/// <summary>
		/// Only otherwise children are recorded and passed to node.a; other children are left for
		/// the case loop.
		/// </summary>
		public void Visit(ParseNode child)
		{
			if (child.jve is OtherwiseElement)
			{
				this.node.a(child);
				this.otherwise = (OtherwiseElement)child.jve;
			}
		}
		public string GetHandlerName()
		{
			return this.handlerName;
		}
		public void HandleCommand(CodeEmitter emitter)
		{
			if (emitter is CodeEmitter2)
			{
				this.WriteSelect((CodeEmitter2)emitter);
				return;
			}
			emitter.p(this.GetHandlerName());
		}
		/// <summary>
		/// The foundMatch variable is declared only when there is an otherwise element, and each
		/// case receives it with the match variable.
		/// </summary>
		private void WriteSelect(CodeEmitter2 emitter)
		{
			if (this.node != null)
			{
				emitter.g(this.node).b();
			}
			string foundVariable = null;
			if (this.otherwise != null)
			{
				foundVariable = emitter.i("foundMatch");
				emitter.T("boolean {0} = false", new string[]
				{
					foundVariable
				}).E();
			}
			string matchVariable = emitter.i("matchStr");
			emitter.E("String ").E(matchVariable).E(" = MIRORELSelectKeyWord.Exec(");
			emitter.a("MIRORELSelectKeyWord", new object[]
			{
				this.GetHandlerName(),
				this.value,
				this.attribute
			}).E(", ");
			emitter.h().E(")").E();
			emitter.T("if ({0} != null) ", new string[]
			{
				matchVariable
			}).E("{").b().p();
			DictionaryEnumerator children = this.node.l().C();
			while (children.XtN())
			{
				ParseNode child = (ParseNode)children.XtX();
				if (child.jve is IMatchCase)
				{
					((IMatchCase)child.jve).x(emitter, matchVariable, foundVariable);
				}
			}
			emitter.x().E("}").b();
			if (this.otherwise != null)
			{
				emitter.T("if (!{0}) ", new string[]
				{
					foundVariable
				}).E("{").b().p();
				this.otherwise.HandleCommand(emitter);
				emitter.x().E("}").b();
			}
		}
		static SelectElement()
		{
			SelectElement.SelectKeyword = new ElementDefinition("select", "mirorel:select", "api:select", "arc:select", new string[]
			{
				"switch"
			});
		}
	}
}
