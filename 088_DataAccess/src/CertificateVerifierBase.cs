namespace DataAccess
{
	/// <summary>
	/// CertificateVerifierBase (held by no part): the owner of a CertificateManager that hears its results. The manager
	/// fires each certificate of a validated chain (FireCertChain) and each one listed from a store (FireCertList) before
	/// writing its output line; they reach the handlers CheckChain and AddCertificate, which CertificateStore (DataAccess.DnsAndCertificates.cs)
	/// overrides to take a chain's status and to collect a store's subjects. The store list, progress, status and log events
	/// have no handler in any subclass.
	/// </summary>
	internal abstract class CertificateVerifierBase
	{
		public virtual void CheckChain(byte[] certificate, string subject, string issuer, string algorithm, int status, int depth) { }

		public virtual void AddCertificate(byte[] certificate, string subject, string issuer, string algorithm, bool hasPrivateKey) { }

		public void FireCertChain(byte[] certificate, string subject, string issuer, string algorithm, int status, int depth) { CheckChain(certificate, subject, issuer, algorithm, status, depth); }

		public void FireCertList(byte[] certificate, string subject, string issuer, string algorithm, bool hasPrivateKey) { AddCertificate(certificate, subject, issuer, algorithm, hasPrivateKey); }

		public void FireStoreList(string name, int type, string description, int flags) { }

		public void FireProgress(int percent, string message) { }

		public void FireStatus(string line) { }

		public void FireLog(int level, string message, string category) { }
	}
}
