/*
 * Replaces regular-expression matches in the attribute value with replacement text, starting from
 * an optional index. The pattern and replacement are required, and a third parameter gives the
 * start index, 0 by default.
 */
using System;
using System.Text.RegularExpressions;
using MelmeTro;

namespace OAuthClient
{
    class RegexReplaceFormatter : NonNullFormatterBase, MIRORELFormatter
    {
        public string Info()
        {
            return "<mirorel:info title='[rss:attr | regexreplace(search, replacewith[, integer_startat])]' desc='Replaces all occurrences of the regular expression pattern found in the attribute value with replacewith.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><input name='search'        desc='The regular expression to search with.'   required=true /><input name='replacewith'   desc='The text to replace the match with.'      required=true /><input name='startat'       desc='The optional character index at which to start replacement. Default is 0.' default='0' /><output                     desc='The regex replaced string.'/></mirorel:info>";
        }

        public override string Format(string dValA, string[] lObjA)
        {
            if (lObjA.Length < 2)
            {
                throw new MIRORELException(StringUtil2.Iq(this), "You must provide both the search string and the replacement text to regexreplace.");
            }

            if (StringUtil2.Tk(dValA))
            {
                return dValA;
            }

            int startAt = 0;

            if (lObjA.Length > 2)
            {
                startAt = StringUtil2.kW(lObjA[2], 0);
            }

            // When StringUtil2.Tk is true for the pattern, the replacement text is returned in
            // place of the whole value.
            if (StringUtil2.Tk(lObjA[0]))
            {
                return lObjA[1];
            }

            string zStrA = StringHelper.S(dValA, 0, startAt);
            string zStrB = StringHelper.S(dValA, startAt);

            // Multiline lets ^ and $ match at each line break. The replacement follows .NET
            // substitution rules, so '$1' inserts the first captured group. Only zStrB is
            // searched, and zStrA is prepended unchanged.
            Regex r = new Regex(lObjA[0], RegexOptions.Multiline);
            zStrB = r.Replace(zStrB, lObjA[1]);

            return zStrA + zStrB;
        }
    }
}
