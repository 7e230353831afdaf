/*
 * Plain holder for one operation's settings, with no checks: name, value, type name, path and
 * label kept in ByteBuffers, plus a block size and a total length, each with a getter and setter.
 */
using SqlFunctions;
using System;

namespace SqlFunctions
{
	internal sealed class OperationParameters : System.ICloneable
	{
		private int blockSize;

		private long totalLength;

		private ByteBuffer name = new ByteBuffer();

		private ByteBuffer value = new ByteBuffer();

		private ByteBuffer typeName = new ByteBuffer();

		private ByteBuffer path = new ByteBuffer();

		private ByteBuffer label = new ByteBuffer();

		public OperationParameters()
		{
		}

		public string GetName()
		{
			return this.name.GetString();
		}

		public string GetValue()
		{
			return value.GetString();
		}

		public string GetTypeName()
		{
			return typeName.GetString();
		}

		public string GetPath()
		{
			return path.GetString();
		}

		public string GetLabel()
		{
			return label.GetString();
		}

		public int GetBlockSize()
		{
			return this.blockSize;
		}

		public long GetTotalLength()
		{
			return totalLength;
		}

		public void SetName(string text)
		{
			this.name.SetString(text);
		}

		public void SetValue(string text)
		{
			value.SetString(text);
		}

		public void SetTypeName(string text)
		{
			typeName.SetString(text);
		}

		public void SetPath(string text)
		{
			path.SetString(text);
		}

		public void SetLabel(string text)
		{
			label.SetString(text);
		}

		public void SetBlockSize(int size)
		{
			this.blockSize = size;
		}

		public void SetTotalLength(long length)
		{
			totalLength = length;
		}

		/// <summary>
		/// MemberwiseClone copies blockSize and totalLength but shares the five ByteBuffer objects,
		/// so a text setter called on either copy changes what both return.
		/// </summary>
		public object Clone()
		{
			return MemberwiseClone();
		}
	}
}
