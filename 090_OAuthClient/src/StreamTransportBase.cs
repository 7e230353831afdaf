/*
 * Collects decoded response text and, at Finish, emits it as one vector item under an attribute
 * named by the RawResponseDialect_Response_Attr_Option input, defaulting to "response". With
 * RawResponseDialect_Encoding_Option set to Base64, the text passes through StringUtil2.Ef first.
 */
namespace OAuthClient
{
	/// <summary>
	/// The default or raw response parser. Echoes the raw
	/// response back as-is.
	/// </summary>
	partial class StreamTransportBase : CsvOperationBase2
	{
		private readonly StreamTransportBase.EncodingOption encodingOption;
		private readonly string responseAttr;
		protected internal ByteBuffer2 responseBuffer = new ByteBuffer2();
		/// <summary>
		/// When false, Finish emits nothing.
		/// </summary>
		private bool emit = true;

		public static string DefaultResponseAttr = "response";

		/// <summary>
		/// base(a) runs the empty Initialize and WriteRow before these fields are set.
		/// </summary>
		public StreamTransportBase(MelmeTro.MIRORELContext a) : base(a)
		{
			this.encodingOption = this.ParseEncoding(a.GetInput("RawResponseDialect_Encoding_Option"));
			this.responseAttr = StringUtil2.Tk(a.GetInput("RawResponseDialect_Response_Attr_Option")) ? DefaultResponseAttr : a.GetInput("RawResponseDialect_Response_Attr_Option");
		}

		public void SetEmit(bool a)
		{
			emit = a;
		}

		public override void WriteString(string a)
		{

		}

		public override void Initialize(MelmeTro.MIRORELContext a)
		{

		}

		public override void WriteValue(object a)
		{
		}

		public override void WriteRow()
		{
		}

		public override void WriteChars(char[] a, int b, int c)
		{
			responseBuffer.AppendString(new string(a, b, c));
		}

		/// <summary>
		/// Emits the whole buffered text once, as a single attribute on one pushed item.
		/// </summary>
		public override void Finish()
		{
			if (emit)
			{

				context.GetOutputItem().UseVectorItem(true);
				context.SetOutput(this.responseAttr, GetOutputText());
				context.PushItem();
			}
		}

		private string GetOutputText()
		{
			if (encodingOption != EncodingOption.Base64)
				return responseBuffer.TakeUtf8Text();
			return StringUtil2.Ef(responseBuffer.TakeUtf8Text());
		}

		private enum EncodingOption
		{
			Plain = 0,
			Base64 = 1
		}

		/// <summary>
		/// Any value that does not match "Base64" under kC, null included, gives Plain.
		/// </summary>
		private StreamTransportBase.EncodingOption ParseEncoding(string a)
		{
			if(StringUtil2.kC(a, "Base64"))
				return StreamTransportBase.EncodingOption.Base64;
			return StreamTransportBase.EncodingOption.Plain;
		}
    


	}

}
