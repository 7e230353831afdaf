// The members of IConnection that the ADO connection (RESTConnection over ConnectionBase2)
// calls, written from those calls: the connection time-out gS (its Timeout property, 60 seconds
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

		internal ISchemaProvider GetSchemaDefinition() { return this.schemaDefinition; }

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

		internal static TokenStoreFactory GetTokenStoreFactory() { return tokenStoreFactory; }
	}
}
