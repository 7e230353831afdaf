using System;
namespace DataAccess
{
	internal sealed class StringEncoder
	{		
		/// <summary> Converts a string to bytes.</summary>
		/// <param name="value">The string to convert.
		/// </param>
		/// <returns> The array of bytes.
		/// </returns>
		public static byte[] Encode(System.String value)
		{	return StringSlicer.b(value, null);
		}
	}
}
