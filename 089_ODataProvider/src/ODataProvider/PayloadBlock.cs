namespace ODataProvider
{
	/// <summary>
	/// Holds a kind code and a byte payload, written as kind, length, then the bytes; the reading
	/// constructor consumes the same order.
	/// </summary>
	internal sealed class PayloadBlock
	{
		public int Kind;

		public byte[] Data = EmptyBytes.I;

		internal PayloadBlock(AmqpBuffer a)
		{
			this.Kind = a.B();
			int count = a.B();
			this.Data = a.Se(count);
		}

		public PayloadBlock()
		{
			this.Kind = 0;
		}

		public PayloadBlock(int a, byte[] b)
		{
			this.Kind = a;
			this.Data = b;
		}

		public byte[] Serialize()
		{
			ByteWriter writer = new ByteWriter();
			writer.Z(this.Kind);
			// A null Data is written as length zero with no bytes following.
			int num = (this.Data == null) ? 0 : this.Data.Length;
			writer.Z(num);
			if (num > 0)
			{
				writer.C(this.Data);
			}
			return writer.W();
		}
	}
}
