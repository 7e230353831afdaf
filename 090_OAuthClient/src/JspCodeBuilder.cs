/*
 * A CodeBuilderBase whose only own behavior is the language name that ThrowNotSupported puts in
 * its errors.
 */
using MelmeTro;

namespace OAuthClient
{
	internal sealed class JspCodeBuilder : CodeBuilderBase
	{
		public override string GetLanguageName()
		{
			return "JSP Code Builder";
		}
	}
}
