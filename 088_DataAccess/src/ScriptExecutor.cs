namespace DataAccess
{
	/// <summary>
	/// The keyword factory of the script engine (ScriptElement, ElseNode, FinallyElement, FirstElement, LastNode and
	/// MirorelScriptRunner call b on a node, or on its parent before they check it): makes the keyword of a parsed element
	/// and keeps it on the node (jve). It follows 087's KeywordFactory.CreateKeyword (087_SqlFunctions/src/KeywordFactory.cs),
	/// in its order, over the keywords 088 holds; a node that has its keyword already gives null, a name without the mirorel,
	/// api or arc prefix or of no keyword held is refused, and a parent that takes children (IVisitor, 087's ICondition2) is
	/// handed the node.
	/// </summary>
	internal static class ScriptExecutor
	{
		/// <summary>087's CreateKeyword.</summary>
		public static IQueryHandler b(ParseNode node)
		{
			IQueryHandler keyword = null;
			string name = node.w();
			if (node.jve != null)
			{
				return null;
			}
			if (!HasKnownPrefix(node.Y()))
			{
				throw new FormatterError("mirorel:parse", "Could not recognize the keyword '" + node.Y() + "'. Please verify the keyword name.", node);
			}
			if (InfoProvider.l.g(name))
			{
				keyword = new InfoProvider(node);
			}
			else if (SetElement2.SetKeyword.g(name))
			{
				keyword = new SetElement2(node);
			}
			else if (SetContentElement.SetcKeyword.g(name))
			{
				keyword = new SetContentElement(node);
			}
			else if (SetElement.SetDefinition.g(name))
			{
				keyword = new SetElement(node);
			}
			else if (ForNode.jrj.g(name))
			{
				keyword = new ForNode(node);
			}
			else if (EnumerateNode.Descriptor.g(name))
			{
				keyword = new EnumerateNode(node);
			}
			else if (FirstElement.Definition.g(name))
			{
				keyword = new FirstElement(node);
			}
			else if (LastNode.Definition.g(name))
			{
				keyword = new LastNode(node);
			}
			else if (UnsetElement.UnsetDefinition.g(name))
			{
				keyword = new UnsetElement(node);
			}
			else if (AllowDirective.Definition.g(name))
			{
				keyword = new AllowDirective(node);
			}
			else if (KeyValueElement.Descriptor.g(name))
			{
				keyword = new KeyValueElement(node);
			}
			else if (SelectElement.SelectKeyword.g(name))
			{
				keyword = new SelectElement(node);
			}
			else if (CaseElement.Definition.g(name))
			{
				keyword = new CaseElement(node);
			}
			else if (OtherwiseElement.Definition.g(name))
			{
				keyword = new OtherwiseElement(node);
			}
			else if (ElseNode.Descriptor.g(name))
			{
				keyword = new ElseNode(node);
			}
			else if (EqualsElement.Definition.g(name))
			{
				keyword = new EqualsElement(node);
			}
			else if (ExistElement.Definition3.g(name))
			{
				keyword = new ExistElement(node);
			}
			else if (NotExistElement.Definition4.g(name))
			{
				keyword = new NotExistElement(node);
			}
			else if (NotEqualsElement.Definition2.g(name))
			{
				keyword = new NotEqualsElement(node);
			}
			else if (IfElement.Definition.g(name))
			{
				keyword = new IfElement(node);
			}
			else if (ThrowElement.ThrowDefinition.g(name))
			{
				keyword = new ThrowElement(node);
			}
			else if (FinallyElement.Definition.g(name))
			{
				keyword = new FinallyElement(node);
			}
			else if (TryElement.TryDefinition.g(name))
			{
				keyword = new TryElement(node);
			}
			else if (CompiledScript.Definition.g(name))
			{
				keyword = new CompiledScript(node);
			}
			else if (IfNode.Definition.g(name))
			{
				keyword = new IfNode(node);
			}
			else if (ScriptElement.ScriptKeyword.g(name))
			{
				keyword = new ScriptElement(node);
			}
			else if (ValidateElement.ValidateDefinition.g(name))
			{
				keyword = new ValidateElement(node);
			}
			else
			{
				throw new FormatterError("mirorel:parse", "Could not recognize the keyword '" + name + "'. Please verify the keyword name.", node);
			}
			node.jve = keyword;
			if (node.x() != null && node.x().jve is IVisitor)
			{
				((IVisitor)node.x().jve).Visit(node);
			}
			return keyword;
		}

		/// <summary>087's KeywordDescriptor.HasKnownScheme: a name under the mirorel, api or arc prefix.</summary>
		private static bool HasKnownPrefix(string rawName)
		{
			return rawName != null && (rawName.StartsWith("mirorel:") || rawName.StartsWith("api:") || rawName.StartsWith("arc:"));
		}
	}
}
