namespace DataAccess
{
	sealed partial class SmimeLogAdapter
	{
		// the session's status message ("SMIME: " and the text) and the header hook, which logs nothing
		void IProtocolContext.yv(int code, string description) { LogMessage(code, description); }
		void IProtocolContext.NA(string issuer, string serialNumber, string keyId, string algorithm) { LogHeader(issuer, serialNumber, keyId, algorithm); }
	}
}
