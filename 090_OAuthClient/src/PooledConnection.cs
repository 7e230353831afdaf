/*
 * A connection that carries pool bookkeeping: a state (idle, active, disposed or pending return),
 * creation and idle times, and the owning pool. The owning pool is null for connections built
 * outside a pool. Context values can be copied out and written back.
 */
using EvdeFen.Sql;

namespace OAuthClient
{
	internal class PooledConnection: IConnection, IOperationStarter
	{
		public static readonly int StateIdle = 0;

		public static readonly int StateActive = 1;

		public static readonly int StateDisposed = 2;

		public static readonly int StatePendingReturn = 3;

		/// <summary>
		/// Starts at StateIdle, since 0 is the int default.
		/// </summary>
		private int state;

		private long idleSince;

		private long createdAt;

		private ConnectionPool2 owningPool;

		public PooledConnection(string name)
			: base(name)
		{
			createdAt = BufferCopy.V();
		}

		public override StatementFactory GetSessionOptions()
		{
			return new QueryCommandFactory();
		}

		public int GetPoolState()
		{
			return state;
		}

		public long GetIdleSince()
		{
			return idleSince;
		}

		public long GetCreatedAt()
		{
			return createdAt;
		}

		public void SetPoolState(int value)
		{
			state = value;
		}

		public void SetIdleSince(long value)
		{
			idleSince = value;
		}

		public override void nQQ()
		{
			if (!yH().Y())
			{
				base.nQQ();
			}
		}

		internal ConnectionPool2 GetOwningPool()
		{
			return owningPool;
		}

		public HeaderCollection CaptureContextValues()
		{
			HeaderCollection values = new HeaderCollection();
			AttributeEnumerator enumerator = ContextValues.W();
			while (enumerator.nwb())
			{
				string text = (string)enumerator.nwm();
				values.t(text, ContextValues.N(text));
			}
			return values;
		}

		/// <summary>
		/// The values are cleared first, so keys missing from the snapshot do not survive.
		/// </summary>
		public void RestoreContextValues(HeaderCollection values)
		{
			ContextValues.Clear();
			AttributeEnumerator enumerator = values.E();
			while (enumerator.nwb())
			{
				string text = (string)enumerator.nwm();
				ContextValues.S(text, values.k(text));
			}
		}

		internal void SetOwningPool(ConnectionPool2 pool)
		{
			owningPool = pool;
		}

		/// <summary>
		/// If H() holds, nQm marks the connection disposed, which also skips the pending-return
		/// branch. Otherwise an idle connection that has an owning pool moves to
		/// StatePendingReturn.
		/// </summary>
		public void StartOperationNow()
		{
			if (state != StateDisposed)
			{
				if (base.H())
				{
					nQm();
				}
				if (owningPool != null && state == StateIdle)
				{
					state = StatePendingReturn;
				}
			}
		}

		public override void nQm()
		{
			// The state is set before the base call, so it reads as disposed even if that call
			// throws.
			state = StateDisposed;
			base.nQm();
		}
	}
}
