/*
 * Verifier subclass whose status and event callbacks go to the owning SessionLog when there is one
 * and are dropped otherwise.
 */
namespace DataAccess
{
	internal sealed class SecondaryLogForwarder : JwsVerifier
	{
		private SessionLog log;

		public SecondaryLogForwarder(object owner, object settings) : base(owner, settings)
		{
			if (owner is SessionLog)
			{
				this.log = (SessionLog)owner;
			}
		}

		/// <summary>
		/// Status goes to QG, certificate events to Qm and verification events to By.
		/// </summary>
		public override void ReportStatus(int code, string message)
		{
			if (this.log != null)
			{
				this.log.QG(code, message);
			}
		}

		public override void OnCertificateEvent(string name, string value)
		{
			if (this.log != null)
			{
				this.log.Qm(name, value);
			}
		}

		public override void OnVerificationEvent(string name, string value, int level)
		{
			if (this.log != null)
			{
				this.log.By(name, value, level);
			}
		}
	}
}
