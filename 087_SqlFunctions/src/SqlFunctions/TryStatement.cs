/*
 * Runs a try block for scripts. AddChild pulls exception handler and finally children out of the
 * element, leaving the rest as the body. Run executes the body tags in order, offers any failure
 * to the handlers in order, and always runs the finally element. EmitJava writes the same
 * structure as try/catch/finally source text.
 */
using System;

namespace SqlFunctions
{
	internal sealed partial class TryStatement : BaseTag, ICondition2
	{ void BaseTag.WN(RequestContext context) { this.Run(context); } void BaseTag.WU(CodeBuilder builder) { this.Emit(builder); }
		private string name;

		/// <summary>
		/// Handlers in the order AddChild received them; the first one reporting IsHandled ends the
		/// search.
		/// </summary>
		private ObjectList handlers;

		private ElementNode node;

		private FinallyElement finallyElement;

		internal static KeywordDescriptor Definition = new KeywordDescriptor("try", "mirorel:try", "api:try", "arc:try", new string[0]);

		public TryStatement(ElementNode element)
		{
			node = element;
			name = Definition.GetKeyFor(element);
			handlers = new ObjectList();
			// Any attribute at all is rejected, whatever its value.
			if (element.Attributes != null && element.Attributes.GetCount() != 0)
			{
				throw new ScriptException(this.GetName(), this.GetName() + " should not have any attributes.", node);
			}
		}

		public void Run(RequestContext context)
		{
			context.SetStage(node.LineNumber);
			context.NotifyEnter((BaseTag)this);
			try
			{
				try
				{
					ItemEnumerator enumerator = node.GetChildren().CreateReader();
					while (enumerator.HasNext())
					{
						BaseTag child = (BaseTag)((ElementNode)enumerator.Next()).Tag;
						if (child != null)
						{
							child.Run(context);
						}
					}
				}
				catch (ProviderException ex)
				{
					HandleException(ex, context);
				}
				catch (Exception ex)
				{
					// Non-provider exceptions are wrapped with code system so handlers see one
					// exception type. If none handles it, the wrapper, not the original,
					// propagates.
					ProviderException wrapped = new ProviderException("system", ExceptionFormatter.Format(ex));
					HandleException(wrapped, context);
				}
				finally
				{
					// The finally element runs in the inner finally, so it executes before
					// NotifyError and NotifyExit, also when no handler takes the exception.
					if (finallyElement != null)
					{
						finallyElement.Execute(context);
					}
				}
			}
			catch (ProviderException ex)
			{
				context.NotifyError((BaseTag)this, ex);
				throw;
			}
			finally
			{
				context.NotifyExit((BaseTag)this);
			}
		}

		private void HandleException(ProviderException exception, RequestContext context)
		{
			bool handled = false;
			// Each handler receives the exception and runs, even if it then declines. When none
			// handles it, the same exception is rethrown to Run's outer catch.
			for (int index = 0; index < handlers.GetCount(); index++)
			{
				ExceptionHandler handler = (ExceptionHandler)handlers.GetAt(index);
				handler.SetException(exception);
				handler.Run(context);
				if (handled = handler.IsHandled())
				{
					break;
				}
			}
			if (!handled)
			{
				throw exception;
			}
		}

		public void AddChild(ElementNode child)
		{
			// Handler and finally children are removed from the element, so the body loops in Run
			// and EmitJava skip them. Other children stay in place, and a second finally is a
			// ScriptException.
			if (child.Tag is ExceptionHandler)
			{
				node.RemoveChild(child);
				handlers.Append(child.Tag);
			}
			else
			{
				if (!(child.Tag is FinallyElement))
				{
					return;
				}
				if (finallyElement == null)
				{
					finallyElement = (FinallyElement)child.Tag;
				}
				else
				{
					throw new ScriptException(KeywordDescriptor.QualifyKey(this.GetName(), "script"), KeywordDescriptor.QualifyKey(this.GetName(), "finally") + " can not be repeated within a " + KeywordDescriptor.QualifyKey(this.GetName(), "script") + " section.", node);
				}
				node.RemoveChild(child);
			}
		}

		public string GetName()
		{
			return name;
		}

		public void Emit(CodeBuilder builder)
		{
			if (builder is DefaultCodeBuilder)
			{
				EmitJava((DefaultCodeBuilder)builder);
			}
			else
			{
				builder.Unsupported(this.GetName());
			}
		}

		private void EmitJava(DefaultCodeBuilder builder)
		{
			builder.WriteComment(this.GetName()).NewLine();
			builder.Write("try {").NewLine().Indent();
			ItemEnumerator enumerator = node.GetChildren().CreateReader();
			while (enumerator.HasNext())
			{
				BaseTag child = (BaseTag)((ElementNode)enumerator.Next()).Tag;
				if (child != null)
				{
					child.Emit(builder);
				}
			}
			builder.Outdent().Write("} catch(Exception ex) {").NewLine().Indent();
			// The exr and caughtEx variables created here are looked up again by base name through
			// GetVariableName for the rethrow line, then released.
			string exceptionVariable = builder.CreateVariable("exr");
			builder.Write("MIRORELException " + exceptionVariable + " = null").EndStatement();
			builder.Write("if (ex instanceof MIRORELException) " + exceptionVariable + " = (MIRORELException) ex").EndStatement();
			builder.Write("else " + exceptionVariable + " = new MIRORELException(\"system\",ex./*@*/getMessage()/*@*//*#Message#*/)").EndStatement().NewLine();
			builder.Write("boolean ").Write(builder.CreateVariable("caughtEx")).Write(" = false")
				.EndStatement();
			if (handlers.GetCount() > 0)
			{
				for (int index = 0; index < handlers.GetCount(); index++)
				{
					((ExceptionHandler)handlers.GetAt(index)).Emit(builder);
				}
			}
			builder.Write("if(!").Write(builder.GetVariableName("caughtEx")).Write(") throw ")
				.Write(builder.GetVariableName("exr"))
				.EndStatement();
			builder.ReleaseVariable("caughtEx");
			builder.ReleaseVariable("exr");
			builder.Outdent().Write("} finally {").NewLine().Indent();
			if (finallyElement != null)
			{
				finallyElement.Visit(builder);
			}
			builder.Outdent().Write("}").NewLine();
		}
	}
}
