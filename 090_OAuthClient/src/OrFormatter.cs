/*
 * Returns 'true' when either the attribute value or the first parameter gives boolean true from
 * StringUtil2.kd, and 'false' otherwise. At least one parameter is required.
 */
using System;
using MelmeTro;

namespace OAuthClient
{
    class OrFormatter : NonNullFormatterBase, MIRORELFormatter
    {
        public string Info()
        {
            return "<mirorel:info title='[rss:attr | or(value)]' desc='Returns the OR of two values.  The values provided on each side must be 1/0, yes/no or true/false.'><ns prefix=Math             name=http://www.melmetro.com/formatters/math /><input name='value' desc='The boolean value to compare by.' required='true' /><output desc='The binary OR of the two inputs.'/></mirorel:info>";
        }

        public override string Format(string dValA, string[] lObjB)
        {
            if (lObjB.Length < 1)
            {
                throw new MIRORELException(StringUtil2.Iq(this), "You must provide at least one parameter.");
            }

            // The sides are tested one at a time, and a true value side returns before the
            // parameter is looked at. An exception from either test is swallowed, so that side
            // just counts as not true.
            try
            {
                if (true.Equals(StringUtil2.kd(dValA, false)))
                {
                    return "true";
                }
            }
            catch (Exception)
            {
            }

            try
            {
                if (true.Equals(StringUtil2.kd(lObjB[0], false)))
                {
                    return "true";
                }
            }
            catch (Exception)
            {
            }

            return "false";
        }
    }
}
