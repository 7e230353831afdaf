namespace DataAccess
{
	/// <summary>
	/// What an envelope parse is given besides its text (EdiWriterBase.ParseEnvelope, SegmentParser.SetInput): its callers
	/// only pass it on, none makes one or calls a member of it, so it has none.
	/// </summary>
	internal sealed class EdiLookupContext
	{
	}

	/// <summary>
	/// The events of EdiTranslator's parser (EdiTranslator implements it; EdifactStandard gives its envelope parser none):
	/// no written caller raises one, so it names none.
	/// </summary>
	internal interface IEdiTranslatorEvents
	{
	}

	/// <summary>
	/// The receiver of X12Reader's JSON Scanner (made with the reader and a lock object): the Scanner is held by no part,
	/// so no call shows which of the reader's methods it calls, and it names none.
	/// </summary>
	internal interface IEdiSink
	{
	}

	/// <summary>
	/// The receiver of EdiDocumentWriter's events (it keeps the object it is made with when it is one; EdiTranslator is):
	/// an error (code, message), a validation message (EdiDocumentWriter.ReportMessage's code, message, segment index, tag,
	/// error code, level and element position) and the bytes written.
	/// </summary>
	internal interface EdiEventSink
	{
		// EdiDocumentWriter.OnError.
		void OnError(int code, string message);

		// EdiDocumentWriter.ReportMessage, as its WriteSegment narrows the reporter's arguments.
		void ReportMessage(int code, string message, int segmentIndex, string tag, string errorCode, string level, int position);

		// EdiDocumentWriter.SendBytes.
		void OnData(byte[] data);
	}

	/// <summary>
	/// The listener of EdiTranslator's translation events (kept when the object EdiTranslator is made with is one), under the
	/// names and argument lists of EdiTranslator's Raise* and Notify* methods, which call them one to one.
	/// </summary>
	internal interface IEdiEventListener
	{
		// OnError (ConnectionBase's error event, which EdiTranslator overrides): code, message.
		void rt(int code, string message);

		// NotifyTemplateMissing: the schema name and version.
		void rB(string name, string version);

		// WriteSegment and ReportMessage: code, message, segment index, tag, position ("000"), error code, level, element position.
		void y(int code, string message, int line, string tag, string position, string errorCode, string level, int index);

		// RaiseStartInterchange, RaiseEndInterchange: tag, control number, text.
		void Bs(string tag, string controlNumber, string text);
		void Bj(string tag, string controlNumber, string text);

		// RaiseStartTransaction: tag, control number, transaction name, text.
		void yd(string tag, string controlNumber, string name, string text);

		// RaiseStartLoop, RaiseEndLoop.
		void Gd(string name);
		void IA();

		// RaiseSegmentStart, RaiseSegmentEnd: tag, control number, count, text.
		void yZ(string tag, string controlNumber, int count, string text);
		void tO(string tag, string controlNumber, int count, string text);

		// RaiseElementStart: tag, control number, text; RaiseElementEnd: tag, name, loop, text.
		void BG(string tag, string controlNumber, string text);
		void tX(string tag, string name, string loop, string text);
	}
}
