// The ADO.NET bases of the public REST classes, which RESTConnection, RESTCommand,
// RESTDataAdapter and RESTProviderFactory derive from, as their twins in the other drivers:
// 089's AdoConnection (ODataConnection's base), 087's DbCommandBase and 088's ProviderFactoryBase.
// The short names are the callers': T the log handler, Q the custom logger, aii the transform
// handler, y the pooled data connection, ail the connection string, aim the properties put on
// the connection, ain the user's own properties; N refuses a change once open, u tests the
// connection, H reads or sets a setting, CommitTransaction/RollbackTransaction end the
// transaction of the access the data connection runs on (RESTTransaction's calls), B/D give the data connection and its statement factory.
// x() gives the values of the last result. Not defined here (their callers are out of the build): x(collection,
// restrictions), the schema collections, and l,
// a statement of the factory (AdoStatement/StatementFactory.Tm are empty role types).
using System;
using System.Collections;
using System.Data;
using System.Data.Common;

namespace OAuthClient
{
	public abstract partial class ConnectionBase2 : DbConnection, IKeyValueSink
	{
		public delegate void LogEventHandler(object sender, LogEventArgs e);

		internal LogEventHandler T;
		internal object Q;
		internal Delegate aii;
		internal PooledConnection y;
		internal string ail;
		internal HeaderCollection aim;
		internal HeaderCollection ain;
		private StatementFactory factory;
		private Hashtable settings = new Hashtable();

		internal abstract DbConnectionStringBuilder ConnString { get; }
		internal abstract IConnection DataConnection { get; }

		protected ConnectionBase2()
		{
			this.aim = new HeaderCollection();
		}

		~ConnectionBase2()
		{
			try
			{
				this.Dispose(true);
			}
			catch
			{
			}
		}

		/// <summary>Close errors are ignored so that the base disposal still runs.</summary>
		protected sealed override void Dispose(bool disposing)
		{
			try
			{
				this.Close();
			}
			catch
			{
			}
			base.Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Takes a data connection from the pool for the connection string. The properties of an
		/// earlier data connection are carried over, then the log handler and custom logger.
		/// </summary>
		public override void Open()
		{
			if (this.y != null)
			{
				foreach (string name in this.y.ListConnectionPropertyNames())
				{
					if (!this.aim.ContainsKey(name))
					{
						this.aim[name] = this.y.GetConnectionProperty(name);
					}
				}
			}
			if (this.T != null)
			{
				this.aim["_logsinkevent"] = this;
			}
			if (this.Q != null)
			{
				this.aim["CustomizedLog"] = this.Q;
			}
			this.y = (PooledConnection)ConnectionPool.GetInstance().AcquireConnection(ProviderInfo.editionName, this.ail, this.aim, this.ain);
		}

		/// <summary>Gives the data connection back to its pool; a second call does nothing.</summary>
		public override void Close()
		{
			if (this.y != null)
			{
				ConnectionPool.GetInstance().ReleaseConn(this.y);
				this.y = null;
			}
		}

		/// <summary>The connection string may change only while no data connection is open.</summary>
		internal void N()
		{
			if (this.y != null && ((IConnection)this.y).H())
			{
				throw RestErrorMessages.CreateRestExceptionWithMessage(200, "The connection string cannot be modified after the connection has been opened.");
			}
		}

		/// <summary>Tests the open data connection.</summary>
		internal void u()
		{
			if (this.y == null || !((IConnection)this.y).H())
			{
				throw RestErrorMessages.CreateRestExceptionWithMessage(201, "A connection must be opened before it can be tested.");
			}
			this.y.Uf().TestConnection();
		}

		/// <summary>
		/// A setting without a value reads it, a setting with a value sets it and gives "".
		/// Timeout goes to the data connection; other names are kept here by normalised name.
		/// </summary>
		internal string H(ConnectionConfig config)
		{
			if (StringUtil2.kC("Timeout", config.Name))
			{
				if (config.Value == null)
				{
					return this.DataConnection.GetIntProperty("Timeout", 60).ToString();
				}
				this.DataConnection.SetConnectionProperty("Timeout", config.Value);
				return "";
			}
			string key = StringUtil2.nY(config.Name);
			if (config.Value == null)
			{
				return this.settings.ContainsKey(key) ? (string)this.settings[key] : "";
			}
			this.settings[key] = config.Value;
			return "";
		}

		/// <summary>
		/// The values of the last row of the last results, by name (like 089's GetSchemaValues): a
		/// name that appears once keeps its name, a repeated one gets "#1", "#2", ...; "p:name" is also
		/// given as "name" when p is a namespace prefix of the row and the row has no "name" of its own.
		/// Empty without a data connection or results.
		/// </summary>
		internal Hashtable x()
		{
			Hashtable result = new Hashtable();
			ItemList<MelmeTro.MIRORELItem> rows = this.y == null ? null : this.y.GetEvaluationContext().LoadLastResults();
			if (rows == null || rows.Count == 0)
			{
				return result;
			}
			MelmeTro.MIRORELItem last = rows[rows.Count - 1];
			System.Collections.Generic.List<string> names = new System.Collections.Generic.List<string>(last.ListAttrs());
			foreach (string name in names)
			{
				int separator = name.IndexOf(':');
				string local = null;
				if (separator > -1 && last.GetNamespace(name.Substring(0, separator)) != null)
				{
					local = name.Substring(separator + 1);
				}
				int count = last.GetAttrCount(name);
				for (int i = 0; i < count; i++)
				{
					string suffix = count == 1 ? "" : "#" + (i + 1);
					if (local != null && !names.Contains(local))
					{
						result.Add(local + suffix, last.GetAttr(name, i));
					}
					result.Add(name + suffix, last.GetAttr(name, i));
				}
			}
			return result;
		}

		/// <summary>Commits the transaction of the open data connection.</summary>
		internal void CommitTransaction()
		{
			if (this.State != ConnectionState.Open)
			{
				throw RestErrorMessages.CreateRestExceptionWithMessage(201, "Cannot execute a command on a closed connection.");
			}
			this.y.Uf().CommitTransaction();
		}

		/// <summary>Rolls back the transaction of the open data connection.</summary>
		internal void RollbackTransaction()
		{
			if (this.State != ConnectionState.Open)
			{
				throw RestErrorMessages.CreateRestExceptionWithMessage(201, "Cannot execute a command on a closed connection.");
			}
			this.y.Uf().RollbackTransaction();
		}

		/// <summary>The factory of the statements of the data connection, taken once.</summary>
		internal StatementFactory D()
		{
			if (this.factory == null)
			{
				this.factory = this.DataConnection.GetSessionOptions();
			}
			return this.factory;
		}

		internal IConnection B()
		{
			return this.DataConnection;
		}

		internal virtual void Initialize()
		{
		}

		/// <summary>A log line of the data connection goes to the Log handlers.</summary>
		void IKeyValueSink.SetKeyValue(string message, int level)
		{
			LogEventHandler handler = this.T;
			if (handler != null)
			{
				handler(this, new LogEventArgs(level, message));
			}
		}
	}

	/// <summary>The base of the commands: parameter derivation, SQL parsing, the open reader n.</summary>
	public abstract partial class CDataCommandBase : DbCommand
	{
		internal DbDataReader n;

		internal abstract EvdeFen.Sql.QueryParameterCollection DeriveParameters();

		internal abstract EvdeFen.Sql.SqlParser GetSqlParser(string commandText);

		internal abstract AdoStatement GetCDataStatement();

		internal abstract Hashtable GetContextVariables();

		~CDataCommandBase()
		{
			try
			{
				this.Dispose(true);
			}
			catch
			{
			}
		}

		/// <summary>Close errors are ignored so that the base disposal still runs.</summary>
		protected sealed override void Dispose(bool disposing)
		{
			try
			{
				this.Close();
			}
			catch
			{
			}
			base.Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Close()
		{
		}
	}

	/// <summary>The base of the data adapters: the batch size and the connection of the commands.</summary>
	public abstract partial class DataAdapterBase : DbDataAdapter
	{
		private int updateBatchSize = 1;

		protected abstract ConnectionBase2 GetConnection();

		protected virtual DbException CreateDbException(string message, Exception innerException)
		{
			return RestErrorMessages.BuildRestException(500, message, innerException);
		}

		internal int GetUpdateBatchSize()
		{
			return this.updateBatchSize;
		}

		/// <summary>0 sends every row in one batch; a negative size is refused.</summary>
		internal void SetUpdateBatchSize(int value)
		{
			if (value < 0)
			{
				throw this.CreateDbException("UpdateBatchSize must not be negative.", null);
			}
			this.updateBatchSize = value;
		}
	}

	/// <summary>The base factory of the data provider.</summary>
	public abstract partial class ProviderFactoryBase : DbProviderFactory
	{
	}
}
