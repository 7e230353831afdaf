/*
 * Implements the "default" keyword, which must sit directly under an element whose local name
 * SelectBlock.SelectKeyword matches. At run time it executes child tags in order, with stage,
 * entry, exit and ProviderException notifications to the context. Code writing emits a comment and
 * then each child's code, and supports only DefaultCodeBuilder.
 */
using SqlFunctions;
using System;

namespace SqlFunctions {
internal sealed partial class DefaultBlock : BaseTag { public void WN(RequestContext context) { this.Run(context); } public void WU(CodeBuilder builder) { this.WriteCode(builder); }
	private String keywordName;
	private ElementNode element;

	/// <summary>
	/// The parent's keyword is created before the parent's local name is checked, and a mismatch
	/// throws ScriptException naming the parent's raw name. Attributes are not checked here.
	/// </summary>
	public DefaultBlock(ElementNode ce) {
		this.element = ce;
		keywordName = Descriptor.GetKeyFor(ce);
		KeywordFactory.CreateKeyword(this.element.GetParent());
		if (!SelectBlock.SelectKeyword.Matches(this.element.GetParent().GetLocalName())) {
			throw new ScriptException(this.GetName(), this.GetName() + " cannot be a child of " + this.element.GetParent().GetRawName() + ".", this.element);
		}
	}

	/// <summary>
	/// The exit notice is sent from finally even on failure. Only ProviderException goes through
	/// NotifyError before being rethrown, and children with a null Tag are skipped.
	/// </summary>
	public void Run(RequestContext ex) {
		ex.SetStage(this.element.LineNumber);
		ex.NotifyEnter(this);
		try {
			ItemEnumerator children = this.element.GetChildren().CreateReader();
			while (children.HasMore()) {
				BaseTag tag = (BaseTag)((ElementNode)children.Read()).Tag;
				if (tag != null) {
					tag.Run(ex);
				}
			}
		} catch (ProviderException ex2) {
			ex.NotifyError(this, ex2);
			throw;
		} finally {
			ex.NotifyExit(this);
		}
	}

	public string GetName() {
		return this.keywordName;
	}

	/// <summary>
	/// Other builder types get Unsupported with this keyword's name instead of output.
	/// </summary>
	public void WriteCode(CodeBuilder re) {
		if (re is DefaultCodeBuilder) {
			this.WriteChildren((DefaultCodeBuilder)re);
			return;
		}
		re.Unsupported(this.GetName());
	}

	private void WriteChildren(DefaultCodeBuilder re) {
		re.WriteComment(this.GetName()).NewLine();
		ItemEnumerator children = this.element.GetChildren().CreateReader();
		while (children.HasMore()) {
			BaseTag tag = (BaseTag)((ElementNode)children.Read()).Tag;
			if (tag != null) {
				tag.WriteCode(re);
			}
		}
	}

	internal static KeywordDescriptor Descriptor = new KeywordDescriptor("default", "mirorel:default", "api:default",
		"arc:default", new string[0]);
}
}
