/*
 * Encryptor subclass whose status and event callbacks go to the owning SessionLog when there is
 * one and are dropped otherwise.
 */
namespace DataAccess
{
	internal sealed class PrimaryLogForwarder : JweEncryptor
	{
		private SessionLog log;

		public PrimaryLogForwarder(object owner, object settings) : base(owner, settings)
		{
			if (owner is SessionLog)
			{
				this.log = (SessionLog)owner;
			}
		}

		/// <summary>
		/// Status goes to QG, recipient events to QI and encrypted-part events to By.
		/// </summary>
		public override void ReportStatus(int code, string message)
		{
			if (this.log != null)
			{
				this.log.QG(code, message);
			}
		}

		public override void OnRecipientAdded(string name, string value)
		{
			if (this.log != null)
			{
				this.log.QI(name, value);
			}
		}

		public override void OnEncryptedPart(string name, string value, int level)
		{
			if (this.log != null)
			{
				this.log.By(name, value, level);
			}
		}
	}
}
