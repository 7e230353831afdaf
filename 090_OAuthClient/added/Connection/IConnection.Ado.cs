// The members of IConnection that the ADO connection (RESTConnection over ConnectionBase2)
// calls: the connection time-out gS (its Timeout property, 60 seconds
// by default, as ProviderOperation reads it), an engine option as a flag bJ, a number property
// with a fallback bb, the transactions W (isolation level) and u (begin) of the access the
// connection runs on, the row limit Q (0: none), the schema definition Sn that the program
// gives, the process-wide token store factory g that the program sets, and the state of the
// last results GetEvaluationContext (QueryResultState, as the hub's interface names it).
using EvdeFen.Sql;

namespace OAuthClient
{
	internal abstract partial class IConnection
	{
		private static TokenStoreFactory tokenStoreFactory;
		private ISchemaProvider schemaDefinition;
		private QueryResultState resultState;

		/// <summary>The row limit of the connection; 0 sets none.</summary>
		internal int Q;

		/// <summary>The factory of the statements that run on this connection (RESTCommand's name for GetSessionOptions).</summary>
		public StatementFactory UX() { return this.GetSessionOptions(); }

		public int gS() { return this.GetIntProperty("Timeout", 60); }

		/// <summary>An engine option read as a flag ("true"/"false", "1"/"0", "yes"/"no"); the fallback when not set.</summary>
		public bool bJ(DbOptions option, bool fallback)
		{
			object value = this.LL(option);
			if (value is bool)
			{
				return (bool)value;
			}
			return value == null ? fallback : StringUtil2.kd(System.Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture), fallback);
		}

		public int bb(string name, int fallback) { return this.GetIntProperty(name, fallback); }

		public void W(int isolationLevel) { this.Uf().SetIsolationLevel(isolationLevel); }

		public void u() { this.Uf().BeginTransaction(); }

		/// <summary>Sets the schema definition that the program gives (null removes it).</summary>
		public void Sn(ISchemaProvider definition) { this.schemaDefinition = definition; }

		/// <summary>The state of the connection's last results (made on first use).</summary>
		public QueryResultState GetEvaluationContext()
		{
			if (this.resultState == null)
			{
				this.resultState = new QueryResultState(this);
			}
			return this.resultState;
		}

		/// <summary>Sets the token store factory of every connection of the process.</summary>
		public static void g(TokenStoreFactory factory) { tokenStoreFactory = factory; }

		/// <summary>
		/// The converter of provider-specific values that the readers of this connection use (087's
		/// GetDataTypeExtension): the first access of the chain the connection runs on that is one, else none.
		/// </summary>
		public IDataTypeExtension gb()
		{
			for (IDataAccess access = this.Uf(); access != null; access = access.GetNext())
			{
				if (access is IDataTypeExtension)
				{
					return (IDataTypeExtension)access;
				}
			}
			return null;
		}

		/// <summary>The date settings of the connection: irh, dates given as parameters are converted to GMT (ConvertDatetimeToGMT).</summary>
		internal DateSettings ips { get { return new DateSettings(this.GetBoolProperty("ConvertDatetimeToGMT", false)); } }

		internal sealed partial class DateSettings
		{
			internal readonly bool irh;

			internal DateSettings(bool toGmt) { this.irh = toGmt; }
		}
	}

	/// <summary>The driver's time constants: h, the ticks of the day a time-only value stands on (1970-01-01, as 087's UnixEpochTicks).</summary>
	internal static partial class TimeConstants
	{
		internal static readonly long h = 621355968000000000L;
	}
}
