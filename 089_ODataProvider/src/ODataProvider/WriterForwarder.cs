/*
 * Relays the VL, Fx and GV callbacks of TraceSinkBase to the owner's Fk, FD and GG when the owner
 * is a LogTarget; with any other owner they are dropped. Unlike LoggerForwarder, its second
 * callback maps to FD rather than Fp.
 */
namespace ODataProvider
{
	internal sealed class WriterForwarder : TraceSinkBase
	{
		private LogTarget target = null;

		public WriterForwarder(object owner, object config)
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

		public override void Fx(string name, string value)
		{
			if (this.target != null)
			{
				this.target.FD(name, value);
			}
		}

		public override void GV(string name, string value, int count)
		{
			if (this.target != null)
			{
				this.target.GG(name, value, count);
			}
		}
	}
}
