/*
 * Holds two strings, fixed at construction; the constructor accepts nulls without checking.
 */
using System;

namespace SqlFunctions
{
	internal sealed class StringPair
	{
		public readonly String First;
		public readonly String Second;
        public StringPair(String first, String second) 
		{
			First = first;
			Second = second;
		}
	}
}
