/*
 * Relays the VL, Fs and Gr callbacks of LogSinkBase to the owner's Fk, Fp and GG when the owner is
 * a LogTarget; with any other owner they are dropped.
 */
namespace ODataProvider
{
	internal sealed class LoggerForwarder : LogSinkBase
	{
		private LogTarget target = null;

		public LoggerForwarder(object owner, object config)
			: base(owner, config)
		{
			if (owner is LogTarget)
			{
				this.target = (LogTarget)owner;
			}
		}

		public override void VL(int level, string message)
		{
			if (this.target != null)
			{
				this.target.Fk(level, message);
			}
		}

		public override void Fs(string name, string value)
		{
			if (this.target != null)
			{
				this.target.Fp(name, value);
			}
		}

		public override void Gr(string name, string value, int count)
		{
			if (this.target != null)
			{
				this.target.GG(name, value, count);
			}
		}
	}
}
