/*
 * Base for formatters that need exactly one attribute value, which, unlike in
 * NonNullFormatterBase, may be null; the array overload checks the count, calls the subclass's
 * Format and rewraps any exception as MIRORELException.
 */
using System;
using MelmeTro;
namespace OAuthClient
{
	internal abstract class SingleValueFormatterBase
	{
		public string Format(string[] a, string[] b)
		{
			try
			{
				if (a.Length > 1)
				{
					throw new MIRORELException(StringUtil2.Iq(this), "This formatter accepts only single valued attributes.");
				}
				if (a.Length < 1)
				{
					throw new MIRORELException(StringUtil2.Iq(this), "Attribute value is required.");
				}
				return Format(a[0], b);
			}
			catch (Exception ex)
			{
				throw new MIRORELException(StringUtil2.Iq(this), StringUtil2.wZ(ex));
			}
		}

		public abstract string Format(string value, string[] parameters);
	}
}
