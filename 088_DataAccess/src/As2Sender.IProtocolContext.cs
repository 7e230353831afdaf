namespace DataAccess
{
	internal partial class As2Sender
	{
		// the error event (ForwardError) and the four-text hook (ReservedHookB, which does nothing)
		void IProtocolContext.yv(int code, string description) { ForwardError(code, description); }
		void IProtocolContext.NA(string issuer, string serialNumber, string keyId, string algorithm) { ReservedHookB(issuer, serialNumber, keyId, algorithm); }
	}
}
