/*
 * Concrete builder that only supplies the language name used in Unsupported errors.
 */
using System.Data.Common;

namespace SqlFunctions
{
    internal sealed class JspCodeBuilder : CodeBuilder
    {
        public override string GetLanguageName()
        {
            return "JSP Code Builder";
        }
    }

}
