/*
 * Holds four ByteBuffers with no accessors in this class; Clone is MemberwiseClone, so a clone
 * shares all four buffer objects with the original.
 */
using SqlFunctions;
using System;

namespace SqlFunctions
{
	internal sealed class TextBuffers : System.ICloneable
	{
		private ByteBuffer firstBuffer = new ByteBuffer();

		private ByteBuffer secondBuffer = new ByteBuffer();

		private ByteBuffer thirdBuffer = new ByteBuffer();

		private ByteBuffer fourthBuffer = new ByteBuffer();

		public TextBuffers()
		{
		}

		public object Clone()
		{
			return MemberwiseClone();
		}
	}
}
