namespace DataAccess
{
	// IEbmsSettings under this component's own names, one line each: the one method of each shape it has (a header or
	// message field written into a buffer; a named block of bytes handed on).
	internal partial class As2Sender
	{
		bool IEbmsSettings.QP(TextBuffer2 output, string name) { return ProvideHeaderValue(output, name); }
		void IEbmsSettings.Qd(string key, byte[] data) { ForwardPayloadLog(key, data); }
	}
}
