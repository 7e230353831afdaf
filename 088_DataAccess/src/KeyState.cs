/*
 * Holds seven byte buffers and a key format that starts at 2; SecurityConfiguration keeps two
 * instances, resets their buffers and reads or sets the format.
 */
namespace DataAccess
{
	internal sealed class KeyState : BaseCommand
	{
		private ByteBuffer2 buffer1 = new ByteBuffer2();
		private ByteBuffer2 buffer2 = new ByteBuffer2();
		private ByteBuffer2 buffer3 = new ByteBuffer2();
		private ByteBuffer2 buffer4 = new ByteBuffer2();
		private ByteBuffer2 buffer5 = new ByteBuffer2();
		private ByteBuffer2 buffer6 = new ByteBuffer2();
		private ByteBuffer2 buffer7 = new ByteBuffer2();
		private int keyFormat;

		public KeyState()
		{
			ResetBuffers();
			keyFormat = 2;
		}

		public int GetKeyFormat()
		{
			return keyFormat;
		}

		public void SetKeyFormat(int format)
		{
			keyFormat = format;
		}

		public void ResetBuffers()
		{
			buffer1.l();
			buffer2.l();
			buffer3.l();
			buffer4.l();
			buffer5.l();
			buffer6.l();
			buffer7.l();
		}

		public override object Clone()
		{
			// MemberwiseClone is shallow, so a clone shares the same seven buffers.
			return MemberwiseClone();
		}
	}
}
