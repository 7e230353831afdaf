using System;
using MelmeTro;

namespace OAuthClient
{

	/// <summary>
	/// Stores an ordered list of string values.
	/// </summary>
	internal class ParameterList
	{

		/// <summary>
		/// Get the string value stored at the supplied 0-based index
		/// in the parameter list.
		/// </summary>
		public String GetString(int index)
		{
			String str;
			if (index < 0 || index >= values.D())
			{
				return "";
			}
			if (values.i(index) == null)
			{
				str = "";
			}
			else
			{
				str = values.i(index)+""; 
			}
			return str;
		}

		/// <summary>
		/// Add a new string value to the end of the parameter list.
		/// </summary>
		public int AddString(String value)
		{
			values.g(value);
			return 0;
		}

		/// <summary>
		/// Pass an integer value on to the underlying list.
		/// </summary>
		public int AddInt(int value)
		{
			values.H(value);

			return 0;
		}

		/// <summary>
		/// Set the new value of an existing string value on the list.
		/// </summary>
		public int SetAt(int index, string value)
		{
			values.i(value, index);
			return 0;
		}

		/// <summary>
		/// </summary>
		/// <returns> The number of string values stored in the list. </returns>
		public int Count()
		{
			return values.D();
		}

		/// <summary>
		/// Clear the list.
		/// </summary>
		public void Clear()
		{
			values.H(0);
		}

		/// <summary>
		/// </summary>
		/// <returns> The string value at the supplied index, parsed into
		/// an integer value. 0 is returned if the value cannot be parsed. </returns>
		public int GetInt(int index)
		{
			int result = 0;
			try {
				result = int.Parse(GetString(index));
			} catch (System.Exception) {
				return 0;
			}
			return result;
		}

		private ItemList2 values = new ItemList2();
	}
}
