/*
 * Holds a name and a value as two ByteBuffers with string getters; Clone is MemberwiseClone, so a
 * clone shares both buffer objects with its source.
 */
using SqlFunctions;
using System;

namespace SqlFunctions
{
	internal sealed class NamePair : System.ICloneable
	{
		private ByteBuffer name = new ByteBuffer();

		private ByteBuffer value = new ByteBuffer();

		public NamePair()
		{
		}

		public string GetName()
		{
			return name.GetString();
		}

		public string GetValue()
		{
			return value.GetString();
		}

		public object Clone()
		{
			return MemberwiseClone();
		}
	}
}
