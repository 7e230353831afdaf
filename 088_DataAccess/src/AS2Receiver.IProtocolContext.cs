namespace DataAccess
{
	internal partial class AS2Receiver
	{
		// the error event (ReportEvent: OnError) and the message event (ReservedHookB: OnMessageEvent)
		void IProtocolContext.yv(int code, string description) { ReportEvent(code, description); }
		void IProtocolContext.NA(string issuer, string serialNumber, string keyId, string algorithm) { ReservedHookB(issuer, serialNumber, keyId, algorithm); }
	}
}
