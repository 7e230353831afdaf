/*
 * Strips every run of whitespace from the attribute value with one regular-expression replace and
 * ignores any parameters.
 */
using System;
using System.Text.RegularExpressions;
using MelmeTro;

namespace OAuthClient
{
    class NoWhitespaceFormatter : NonNullFormatterBase, MIRORELFormatter
    {
        public string Info()
        {
            return "<mirorel:info title='[rss:attr | nowhitespace() ]' desc='Removes the white space from the string represented by the atttribute value.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><output desc='The string without the space.'/></mirorel:info>";
        }

        public override string Format(string dValA, string[] lObjB)
        {
            // \s covers spaces, tabs and line breaks, so 'a b' followed by a newline, a tab and
            // 'c' becomes 'abc'.
            return Regex.Replace(dValA, @"\s+", "", RegexOptions.IgnoreCase | RegexOptions.Multiline);
        }
    }
}
