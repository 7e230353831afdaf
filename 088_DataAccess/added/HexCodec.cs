using System;

namespace DataAccess
{
	/// <summary>Hexadecimal digits: w reads the byte written as two hex digits at an index.</summary>
	internal partial class HexCodec
	{
		public static byte w(byte[] a, int b)
		{
			return Convert.ToByte(System.Text.Encoding.ASCII.GetString(a, b, 2), 16);
		}
	}
}
