/*
 * Turns a sign and an array of 32-bit magnitude words into decimal text. With no words, sign
 * itself is the value. Otherwise the words, index 0 least significant, are folded from the top
 * into base-10^9 limbs. These are written right to left as nine-digit groups, with the top limb
 * unpadded, and a '-' is placed in front for a negative sign.
 */
using System;
using System.Globalization;

namespace SqlFunctions
{
  internal class BigIntegerFormatter
  {
    private int sign;
    private uint[] bits;

    public override string ToString()
    {
      return this.Format(this);
    }

    internal static int GetLength(uint[] a)
    {
      int length = a.Length;
      // Drops a single zero top word; zero words below it are kept.
      if ((int) a[length - 1] != 0)
        return length;
      return length - 1;
    }

    private string Format(BigIntegerFormatter a)
    {
      if (a.bits == null)
        return a.sign.ToString("D", (IFormatProvider) NumberFormatInfo.CurrentInfo);
      int num1 = BigIntegerFormatter.GetLength(a.bits);
      int num2;
      uint[] a1;
      int num3;
      int num4;
      try
      {
        // Each 32-bit word needs at most about 10/9 base-10^9 limbs, and 2 more covers rounding.
        num2 = checked (num1 * 10 / 9 + 2);
      }
      catch (OverflowException ex)
      {
        throw new FormatException("Format_TooLarge", (Exception) ex);
      }
      a1 = new uint[num2];
      int index2 = 0;
      int index3;
      for (index3 = num1; --index3 >= 0; )
      {
        uint a2 = a.bits[index3];
        for (int index4 = 0; index4 < index2; ++index4)
        {
          // Each limb times 2^32 plus the incoming word is split into a new limb and a carry; for
          // example limb 1 with word 0 gives 4294967296, so the limb becomes 294967296 and the
          // carry 4.
          ulong num5 = BigIntegerFormatter.MakeUInt64(a1[index4], a2);
          a1[index4] = (uint) (num5 % 1000000000UL);
          a2 = (uint) (num5 / 1000000000UL);
        }
        if (a2 != 0U)
        {
          a1[index2++] = a2 % 1000000000U;
          uint num5 = a2 / 1000000000U;
          if (num5 != 0U)
            a1[index2++] = num5;
        }
      }
      try
      {
        num3 = checked (index2 * 9);
        if (a.sign < 0)
        {
          int num5 = num3;
          num3 = checked (num5 + 1);
        }
        num4 = checked (num3 + 1);
      }
      catch (OverflowException ex)
      {
        throw new FormatException("Format_TooLarge", (Exception) ex);
      }
      char[] chArray = new char[num4];
      int index5 = num3;
      for (int index4 = 0; index4 < index2 - 1; ++index4)
      {
        uint num5 = a1[index4];
        int num6 = 9;
        while (--num6 >= 0)
        {
          chArray[--index5] = (char) (48U + num5 % 10U);
          num5 /= 10U;
        }
      }
      for (uint index4 = a1[index2 - 1]; index4 != 0U; index4 /= 10U)
        chArray[--index5] = (char) (48U + index4 % 10U);
      if (a.sign < 0)
      {
        char ch = '-';
        chArray[--index5] = ch;
      }
      return new string(chArray, index5, num3 - index5);
    }

    public static ulong MakeUInt64(uint a, uint b)
    {
      return (ulong) a << 32 | (ulong) b;
    }
  }
}
