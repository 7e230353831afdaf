using System;

namespace ODataProvider
{
	/// <summary>
	/// Fields are written in a fixed order: type, header length and bytes, offset, payload length
	/// and bytes, footer length and bytes.
	/// </summary>
	internal sealed class RecordBlock
	{
		public int Type;

		public byte[] Header;

		public int Offset;

		public byte[] Payload;

		public byte[] Footer;

		public byte[] Serialize()
		{
			ByteWriter writer = new ByteWriter();
			writer.Sp(this.Type);
			// Null arrays serialize as zero length, so they read back as empty, not null.
			int num = (this.Header == null) ? 0 : this.Header.Length;
			writer.Sp(num);
			if (num > 0)
			{
				writer.C(this.Header);
			}
			writer.Sp(this.Offset);
			int num2 = (this.Payload == null) ? 0 : this.Payload.Length;
			writer.Sp(num2);
			if (num2 > 0)
			{
				writer.C(this.Payload);
			}
			int num3 = (this.Footer == null) ? 0 : this.Footer.Length;
			writer.Sp(num3);
			if (num3 > 0)
			{
				writer.C(this.Footer);
			}
			return writer.W();
		}
	}
}
