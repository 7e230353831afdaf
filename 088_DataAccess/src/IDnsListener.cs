namespace DataAccess
{
	/// <summary>
	/// The events of the DNS components (DataAccess.DnsAndCertificates.cs's TcpTransport and StreamTransport, the DnsClient of
	/// System.Data.EvdeFen.CODE.internal_dns.DnsClient.version_big.cs), which take their owner as listener when it is one and
	/// which no class implements (as the listeners of src/ComponentListeners.cs): an error's code and text, a
	/// transport's message with its host and port, the server certificate to accept (the answer in accept[0]), a query's
	/// result (its id, domain, status, whether the answer is authoritative), the log line.
	/// </summary>
	internal interface IDnsListener
	{
		void BH(int code, string description);
		void yr(string host, int port, string message);
		void r(string host, int port, byte[] certificate, string subject, string issuer, string status, bool[] accept);
		void XN(int requestId, string domain, int code, string description, bool authoritative);
		void yH(int level, string message, string category);
	}
}
