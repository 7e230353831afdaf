/*
 * Converts a number written in one radix into another. Format checks the parameters, FromRadix
 * turns the value into a long and ToRadix writes that long in the target radix. The first
 * parameter is the output radix and the optional second is the input radix, defaulting to 10;
 * radix 10 on either side goes through StringUtil2 calls instead of the digit loops.
 */
using System;
using MelmeTro;
namespace OAuthClient
{
	internal class RadixConvertFormatter : NonNullFormatterBase, MIRORELFormatter
	{
		/// <summary>
		/// Upper-case, then lower-case sets of 36 symbols each; Length / 2 gives 36, the highest
		/// radix, and the second half lets FromRadix accept lower-case digits.
		/// </summary>
		private static string Digits = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789abcdefghijklmnopqrstuvwxyz";

		public override string Format(string a, string[] b)
		{
			if (b.Length < 1)
			{
				throw new MIRORELException(StringUtil2.Iq(this), "You must set at least one parameter.");
			}
			int num = StringUtil2.kW(b[0], 0);
			if (num < 2 || num > Digits.Length / 2)
			{
				throw new MIRORELException(StringUtil2.Iq(this), "The radix base number must between 2 and 36.");
			}
			int num2 = ((b.Length > 1) ? StringUtil2.kW(b[1], 10) : 10);
			if (num2 < 2 || num2 > Digits.Length / 2)
			{
				throw new MIRORELException(StringUtil2.Iq(this), "The radix base number must between 2 and 36.");
			}
			try
			{
				long num3 = FromRadix(a, num2);
				return ToRadix(num3, num);
			}
			catch (Exception ex)
			{
				throw new MIRORELException(StringUtil2.Iq(this), StringUtil2.wZ(ex));
			}
		}

		private string ToRadix(long a, int b)
		{
			if (b == 10)
			{
				return StringUtil2.Tj(a);
			}
			long num = a;
			ItemStack<string> stack = new ItemStack<string>();
			TextBuilder2 builder = new TextBuilder2(0);
			// Digits come out lowest first: 255 in radix 16 gives remainders 15 and 15, written
			// "FF".
			for (; num != 0; num /= b)
			{
				stack.D(Digits[(int)(num % b)] + "");
			}
			while (stack.P() > 0)
			{
				builder.nwd(stack.x());
			}
			if (builder.t() != 0)
			{
				return builder.ToString();
			}
			return "0";
		}

		private long FromRadix(string a, int b)
		{
			if (b == 10)
			{
				return StringUtil2.kS(a, 0L);
			}
			char[] array = a.ToCharArray();
			int num = array.Length;
			long num2 = 0L;
			long num3 = 1L;
			int num4 = Digits.Length / 2;
			for (int num5 = num - 1; num5 >= 0; num5--)
			{
				// IndexOf finds the first match, so '0'-'9' and 'A'-'Z' map to 0-35 and lower-case
				// letters land in the second half: 'f' is at 51, and 51 - 36 gives 15, so "ff" in
				// radix 16 is 15 + 15*16 = 255.
				int num6 = Digits.IndexOf(array[num5]);
				if (num6 >= num4)
				{
					num6 -= num4;
				}
				if (num6 < 0 || num6 >= b)
				{
					throw new MIRORELException(StringUtil2.Iq(this), "Error parsing number [" + a + "].");
				}
				num2 += num6 * num3;
				num3 *= b;
			}
			return num2;
		}

		public string Info()
		{
			return "<mirorel:info title='[rss:attr | \" + Utilities.getClassName(this) + \"([outputformat][, inputformat])]' desc='Convert and radix base number to any other radix base number(between 2 and 36).'><input name='inputformat' desc=''/><input name='outputformat' desc=''/><output desc=''/></mirorel:info>";
		}
	}
}
