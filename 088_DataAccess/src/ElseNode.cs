using DataAccess;
using System;

namespace DataAccess
{
	/// <summary>
	/// Implemets the runtime functionality for the else  keyword.
	/// </summary>
	internal sealed class ElseNode : IQueryHandler
	{
		/// <summary>
		/// Initializes 'else' keyword. The 'if' tag  should be the context for the
		/// 'else'
		/// </summary>
		/// <param name="context"> The context for this keyword. For the else keyword,
		/// the context must be the if keyword.
		/// </param>
		/// <exception cref="FormatterError">Invalid parameters are specified.</exception>
		public ElseNode(ParseNode context)
		{
			this.parseContext = context;
			this.tagName = ElseNode.Descriptor.Y(context);
			ScriptExecutor.b(parseContext.x());

			// The enclosing keyword must be an if, a for or an allow tag; anywhere else the else
			// tag is rejected while the template is parsed.
			if (!((parseContext.x().jve is IfElement) || (parseContext.x().jve is IfNode) || (parseContext.x().jve is ForNode) || (parseContext.x().jve is AllowDirective)))
			{
				throw new FormatterError(GetHandlerName(), GetHandlerName() + " can not be used here.", parseContext);
			}

			// An else tag takes no attributes, so a non-empty attribute list fails here rather
			// than being ignored.
			if (context.X != null && context.X.f() != 0)
			{
				throw new FormatterError(GetHandlerName(), GetHandlerName() + " should not have any attributes.", parseContext);
			}
		}

		/// <summary>
		/// Evaluates the children using the specfied protocol handler.
		/// </summary>
		/// <param name="pHandler"> </param>
		/// <exception cref="ProviderException"> </exception>
		public void HandleQuery(ExecutionContext pHandler)
		{
			// The node is registered before its children run, and the finally block always
			// unregisters it, even when a child throws.
			pHandler.xj(parseContext.L);
			pHandler.p(this);
			try
			{
				IQueryHandler then;
				DictionaryEnumerator iterator = parseContext.l().C();
				while (iterator.XtN())
				{
					// Children whose parse node has no handler attached are skipped.
					then = (IQueryHandler)((ParseNode)iterator.XtX()).jve;
					if (then != null)
					{
						then.HandleQuery(pHandler);
					}
				}
			}
			catch (ProviderException th)
			{
				// The error is reported against this node and then rethrown unchanged, so outer
				// keywords still see the original exception.
				pHandler.D(this, th);
				throw;
			}
			finally
			{
				pHandler.C(this);
			}
		}

		/// <summary>
		/// Provides the tag associated with this keyword </summary>
		/// <returns> the tag associated with this keyword </returns>
		public string GetHandlerName()
		{

			return tagName;
		}

		/// <summary>
		/// Generates the code necessary to implement the else at runtime
		/// </summary>
		public void HandleCommand(CodeEmitter pCodeGenerator)
		{
			// Only the richer emitter gets a real block with the children's code; any other
			// emitter just receives the tag name.
			if (pCodeGenerator is CodeEmitter2)
			{
				GenerateCode((CodeEmitter2) pCodeGenerator);
			
			}
			else
			{
				pCodeGenerator.p(GetHandlerName());
			}
		}

		private void GenerateCode(CodeEmitter2 codeGenerator)
		{
			IQueryHandler purge;
			DictionaryEnumerator iterator;
			// The keyword header is written first, then each child emits its own code in document
			// order.
			codeGenerator.q(GetHandlerName()).b();
			iterator = parseContext.l().C();
			while (iterator.XtN())
			{
				purge = (IQueryHandler)((ParseNode)iterator.XtX()).jve;
				if (purge != null)
				{
					purge.HandleCommand(codeGenerator);
				}
			}
		}

		private string tagName;
		private ParseNode parseContext;
		internal static ElementDefinition Descriptor = new ElementDefinition("else", "mirorel:else", "api:else", "arc:else", System.Array.Empty<string>());
	}

}
