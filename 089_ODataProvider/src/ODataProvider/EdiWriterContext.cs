using System.Globalization;

namespace ODataProvider
{
	/// <summary>
	/// The base of an EDI standard (088's EdiWriterBase): DxsStandard (7) and EdifactStandard (1) under 089's short names.
	/// It holds the standard's delimiters, the six control segment tags (interchange, group and transaction headers, then
	/// the transaction, group and interchange trailers; "" where there is none), the message version and the strict mode.
	/// </summary>
	internal abstract class EdiWriterContext
	{
		private readonly EdiDelimiters delimiters = new EdiDelimiters();
		private string messageVersion = "";
		private bool strictMode;

		// 088's EdiWriterBase.controlSegmentTags: set by DxsStandard/EdifactStandard.InitializeSegmentNames.
		protected string[] p = new string[] { "", "", "", "", "", "" };

		// 088's EdiWriterBase(): a standard starts from its default delimiters.
		protected EdiWriterContext()
		{
			wI();
		}

		// 088's EdiWriterBase.GetStandardId.
		public abstract int wc();

		// 088's EdiWriterBase.ConfigureDelimiters: the standard's default delimiters.
		public abstract void nw(EdiDelimiters delimiters);

		// 088's GetSenderId, GetSenderQualifier, GetReceiverId, GetSegmentTag: the envelope values read off a header.
		public abstract string ns(EdiSegment segment);
		public abstract string nx(EdiSegment segment);
		public abstract string nk(EdiSegment segment);
		public abstract string np(EdiSegment segment);

		// 088's EdiWriterBase.ValidateSegment.
		public abstract void nD(EdiSegment segment);

		// 088's EdiWriterBase.ParseEnvelope: the interchange header read from its text.
		public abstract EdiSegment MF(X12ItemFactory factory, string input);

		// 088's EdiWriterBase.GetSchema: the definition of a control segment's tag.
		public abstract SegmentSchema nz(string segmentName);

		// 088's EdiWriterBase.GetControlHeader: the text written before the first interchange.
		public abstract string wL();

		// 088's SetOpeningSchema, ResetClosing, BuildHeader: the interchange, group and transaction headers.
		public abstract void Ta(EdiSegment segment);
		public abstract void TO(EdiSegment segment);
		public abstract void Gq(InterchangeSchema schema, string transactionType, EdiSegment header);

		// 088's EdiWriterBase.ValidateControlNumber.
		public abstract void Tr(EdiSegment segment);

		// 088's EdiWriterBase.IsVersionSupported.
		public virtual bool wh()
		{
			return true;
		}

		// 088's EdiWriterBase.GetMessageVersion / SetMessageVersion.
		public string wY()
		{
			return messageVersion;
		}

		public void TG(string version)
		{
			messageVersion = version ?? "";
		}

		// 088's EdiWriterBase.Reset: the state of a document.
		public virtual void we()
		{
			messageVersion = "";
		}

		// 088's EdiWriterBase.Reset2: the defaults.
		public virtual void wI()
		{
			nw(delimiters);
		}

		// 088's EdiWriterBase.GetDelimiters / ApplyDelimiters.
		public EdiDelimiters W()
		{
			return delimiters;
		}

		protected internal virtual void TV(EdiDelimiters value)
		{
			if (value != delimiters)
			{
				delimiters.Yz(value);
			}
		}

		// 088's EdiWriterBase.IsStrictMode / SetStrictMode.
		public bool l()
		{
			return strictMode;
		}

		public virtual void TU(bool enabled)
		{
			strictMode = enabled;
		}

		// 088's EdiWriterBase.SwapLeadingElements: the interchange trailer (tag, definition, count, the header's control number).
		public virtual void GJ(EdiSegment header, EdiSegment trailer, int count)
		{
			trailer.f(p[5]);
			trailer.N(nz(p[5]));
			trailer.m(0, count.ToString(CultureInfo.InvariantCulture));
			trailer.m(1, header == null ? "" : ns(header));
		}

		// 088's EdiWriterBase.IsInterchangeHeader, IsGroupHeader, IsTransactionHeader.
		public bool TJ(string tag)
		{
			return IsTag(0, tag);
		}

		public bool Tq(string tag)
		{
			return IsTag(1, tag);
		}

		public bool Tc(string tag)
		{
			return IsTag(2, tag);
		}

		private bool IsTag(int index, string tag)
		{
			return p[index].Length > 0 && p[index].Equals(tag);
		}
	}
}
