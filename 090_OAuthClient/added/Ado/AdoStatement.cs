// The statement runtime of the REST driver, called by RESTCommand, DataStatement, StatementBatch
// and MetadataStatement (MultipleResultSet.cs/MetadataStatement.cs); its twin is 087's SqlStatementExecutor (and
// 088's Statements, 089's StatementBase): a statement holds its parser (w), the connection it runs on (irp), its
// parameters (O), timeouts, behaviour and context variables, and runs its query through the data access of the
// connection. The short names are RESTCommand's: t the query timeout, N/D the command timeout, r the reader
// behaviour, j/nnU the parser, P/F(connection) the connection, F() the bound table, B() the table the parser names,
// nnK runs (ExecuteBatch), nQf cancels and V tells it, nQU closes (CloseAll), x the context variables, nQs
// prepares, nQG the flags of what the statement needs (CollectFlags: 2 an opened connection, 4 a valid licence),
// nQA binds the table again.
using System;
using System.Collections;
using EvdeFen.Sql;

namespace OAuthClient
{
	internal abstract partial class AdoStatement
	{
		protected internal IConnection irp;
		protected internal SqlParser w;
		protected internal int irt;
		protected internal QueryParameterCollection O = new QueryParameterCollection();
		protected internal IDataStatement statement;
		protected internal SqlTable table;
		protected internal int queryTimeout;
		protected internal int behavior;
		protected internal Hashtable contextVariables = new Hashtable();
		internal volatile bool cancelRequested;

		/// <summary>The flags of the statement kind (087's FetchSize 6: an opened connection and a valid licence).</summary>
		protected internal int flags = 6;

		/// <summary>
		/// Runs the bound statement and gives its result: the query runs through the connection's data access chain
		/// (StatementBatch and MetadataStatement give their own).
		/// </summary>
		protected internal virtual IResultSet OpenResultSet()
		{
			IDataAccess access = this.irp.Uf();
			if (this.statement == null)
			{
				this.statement = this.CreateStatement();
			}
			else
			{
				this.statement.SetQueryParameters(this.O);
			}
			return access.ExecuteQuery(this.statement, this.O, this.behavior);
		}

		/// <summary>Binds the table the parser names.</summary>
		protected internal virtual void BindTable()
		{
			this.table = this.B();
		}

		/// <summary>
		/// Runs the statement with the parameters: the parameter values are bound, the table bound, the result made.
		/// An error that is not a MIROREL error is given as an EvdeFenStatement error.
		/// </summary>
		public virtual IResultSet ExecuteBatch(QueryParameterCollection parameters)
		{
			this.O = parameters ?? new QueryParameterCollection();
			this.cancelRequested = false;
			try
			{
				if (this.statement == null)
				{
					this.BindTable();
				}
				IResultSet rs = this.OpenResultSet();
				if (rs == null)
				{
					rs = this.CreateNullResult();
				}
				return rs;
			}
			catch (Exception ex)
			{
				if (ex is MelmeTro.MIRORELException)
				{
					throw;
				}
				throw new MelmeTro.MIRORELException("EvdeFenStatement", ex.Message, ex);
			}
		}

		/// <summary>The result of a statement kind that has none: refused.</summary>
		protected internal virtual IResultSet CreateNullResult()
		{
			throw new MelmeTro.MIRORELException("ExecuteException", ErrorFactory.c("The query cannot be executed: {0} is not supported.", new object[] { this.w == null ? "" : this.w.GetStatementType().ToString() }));
		}

		/// <summary>What the statement needs before it runs (2 an opened connection, 4 a valid licence).</summary>
		public virtual int CollectFlags()
		{
			return this.flags;
		}

		/// <summary>Closes the engine statement; the statement can run again.</summary>
		public virtual void CloseAll()
		{
			if (this.statement != null)
			{
				this.statement.Close();
				this.statement = null;
			}
		}

		/// <summary>The table the parser names: none for a parser without a statement, else the statement's table.</summary>
		internal SqlTable B()
		{
			if (this.w == null || this.w.GetStatement() == null)
			{
				return null;
			}
			return this.w.GetStatement().GetTable();
		}

		public IResultSet nnK(QueryParameterCollection parameters) { return this.ExecuteBatch(parameters); }

		public int nQG() { return this.CollectFlags(); }

		public void nQU() { this.CloseAll(); }

		public SqlParser j() { return this.w; }

		public virtual void nnU(SqlParser parser) { this.w = parser; }

		public IConnection P() { return this.irp; }

		public void F(IConnection connection) { this.irp = connection; }

		public SqlTable F() { return this.table; }

		public int N() { return this.irt; }

		public void D(int timeout) { this.irt = timeout; }

		public void t(int timeout)
		{
			this.queryTimeout = timeout;
			if (this.statement != null)
			{
				this.statement.SetTimeout(timeout);
			}
		}

		public void r(int readerBehavior) { this.behavior = readerBehavior; }

		public void x(Hashtable variables) { this.contextVariables = variables ?? new Hashtable(); }

		public bool V() { return this.cancelRequested; }

		/// <summary>Cancels the running statement through the data access; V tells it from then on.</summary>
		public virtual void nQf()
		{
			this.cancelRequested = true;
			if (this.irp != null && this.statement != null)
			{
				this.irp.Uf().CancelQuery(this.statement);
			}
		}

		/// <summary>Prepares the statement when the connection allows prepared statements (AllowPreparedStatement).</summary>
		public virtual void nQs()
		{
			if (this.irp != null && this.irp.Uf() != null && StringUtil2.ParseBool(this.irp.GetConnectionProperty("AllowPreparedStatement"), false))
			{
				this.BindTable();
				this.statement = this.CreateStatement();
				this.irp.Uf().PrepareQuery(this.statement);
			}
		}

		/// <summary>Binds the table again (the connection changed).</summary>
		public void nQA() { this.BindTable(); }

		/// <summary>The engine statement of the query over the connection's data access, with the timeout and parameters.</summary>
		protected internal IDataStatement CreateStatement()
		{
			IDataStatement created = this.irp.Uf().CreateStatement(new SQLQuery(this.w, this.irt));
			created.SetTimeout(this.queryTimeout);
			created.SetQueryParameters(this.O);
			return created;
		}
	}

	/// <summary>A statement of SQL text: its query runs through the connection's data access chain.</summary>
	internal class QueryStatement : AdoStatement
	{
		public QueryStatement(IConnection connection, SqlParser parser)
		{
			this.irp = connection;
			this.w = parser;
		}
	}

	/// <summary>A stored procedure by name (CommandType.StoredProcedure): runs as EXEC name; q gives its parameters.</summary>
	internal partial class ProcedureStatement : QueryStatement
	{
		private readonly string procedure;
		private ProcedureParameterList parameters;

		public ProcedureStatement(IConnection connection, string procedure) : base(connection, new SqlParser("EXEC " + procedure))
		{
			this.procedure = procedure;
		}

		/// <summary>The parameters of the procedure, read once from the connection's data access.</summary>
		public ProcedureParameterList q()
		{
			if (this.parameters == null)
			{
				SqlTable name = new SqlTable(this.procedure);
				SpParameterInfo[] found = this.irp.Uf().GetProcedureParameters(name.GetCatalog(), name.GetSchema(), name.GetName());
				this.parameters = new ProcedureParameterList(found ?? new SpParameterInfo[0]);
			}
			return this.parameters;
		}
	}

	/// <summary>Makes the statements of a connection: Tm gives the statement of a command's type and text.</summary>
	internal abstract class StatementFactory
	{
		public virtual AdoStatement Tm(IConnection connection, int commandType, string text)
		{
			if (commandType == (int)System.Data.CommandType.StoredProcedure)
			{
				return new ProcedureStatement(connection, text);
			}
			return new QueryStatement(connection, SqlParser.Parse(text));
		}
	}
}
