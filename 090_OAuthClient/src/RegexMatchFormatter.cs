/*
 * Runs a regular expression over the attribute value and returns one match or part of one.
 * Parameters give the pattern, an optional match index, an optional option list and an optional
 * group selector. Format picks the match, and matchGroup pulls the requested text from it.
 */
using System;
using System.Text.RegularExpressions;
using MelmeTro;

namespace OAuthClient
{
    class RegexMatchFormatter : NonNullFormatterBase, MIRORELFormatter
    {
        public string Info()
        {
            return "<mirorel:info title='[rss:attr | " + StringUtil2.Iq(this) + "(pattern[, index][, option])]' desc='Searches the string represented by the attribute value for an occurrence of the regular expression supplied in the pattern parameter.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><input name='pattern' desc='The regular expression pattern to match.' required='true' /><input name='index'   desc='The optional numbered index of the match to return. The default is 0.' default='0'/><input name='option'  desc='The optional comma-separated list of regular expression options. Some of the commonly used options are IgnoreCase, Multiline, Singleline, and IgnorePatternWhitespace.' default='' /><input name='group'   desc='The named group of the match to return.  Only valid if a name is provided in the regex.  Setting this value to \\'all\\' will return a comma-seperated list of all group matches in the specified index.' /><output                     desc='The result of the regular expression match.'/></mirorel:info>";
        }

        public override string Format(string dValA, string[] lObjArr)
        {
            if (lObjArr.Length < 1)
            {
                throw new MIRORELException(StringUtil2.Iq(this), "You must set at least one parameter.");
            }

            // When StringUtil2.Tk is true for the value, the value comes back as is. When it is
            // true for the pattern, the result is empty.
            if (StringUtil2.Tk(dValA))
            {
                return dValA;
            }

            if (StringUtil2.Tk(lObjArr[0]))
            {
                return "";
            }

            // -1 means no index parameter was given. A negative parameter value takes the same
            // first-match path.
            int zIndex = -1;

            if (lObjArr.Length > 1)
            {
                zIndex = StringUtil2.kW(lObjArr[1], 0);
            }

            RegexOptions switches = RegexOptions.None;
            
            
            // Options are found by substring search in the lowercased third parameter. So
            // 'IgnoreCase, Multiline' sets both, any separator works, and unknown names are
            // ignored.
            if (lObjArr.Length > 2)
            {
                string switchesS = (lObjArr[2]).ToLower();

                if (switchesS.IndexOf("singleline") >= 0)
                {
            	    switches |= RegexOptions.Singleline;
                }

                if (switchesS.IndexOf("multiline") >= 0)
                {
            	    switches |= RegexOptions.Multiline;
                }

                if (switchesS.IndexOf("ignorecase") >= 0)
                {

            	    switches |= RegexOptions.IgnoreCase;
                }

                if (switchesS.IndexOf("ignorepatternwhitespace") >= 0)
                {
            	    switches |= RegexOptions.IgnorePatternWhitespace;
                }
            }

            string group = null;
            
            if (lObjArr.Length > 3)
            {
                group = lObjArr[3];
            }

            // Without an index only the first match matters, so the static Regex.Match is used.
            // When nothing matches, the unsuccessful Match has an empty Value.
            if (zIndex < 0)
            {
                return matchGroup(Regex.Match(dValA, lObjArr[0], switches), group);
            }

            Regex regEx = new Regex(lObjArr[0], switches);
            MatchCollection matches = regEx.Matches(dValA);

            // An index past the last match, such as 3 when there are 2 matches, gives an empty
            // string rather than an exception.
            if (zIndex >= (matches.Count))
            {
                return "";
            }

            return matchGroup(matches[zIndex], group);
        }

        /// <summary>
        /// Picks the text from a match. It returns the whole match when StringUtil2.Tk is true for
        /// the selector, and every group joined by commas for 'all'. It uses a numbered group when
        /// StringUtil2.Ij is true, and a named group otherwise.
        /// </summary>
        private string matchGroup(Match dValA, string lObjB)
        {
            if (StringUtil2.Tk(lObjB))
            {
                return dValA.Value;
            }
            else if (StringUtil2.ky(lObjB, "all"))
            {
                // Groups includes group 0, the whole match, so pattern '(\d+)-(\d+)' on '12-34'
                // gives '12-34,12,34'.
                int numGroups = dValA.Groups.Count;
                TextBuilder2 oVal = new TextBuilder2();
                for (int i = 0; i < numGroups; i++)
                {
                    oVal.nwd(dValA.Groups[i].Value);
                    if (i < (numGroups - 1))
                    {
                        oVal.nwd(',');
                    }
                }
                return oVal.ToString();
            }
            else if (StringUtil2.Ij(lObjB))
            {
                int i = StringUtil2.kW(lObjB, 0);
                return dValA.Groups[i].Value;
            }
            else
            {
                return dValA.Groups[lObjB].Value;
            }
        }
    }
}
