using System;

namespace DataAccess
{
	// The protocol components that the wrappers of src/DataAccess.Wrappers.cs make (ChannelWrapper, TransferWrapper,
	// StreamWrapper2, LineFormatterWrapper). No part holds them and no caller shows their protocol: they are declared
	// with what the wrappers call, made with their owner (whose events they would raise) and context, keeping the
	// values that the wrappers set; their settings (Qj) and Dispose are those of the component base EmptyBytes.

	/// <summary>The channel component of ChannelWrapper.</summary>
	internal sealed class ChannelComponent : EmptyBytes
	{
		private readonly object owner;
		private string fa;
		private string j;

		public ChannelComponent(object owner, object context) : base(context)
		{
			this.owner = owner;
		}

		public void FA(string value) { fa = value; }
		public void J(string value) { j = value; }
	}

	/// <summary>The transfer component of TransferWrapper.</summary>
	internal sealed class TransferComponent : EmptyBytes
	{
		private readonly object owner;
		private string fa;
		private int an;
		private int wNumber;
		private int gNumber;
		private string wText;
		private string aText;
		private bool jFlag;
		private string pText;
		private bool tFlag;
		private string lText;

		public TransferComponent(object owner, object context) : base(context)
		{
			this.owner = owner;
		}

		public void FA(string value) { fa = value; }
		public void AN(int value) { an = value; }
		public void w(int value) { wNumber = value; }
		public void g(int value) { gNumber = value; }
		public void w(string value) { wText = value; }
		public new void a(string value) { aText = value; }
		public void J(bool value) { jFlag = value; }
		public void p(string value) { pText = value; }
		public void T(bool value) { tFlag = value; }
		public void l(string value) { lText = value; }
	}

	/// <summary>The stream component of StreamWrapper2.</summary>
	internal sealed class StreamComponent : EmptyBytes
	{
		private readonly object owner;
		private bool sFlag;
		private int qNumber;
		private byte[] dBytes;
		private int wNumber;

		public StreamComponent(object owner, object context) : base(context)
		{
			this.owner = owner;
		}

		public void S(bool value) { sFlag = value; }
		public void q(int value) { qNumber = value; }
		public void D(byte[] value) { dBytes = value; }
		public void w(int value) { wNumber = value; }
	}

	/// <summary>The line formatter component of LineFormatterWrapper: n the line break, f the indentation, E a text it starts with.</summary>
	internal sealed partial class XmlEmitter : EmptyBytes
	{
		private readonly object owner;
		private string lineBreak;
		private string indentation;
		private string eText;

		public XmlEmitter(object owner, object context) : base(context)
		{
			this.owner = owner;
		}

		public void n(string value) { lineBreak = value; }
		public void f(string value) { indentation = value; }
		public void E(string value) { eText = value; }
	}
}
