/*
 * Leaf node for a number, name or @p parameter token, which evaluates to a double or, in raw mode
 * or for quoted values, to text; any conversion error is rethrown as an ExpressionException at
 * this node's position.
 */
using System;

namespace DataAccess
{
	internal sealed class ParameterNode : Expression
	{
		public ParameterNode(int position, string text, int flags) : base(flags)
		{
			this.Position = position;
			this.text = text;
		}

		protected internal override object Evaluate(string[] values)
		{
			try
			{
				if (this.text.StartsWith("@p"))
				{
					// @pN picks values[N - 1], so "@p2" with values {"a", "5"} reads "5". An index
					// out of range falls through to using the token text itself.
					int index = StringUtil.Kh(StringSlicer.T(this.text, 2), -1) - 1;
					if (values != null && values.Length > index && index > -1)
					{
						string value = values[index];
						try
						{
							// Non-empty, unquoted values are converted with StringUtil.Kp unless
							// raw mode is on; if that throws, the value is returned with one pair
							// of matching quotes removed.
							if (!StringUtil.IsNullOrEmpty(value) && !this.IsRawMode() && !ParameterNode.IsQuoted(value))
							{
								return StringUtil.Kp(value, 0.0);
							}
						}
						catch (System.Exception)
						{
						}
						return ParameterNode.Unquote(value);
					}
				}
				if (this.IsRawMode())
				{
					return this.text;
				}
				return StringUtil.Kq(this.text, 0.0);
			}
			catch (System.Exception ex)
			{
				throw new ExpressionException(this.Position, "Unable to convert the value [" + this.text + "] to a double.", ex);
			}
		}

		public override int GetPosition()
		{
			return this.Position;
		}

		private static bool IsQuoted(string value)
		{
			// Needs at least two characters with the same quote at both ends, so 'x' counts as
			// quoted and a lone ' does not.
			return !StringUtil.IsNullOrEmpty(value) && ((value.StartsWith("'") && value.EndsWith("'") && value.Length >= 2) || (value.StartsWith("\"") && value.EndsWith("\"") && value.Length >= 2));
		}

		private static string Unquote(string value)
		{
			if (ParameterNode.IsQuoted(value))
			{
				return StringSlicer.T(value, 1, value.Length - 1);
			}
			return value;
		}

		internal int Position;

		private string text;
	}
}
