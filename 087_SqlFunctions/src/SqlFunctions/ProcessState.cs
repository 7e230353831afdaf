/*
 * Holds a completed flag, a firstCall flag, a position and eight ByteBuffers; Reset, also run by
 * the constructor, sets firstCall to true and clears everything else.
 */
using SqlFunctions;
using System;

namespace SqlFunctions
{
	internal sealed class ProcessState : System.ICloneable
	{
		private bool completed;

		private bool firstCall;

		private long position;

		private ByteBuffer firstValue = new ByteBuffer();

		private ByteBuffer secondValue = new ByteBuffer();

		private ByteBuffer thirdValue = new ByteBuffer();

		private ByteBuffer fourthValue = new ByteBuffer();

		private ByteBuffer fifthValue = new ByteBuffer();

		private ByteBuffer sixthValue = new ByteBuffer();

		private ByteBuffer seventhValue = new ByteBuffer();

		private ByteBuffer eighthValue = new ByteBuffer();

		public ProcessState()
		{
			Reset();
		}

		public void Reset()
		{
			completed = false;
			firstCall = true;
			position = 0L;
			firstValue.Clear();
			secondValue.Clear();
			thirdValue.Clear();
			fourthValue.Clear();
			fifthValue.Clear();
			sixthValue.Clear();
			seventhValue.Clear();
			eighthValue.Clear();
		}

		/// <summary>
		/// Shallow copy: the clone gets its own flags and position but shares the eight buffers, so
		/// Reset on either one clears the buffers of both.
		/// </summary>
		public object Clone()
		{
			return MemberwiseClone();
		}
	}
}
