/*
 * Deletes characters from the attribute value, starting at an index given by the first parameter.
 * The run spans an optional count, which defaults to the rest of the string.
 */
using System;
using MelmeTro;

namespace OAuthClient
{
    class RemoveFormatter : NonNullFormatterBase, MIRORELFormatter
    {
        public string Info()
        {
            return "<mirorel:info title='[rss:attr | remove(integer_index[, integer_count])]' desc='Deletes characters from the attribute value; begins at the zero-based index specified by the first parameter.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><input name='index' desc='The position to begin deleting the characters.' required='true' /><input name='count' desc='The optional number of characters to delete. If not provided all characters starting from the specified index will be deleted.' required='false' /><output desc='The string that represents the attribute value after the specified number of characters has been deleted.'/></mirorel:info>";
        }

        public override string Format(string dValA, string[] lObjA)
        {
            if (lObjA.Length < 1)
            {
                throw new MIRORELException(StringUtil2.Iq(this), "You must set at least one parameter.");
            }

            if (StringUtil2.Tk(dValA))
            {
                return "";
            }

            // A negative index is raised to 0, and an index at or past the end leaves the value
            // unchanged.
            int zIndex = Math.Max(StringUtil2.kW(lObjA[0], 0), 0);

            if (zIndex >= dValA.Length)
            {
                return dValA;
            }

            int delCount = (lObjA.Length > 1) ? StringUtil2.kW(lObjA[1], dValA.Length) : dValA.Length;

            // A count of zero or less deletes nothing. A larger count is cut to what remains, so
            // 'abcdef' with index 2 and count 10 becomes 'ab'.
            if (delCount <= 0)
            {
                return dValA;
            }
            else
            {
                return dValA.Remove(zIndex, Math.Min(delCount, (dValA.Length - zIndex)));
            }
        }
    }
}
