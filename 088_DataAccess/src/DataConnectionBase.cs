using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.CData.GoogleAnalytics;
using System.Data.Common;
using EvdeFen.Sql;

namespace DataAccess
{
	/// <summary>
	/// The base of the ADO.NET connection (GoogleAnalyticsConnection, GoogleAnalyticsDataAdapter's connection), the
	/// twin of 087's readable AdoConnectionBase: it holds the connection string, the connection's properties
	/// (PropertyManagerInternal, 087's connectionOptions) and its engine connection econ (087's innerConnection), which Open
	/// takes from ConnectionPoolManager and Close gives back; it passes the engine's log lines to the Log handlers and its
	/// schema transforms to the SyncTransformSchema handlers, and runs the commit, rollback, test and Config calls.
	/// </summary>
	public abstract partial class DataConnectionBase : DbConnection, IProgressListener, ITransformEvents
	{
		// GoogleAnalyticsConnection's Log event: a log line of the engine with its level (087's ConnectionEventHandler over ValueEventArgs(level, message)).
		public delegate void LogEventHandler(object sender, MessageEventArgs e);

		// The connection string as given (GoogleAnalyticsConnection's constructor and ConnectionString setter); the pools are keyed by it.
		internal string connectionString;

		// GoogleAnalyticsConnection.Initialize makes it (new Sql(edition)); Open replaces it with the pool's open one.
		internal Sql econ;

		// The handlers of GoogleAnalyticsConnection's Log and SyncTransformSchema events (087's logSink and transformHandler).
		internal LogEventHandler logHandler;

		internal SyncTransformEventHandler schemaTransformEventHandler;

		// SetCustomLogger: the engine reads it as its "CustomizedLog" property (ProviderConnection's logger set-up).
		internal object customLogger;

		// The user-typed properties of the connection string builder, taken once by GoogleAnalyticsConnection.InitializeProperties.
		internal ColumnIndex userProperties;

		private readonly ColumnIndex properties = new ColumnIndex();

		private readonly System.Collections.Hashtable configValues = new System.Collections.Hashtable();

		// The connection's properties by their lower-case names (Attach and SetConnectionProperty fill it; Initialize and Open hand it to the engine).
		internal ColumnIndex PropertyManagerInternal
		{
			get { return this.properties; }
		}

		// GoogleAnalyticsConnection overrides these three as 087's ConnectConnection overrides AdoConnectionBase's: its builder,
		// its engine connection (made on first use) and the making of it.
		internal abstract DbConnectionStringBuilder ConnString { get; }

		internal abstract ProviderConnection DataConnection { get; }

		internal virtual void Initialize()
		{
		}

		// 087's AdoConnectionBase.Dispose: a disposed connection is closed.
		protected override void Dispose(bool disposing)
		{
			try
			{
				this.Close();
			}
			catch (Exception)
			{
			}
			base.Dispose(disposing);
		}

		// 087's AdoConnectionBase.Open: the engine connection of the pool of this connection string, with the log sink and custom logger.
		public override void Open()
		{
			if (this.customLogger != null)
			{
				this.properties.Y(StringUtil.aw("CustomizedLog"), this.customLogger);
			}
			this.econ = ConnectionPoolManager.GetInstance().Acquire(ProviderSettings.EditionName, this.connectionString, this.properties, this.ConnString, this.logHandler == null ? null : this);
			if (this.schemaTransformEventHandler != null)
			{
				this.econ.SetTransformEvents(this);
			}
		}

		// 087's AdoConnectionBase.Close: the engine connection goes back to its pool (or closes); calling it again does nothing.
		public override void Close()
		{
			if (this.econ != null)
			{
				ConnectionPoolManager.GetInstance().Release(this.econ);
				this.econ = null;
			}
		}

		// The ConnectionString setter: the engine connection of the old string is let go, so the next use builds one from the new string.
		internal void ResetConnection()
		{
			this.Close();
		}

		// GoogleAnalyticsCommand and GoogleAnalyticsBatchCommand: the engine connection, null before Initialize or Open.
		internal ProviderConnection GetMainDbAccess()
		{
			return this.econ;
		}

		// GoogleAnalyticsBatchCommand's name for the same connection.
		internal ProviderConnection GetProviderConnection()
		{
			return this.econ;
		}

		// GoogleAnalyticsCommand locates its statement through the live connection's statement cache (its default connection's GetStatementCache).
		internal IRowLocator GetConnection()
		{
			return this.DataConnection.GetStatementCache();
		}

		// GoogleAnalyticsBatchCommand's name for the same statement cache.
		internal IRowLocator GetFactory()
		{
			return this.GetConnection();
		}

		// GoogleAnalyticsCommand.Prepare: a statement of the command's type and text on this connection (087's CreateLogEntry).
		internal QueryExecutor CreateStatement(int commandType, string commandText)
		{
			return this.GetFactory().LocateRow(this.DataConnection, commandType, commandText);
		}

		// GoogleAnalyticsTransaction.Commit (087's AdoConnectionBase.ExecuteCommand).
		internal void U()
		{
			try
			{
				if (this.State != ConnectionState.Open)
				{
					throw ExceptionFactory.Create(201, "Cannot execute a command on a closed connection.");
				}
				this.econ.CommitTransaction();
			}
			catch (Exception exception)
			{
				throw ExceptionFactory.Wrap(exception);
			}
		}

		// GoogleAnalyticsTransaction.Rollback (087's AdoConnectionBase.ExecuteStatement).
		internal void n()
		{
			try
			{
				if (this.State != ConnectionState.Open)
				{
					throw ExceptionFactory.Create(201, "Cannot execute a command on a closed connection.");
				}
				this.econ.RollbackTransaction();
			}
			catch (Exception exception)
			{
				throw ExceptionFactory.Wrap(exception);
			}
		}

		/// <summary>
		/// GoogleAnalyticsConnection.GetLastResult (087's AdoConnectionBase.GetLastRowValues): the values of the last row of the
		/// last result by name; a name with several values is given as name#1, name#2, ...; a "prefix:name" key is also given
		/// under its short name when the row declares the prefix and has no key of that name. Empty with no connection or rows.
		/// </summary>
		internal Hashtable GetLastResultInternal()
		{
			Hashtable hashtable = new Hashtable();
			ResultSetState state = this.econ == null ? null : this.econ.GetEventHub();
			ItemList2<ConnectionProperties2> rows = state == null ? null : state.GetLastResults();
			if (rows == null || rows.Count == 0)
			{
				return hashtable;
			}
			ConnectionProperties2 lastRow = rows[rows.Count - 1];
			ObjectList prefixes = ((MirorelItemView)lastRow).GetRow().GetNamespacePrefixes();
			List<string> names = new List<string>(lastRow.GetNames());
			foreach (string text in lastRow.GetNames())
			{
				int num = text.IndexOf(":");
				string shortName = null;
				if (num > -1)
				{
					shortName = text.Substring(num + 1);
					if (!prefixes.Contains(text.Substring(0, num)))
					{
						shortName = null;
					}
				}
				int count = lastRow.GetCount(text);
				for (int i = 0; i < count; i++)
				{
					if (count == 1)
					{
						if (shortName != null && !names.Contains(shortName))
						{
							hashtable.Add(shortName, lastRow.GetValueAt(text, i));
						}
						hashtable.Add(text, lastRow.GetValueAt(text, i));
					}
					else
					{
						if (shortName != null && !names.Contains(shortName))
						{
							hashtable.Add(shortName + "#" + (i + 1), lastRow.GetValueAt(text, i));
						}
						hashtable.Add(text + "#" + (i + 1), lastRow.GetValueAt(text, i));
					}
				}
			}
			return hashtable;
		}

		// GoogleAnalyticsConnection.TestConnection (087's AdoConnectionBase.TestConnection2).
		internal void TestConnectionInternal()
		{
			if (this.econ == null || !this.econ.IsOpen())
			{
				throw ExceptionFactory.Create(201, "A connection must be opened before it can be tested.");
			}
			this.econ.TestConnection();
		}

		/// <summary>
		/// GoogleAnalyticsConnection.Config (087's AdoConnectionBase.GetSetConnectionProperty): an entry with no value reads
		/// the setting, one with a value writes it and gives "". Timeout and FlatProcedureResults are the engine's; other
		/// names are kept per connection.
		/// </summary>
		internal string ApplyConfiguration(ConfigurationReader entry)
		{
			if (entry.D("Timeout"))
			{
				if (entry.o())
				{
					return StringUtil.ay(this.DataConnection.GetTimeoutSeconds());
				}
				this.DataConnection.SetConnectionProperty("Timeout", entry.b());
			}
			else if (entry.D("FlatProcedureResults"))
			{
				if (entry.o())
				{
					return this.DataConnection.IsSuppressed() ? "True" : "False";
				}
				this.DataConnection.SetIsSuppressed(entry.h());
			}
			else
			{
				string key = StringUtil.aw(entry.GetName());
				if (this.configValues.ContainsKey(key))
				{
					if (entry.o())
					{
						return (string)this.configValues[key];
					}
					this.configValues[key] = entry.J();
				}
				else if (!entry.o())
				{
					this.configValues.Add(key, entry.J());
				}
			}
			return "";
		}

		// The engine's log lines (ProviderConnection.SetLogSink; FileLogger reports each line with its level) go to the Log handlers (087's IValueWriter.WriteValue).
		void IProgressListener.ReportProgress(string message, int level)
		{
			if (this.logHandler != null)
			{
				this.logHandler(this, new MessageEventArgs(level, message));
			}
		}

		// The engine's schema transforms (ProviderConnection.SetTransformEvents) go to the SyncTransformSchema handlers (087's ITransformListener.OnTransform).
		void ITransformEvents.FireTransformSchema(TransformEventArgs e)
		{
			if (this.schemaTransformEventHandler != null)
			{
				this.schemaTransformEventHandler(this, e);
			}
		}
	}
}
