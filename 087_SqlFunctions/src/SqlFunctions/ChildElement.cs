/*
 * Implements the "else" keyword, a script element that may sit only under a conditional, match,
 * call or restrict keyword and may carry no attributes. At run time it executes each child's tag
 * in order, reporting stage, entry, exit and ProviderException errors to the request context. When
 * writing code it emits a comment with its name and then each child's code, and only
 * DefaultCodeBuilder is supported.
 */
using SqlFunctions;
using System;

namespace SqlFunctions {
internal sealed partial class ChildElement : BaseTag { void BaseTag.WN(RequestContext context) { this.Run(context); } void BaseTag.WU(CodeBuilder builder) { this.WriteCode(builder); }
	private string keywordName;
	private ElementNode element;

	/// <summary>
	/// KeywordFactory.CreateKeyword runs on the parent before the parent's Tag type is tested.
	/// Wrong placement or any attribute throws a ScriptException carrying the keyword name and this
	/// element.
	/// </summary>
	public ChildElement(ElementNode a) {
		element = a;
		keywordName = Descriptor.GetKeyFor(a);
		KeywordFactory.CreateKeyword(element.GetParent());
		if (!(element.GetParent().Tag is ConditionalElement) && !(element.GetParent().Tag is MatchKeyword) && !(element.GetParent().Tag is CallKeyword) && !(element.GetParent().Tag is RestrictKeyword)) {
			throw new ScriptException(GetName(), GetName() + " can not be used here.", element);
		}
		if (a.Attributes != null && a.Attributes.GetCount() != 0) {
			throw new ScriptException(GetName(), GetName() + " should not have any attributes.", element);
		}
	}

	/// <summary>
	/// Children whose Tag is null are skipped. Only ProviderException is passed to NotifyError
	/// before being rethrown; other exceptions propagate with just the exit notice, which the
	/// finally block sends in every case.
	/// </summary>
	public void Run(RequestContext a) {
		a.SetStage(element.LineNumber);
		a.NotifyEnter(this);
		try {
			ItemEnumerator b = element.GetChildren().CreateReader();
			while (b.HasMore()) {
				BaseTag c = (BaseTag)((ElementNode)b.Read()).Tag;
				if (c != null) {
					c.Run(a);
				}
			}
		} catch (ProviderException d) {
			a.NotifyError(this, d);
			throw;
		} finally {
			a.NotifyExit(this);
		}
	}

	public string GetName() {
		return keywordName;
	}

	/// <summary>
	/// Any builder other than DefaultCodeBuilder gets Unsupported with this keyword's name, and
	/// nothing is written for the children.
	/// </summary>
	public void WriteCode(CodeBuilder a) {
		if (a is DefaultCodeBuilder) {
			WriteChildren((DefaultCodeBuilder)a);
			return;
		}
		a.Unsupported(GetName());
	}

	private void WriteChildren(DefaultCodeBuilder a) {
		a.WriteComment(GetName()).NewLine();
		ItemEnumerator b = element.GetChildren().CreateReader();
		while (b.HasMore()) {
			BaseTag c = (BaseTag)((ElementNode)b.Read()).Tag;
			if (c != null) {
				c.WriteCode(a);
			}
		}
	}

	internal static KeywordDescriptor Descriptor = new KeywordDescriptor("else", "mirorel:else", "api:else",
		"arc:else", new String[0]);
}
}
