/*
 * Base for formatters that take exactly one non-null attribute value: the array overload checks
 * the values and hands the single string to the subclass's Format(string, string[]).
 */
using System;
using MelmeTro;
namespace OAuthClient
{
	internal abstract class NonNullFormatterBase
	{
		public string Format(string[] a, string[] b)
		{
			try
			{
				if (a.Length > 1)
				{
					throw new MIRORELException(StringUtil2.Iq(this), "This formatter accepts only single valued attributes.");
				}
				if (a.Length < 1 || a[0] == null)
				{
					throw new MIRORELException(StringUtil2.Iq(this), "The attribute does not exist. This formatter cannot be called with nonexistent attributes.");
				}
				return Format(a[0], b);
			}
			catch (Exception ex)
			{
				// Every failure, including the two checks above and any exception from the
				// subclass, reaches the caller rewrapped as a MIRORELException built from
				// StringUtil2.wZ(ex).
				throw new MIRORELException(StringUtil2.Iq(this), StringUtil2.wZ(ex));
			}
		}

		public abstract string Format(string value, string[] parameters);
	}
}
