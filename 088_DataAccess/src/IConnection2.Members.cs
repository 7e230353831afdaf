namespace DataAccess
{
	// IConnection2's members (TlsHandshake's calls) over each implementer's readable methods of the same place and shape.
	internal abstract partial class BufferedSocketConnection
	{
		int IConnection2.Nd(byte[] data, int offset, int count) { return EnqueueData(data, offset, count); }

		void IConnection2.XO(byte[] data, int offset, int count, int mode, int tag) { SendTagged(data, offset, count, mode, tag); }

		void IConnection2.uW(byte[] data) { SendStored(data); }

		void IConnection2.uc(EdiException error) { OnFailure(error); }

		void IConnection2.Lu() { OnIdle(); }

		void IConnection2.uL(bool close) { DetachDataSink(close); }

		void IConnection2.LW() { PumpReceive(); }
	}

	internal sealed partial class TlsOptionsHandler
	{
		int IConnection2.Nd(byte[] data, int offset, int count) { return WriteBytes(data, offset, count); }

		void IConnection2.XO(byte[] data, int offset, int count, int mode, int tag) { WriteBuffer(data, offset, count, mode, tag); }

		void IConnection2.uW(byte[] data) { HandleEmptyRecord(data); }

		void IConnection2.uc(EdiException error) { OnStatusReceived(error); }

		void IConnection2.Lu() { NotifyHandshakeStart(); }

		void IConnection2.uL(bool close) { NotifyHandshakeStateChanged(close); }

		void IConnection2.LW() { NotifyClosed(); }

		void ICallbackSink.Qd(string message) { ForwardMessage(message); }

		void ICallbackSink.v(byte[] certificate, string subject, string issuer, string status, bool[] accept) { DispatchCertificates(certificate, subject, issuer, status, accept); }
	}

	internal sealed partial class TlsHandshake2
	{
		int IConnection2.Nd(byte[] data, int offset, int count) { return PeekAvailable(data, offset, count); }

		void IConnection2.XO(byte[] data, int offset, int count, int mode, int tag) { OnHandshakeData(data, offset, count, mode, tag); }

		void IConnection2.uW(byte[] data) { OnSessionTicket(data); }

		void IConnection2.uc(EdiException error) { OnError(error); }

		void IConnection2.Lu() { OnHandshakeComplete(); }

		void IConnection2.uL(bool close) { OnEarlyData(close); }

		void IConnection2.LW() { OnHandshakeDone(); }

		void ICallbackSink.Qd(string message) { OnProtocolSelected(message); }

		void ICallbackSink.v(byte[] certificate, string subject, string issuer, string status, bool[] accept) { ValidateCertificate(certificate, subject, issuer, status, accept); }
	}
}
