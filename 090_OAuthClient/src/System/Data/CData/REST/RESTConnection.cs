/*
 * Exposes a REST data source through the standard ADO.NET connection, command, transaction and
 * schema APIs, handing the work to a PooledConnection held in the field y. That object is created
 * lazily by Initialize the first time DataConnection is read. Before it is created,
 * InitializeProperties copies the connection-string settings into the aim context values, which it
 * then restores. A license must be accepted before use: the constructor tries an OEMKey pair or an
 * explicit runtime key, and ValidateLicense repeats the check from the builder and connection
 * properties until rtk_pass is set. Open and Close raise StateChange only when the reported state
 * actually changes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.Security;
using EvdeFen.Sql;
using OAuthClient;
using LicenseManager = OAuthClient.LicenseManager;

namespace System.Data.CData.REST
{
	[DesignerAttribute("System.Data.CData.REST.RESTConnectionDesigner, System.Data.CData.REST.Designer, Version=24.0.0.0, Culture=neutral, PublicKeyToken=f57f3fbecba6b076")]
	[ToolboxItemAttribute("System.Data.CData.REST.RESTConnectionToolboxItem, System.Data.CData.REST.Designer, Version=24.0.0.0, Culture=neutral, PublicKeyToken=f57f3fbecba6b076")]
	public class RESTConnection : ConnectionBase2, IDbConnection, IDisposable, ICloneable
	{
		/// <summary>
		/// Handlers are combined into T. Removing the last one while y exists also calls j(null) on
		/// y.
		/// </summary>
		public event ConnectionBase2.LogEventHandler Log
		{
			add
			{
				this.T = (ConnectionBase2.LogEventHandler)Delegate.Combine(this.T, value);
			}
			remove
			{
				this.T = (ConnectionBase2.LogEventHandler)Delegate.Remove(this.T, value);
				if (this.T == null && this.y != null)
				{
					((IConnection)this.y).j(null);
				}
			}
		}

		public event SyncTransformEventHandler SyncTransformSchema
        {
			add
			{
				this.aii = (SyncTransformEventHandler)Delegate.Combine(this.aii, value);
			}
			remove
			{
				this.aii = (SyncTransformEventHandler)Delegate.Remove(this.aii, value);
			}
		}

		[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Content)]
		[CategoryAttribute("REST")]
		[BrowsableAttribute(false)]
		[DefaultValueAttribute("")]
		[DescriptionAttribute("Runtime license key (derived automatically from the development license).")]
		public string RuntimeLicense
		{
			// Returns the cached key when it is non-empty, otherwise asks LicenseManager.g for one
			// and caches it. Any exception from that call is swallowed, so the getter yields ""
			// rather than throwing.
			get
			{
				if (this.rtk != null && this.rtk.Length > 0)
				{
					return this.rtk;
				}
				try
				{
					int err = 0;
					this.rtk = LicenseManager.g(12, typeof(RESTConnection), ref err);
				}
				catch (Exception)
				{
				}
				if (this.rtk != null)
				{
					return this.rtk;
				}
				return "";
			}
			// A null or empty value leaves the stored key unchanged. Assigning "-" first stores
			// "-" and then clears it to null.
			set
			{
				if (value != null && value.Length > 0)
				{
					this.rtk = value;
				}
				if ("-".Equals(value))
				{
					this.rtk = null;
				}
			}
		}

		public bool CheckRuntimeLicense
		{
			// True only when LicenseManager.Y returns 0 for the key already in rtk. It reads the
			// field directly, so it never runs the getter's derivation.
			get
			{
				if (LicenseManager.Y(12, this.rtk) == 0)
				{
					return true;
				}
				return false;
			}
		}

		
		internal override DbConnectionStringBuilder ConnString
		{
			get
			{
				// The first read reuses the builder of an existing pool for the same string. Any
				// later read parses a new builder from ail.
				if (this.connString == null)
				{
					ConnectionPool2 pool = ConnectionPool.GetInstance().FindPool(this.ail);
					if (pool != null && pool.ConnectionStringBuilder != null)
					{
						this.connString = (RESTConnectionStringBuilder)pool.ConnectionStringBuilder;
						return this.connString;
					}
					this.connString = new RESTConnectionStringBuilder(this.ail);
					return this.connString;
				}
				else
				{
					this.connString = new RESTConnectionStringBuilder(this.ail);
					return this.connString;
				}
			}
		}

		public override string ConnectionString
		{
			get
			{
				// Goes through ConnString, so it returns the builder's form of the string rather
				// than the raw text that was assigned.
				return ((RESTConnectionStringBuilder)this.ConnString).ConnectionString;
			}
			set
			{
				// N runs before the new string is stored in ail.
				this.N();
				this.ail = value;
			}
		}

		internal override IConnection DataConnection
		{
			get
			{
				// Reading this, as ConnectionTimeout and Database do, creates the pooled
				// connection even while the connection is closed.
				if (this.y == null)
				{
					this.Initialize();
				}
				return this.y;
			}
		}

		public override int ConnectionTimeout
		{
			get
			{
				return this.DataConnection.gS();
			}
		}

		public override string Database
		{
			get
			{
				return this.DataConnection.GetCatalogName();
			}
		}

		public override string DataSource
		{
			get
			{
				return ProviderInfo.productName;
			}
		}

		protected override DbProviderFactory DbProviderFactory
		{
			get
			{
				return this.ProviderFactory;
			}
		}
		public RESTProviderFactory ProviderFactory
		{
			get
			{
				return RESTProviderFactory.Instance;
			}
		}

		public override string ServerVersion
		{
			get
			{
				return "24.0.8973.0";
			}
		}

		public override ConnectionState State
		{
			get
			{
				// Closed both before Initialize has run and when y reports false from H.
				if (this.y == null || !((IConnection)this.y).H())
				{
					return ConnectionState.Closed;
				}
				return ConnectionState.Open;
			}
		}

		protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
		{
			return this.BeginTransaction(isolationLevel);
		}

		static RESTConnection()
        {
			RESTConnection.licenseManagerLock = new object();
			Messages.SetCulture("en");
		}
		public RESTConnection() : this("")
		{
		}

		public RESTConnection(RESTConnectionStringBuilder settings) : this(settings.ConnectionString, null)
		{
		}

		public RESTConnection(RESTConnectionStringBuilder settings, string rtk) : this(settings.ConnectionString, rtk)
		{
		}

		public RESTConnection(string connectionString) : this(connectionString, null)
		{
		}

		/// <summary>
		/// daysLeft starts at -1 and ail keeps the raw string. A cheap substring test skips parsing
		/// when no OEMKey is present. At the first OEMKey pair, a null value stops the scan. An
		/// accepted key sets rtk_pass and returns, bypassing the explicit-key branch. A rejected
		/// key writes the stack trace to the log file. Every exception in this scan is swallowed.
		/// </summary>
		public RESTConnection(string connectionString, string rtk) 
		{
			this.daysLeft = -1;
			this.ail = connectionString;
			bool flag = false;
			try
			{
				if (!StringUtil2.Tk(connectionString) && connectionString.IndexOf("OEMKey", StringComparison.CurrentCultureIgnoreCase) > -1)
				{
					ConnectionStringParser parser = new ConnectionStringParser(connectionString);
					ConnectionDescriptor descriptor;
					while ((descriptor = parser.ReadNextPair()) != null)
					{
						if (StringUtil2.kC("OEMKey", descriptor.Name))
						{
							string w = descriptor.Kind;
							if (w == null)
							{
								break;
							}
							flag = true;
							if (LicenseManager.N(w))
							{
								this.rtk_pass = true;
								return;
							}
							// Reading the logfile property goes through DataConnection, so this
							// runs Initialize inside the constructor.
							if (StringUtil2.Tk(this.DataConnection.GetConnectionProperty("logfile")))
							{
								break;
							}
							try
							{
								LogWriter.Get(this.DataConnection.GetConnectionProperty("logfile")).Write(0, "Error validating license: " + Environment.StackTrace);
								break;
							}
							catch (Exception)
							{
								break;
							}
						}
					}
				}
			}
			catch (Exception)
			{
			}
			// flag tells D whether an OEMKey pair was seen. This call is outside the try, so a
			// failure in D propagates out of the constructor. With no explicit key, rtk_pass stays
			// false and ValidateLicense decides later.
			if (rtk != null)
			{
				this.rtk = rtk;
				LicenseManager.D(12, typeof(RESTConnection), rtk, flag, ref this.daysLeft);
				this.rtk_pass = true;
				return;
			}
			
        }

		
		private int daysLeft;
		internal RESTConnectionStringBuilder connString;
		private string rtk;
		/// <summary>
		/// Once true, ValidateLicense does nothing.
		/// </summary>
		private bool rtk_pass;
		private RESTTransaction _transaction;
		private static readonly object licenseManagerLock;

		
		public static void RegisterFunction(IFunction function)
		{
			FunctionRegistry.x(function);
		}

		/// <summary>
		/// Opens the connection if needed. When y reports SupportTransaction (false by default),
		/// the isolation level goes to W before u is called. Otherwise the transaction is created
		/// without an isolation level. Only the latest transaction is kept, for Close to dispose.
		/// </summary>
		public RESTTransaction BeginTransaction(IsolationLevel isolationLevel)
		{
			try
			{
				if (this.State != ConnectionState.Open)
				{
					this.Open();
				}
				if (this.y.bJ(DbOptions.SupportTransaction, false))
				{
					this.y.W((int)isolationLevel);
					this.y.u();
					this._transaction = new RESTTransaction(this, isolationLevel);
				}
				else
				{
					this._transaction = new RESTTransaction(this);
				}
			}
			catch (Exception ex)
			{
				throw RestErrorMessages.WrapException(ex);
			}
			return this._transaction;
		}

		
		public override void EnlistTransaction(System.Transactions.Transaction transaction)
		{
		}

		public override void ChangeDatabase(string databaseName)
        {

		}

		public override void Close()
		{
			// A pending transaction is disposed before the base close. Comparing the state before
			// and after means closing an already closed connection raises no event.
			try
			{
				if (this._transaction != null)
				{
					this._transaction.Dispose();
					this._transaction = null;
				}
				ConnectionState state = this.State;
				base.Close();
				if (state != this.State)
				{
					this.OnStateChange(new StateChangeEventArgs(state, this.State));
				}
			}
			catch (Exception ex)
			{
				throw RestErrorMessages.WrapException(ex);
			}
		}

		protected override DbCommand CreateDbCommand()
		{
			return new RESTCommand("", this);
		}

		public RESTCommand CreateCommand()
		{
			return new RESTCommand("", this);
		}

		public override void Open()
		{
			if (this.State == ConnectionState.Open)
			{
				return;
			}
			try
			{
				// Properties are copied only when no pool exists yet for this string.
				if (ConnectionPool.GetInstance().FindPool(this.ail) == null)
				{
					this.InitializeProperties();
				}
				ConnectionState state = this.State;
				base.Open();
				if (state != this.State)
				{
					this.OnStateChange(new StateChangeEventArgs(state, this.State));
				}
			}
			catch (ArgumentException)
			{
				throw;
			}
			catch (DbException)
			{
				throw;
			}
			catch (Exception ex)
			{
				throw RestErrorMessages.WrapException(ex);
			}
		}

		internal override void Initialize()
		{
			// Properties must be copied into aim before the pooled connection exists, because
			// RestoreContextValues reads them.
			this.InitializeProperties();
			this.y = new PooledConnection(ProviderInfo.editionName);
			this.y.RestoreContextValues(this.aim);
		}

		/// <summary>
		/// Requires connString and y to be set, since both are used directly. The key comes from
		/// rtk first, then the builder's RTK, then the "rtk" connection property. An accepted
		/// OEMKey starting with "DataSync_" reloads y.Q from "TrialVersionRowsLimit", with the
		/// current Q as the default. A rejected OEMKey is logged and still falls through to D.
		/// </summary>
		internal void ValidateLicense()
		{
			if (!this.rtk_pass)
			{
				if (!string.IsNullOrEmpty(this.connString.RTK) && string.IsNullOrEmpty(this.rtk))
				{
					this.rtk = this.connString.RTK;
				}
				if (string.IsNullOrEmpty(this.rtk))
				{
					this.rtk = this.y.GetConnectionProperty("rtk");
				}
				bool flag = false;
				string text = this.y.GetConnectionProperty("OEMKey");
				// flag records whether any OEMKey was supplied and is passed on to D.
				if (flag = !StringUtil2.Tk(text))
				{
					if (LicenseManager.N(text))
					{
						this.rtk_pass = true;
						if (StringUtil2.Ef(text, "DataSync_", false))
						{
							this.y.Q = this.y.bb("TrialVersionRowsLimit", this.y.Q);
						}
					}
					else
					{
						string connectionProperty = this.y.GetConnectionProperty("logfile");
						if (!StringUtil2.Tk(connectionProperty))
						{
							try
							{
								LogWriter.Get(connectionProperty).Write(0, "Error validating license: " + Environment.StackTrace);
							}
							catch (Exception)
							{
							}
						}
					}
				}
				if (!this.rtk_pass)
				{
					try
					{
						LicenseManager.D(12, typeof(RESTConnection), this.rtk, flag, ref this.daysLeft);
						this.rtk_pass = true;
					}
					catch (Exception ex)
					{
						string connectionProperty2 = this.y.GetConnectionProperty("logfile");
						if (!StringUtil2.Tk(connectionProperty2))
						{
							try
							{
								LogWriter.Get(connectionProperty2).Write(0, "Error validating license: " + ex.Message);
							}
							catch (Exception)
							{
							}
						}
						throw;
					}
				}
			}
		}

		public Hashtable GetLastResult()
		{
			return this.x();
		}

		public void TestConnection()
		{
			this.u();
		}

		/// <summary>
		/// The value is always stored in aim under nY(name). It is pushed to the live connection
		/// only when y exists and the raw name starts with "_modify_".
		/// </summary>
		public void SetConnectionProperty(string name, object value)
		{
			this.aim.t(StringUtil2.nY(name), value);
			if (this.y != null & name.StartsWith("_modify_"))
			{
				this.y.SetConnectionProperty(StringUtil2.nY(name), string.Concat(value));
			}
		}

		/// <summary>
		/// With no arguments, returns the MetaDataCollections table.
		/// </summary>
		public override DataTable GetSchema()
		{
			return this.GetSchema(SchemaCollectionNames.MetaDataCollections);
		}

		public override DataTable GetSchema(string collection)
		{
			return this.GetSchema(collection, null);
		}

		public override DataTable GetSchema(string collection, string[] restrictions)
		{
			try
			{
				return this.x(collection, restrictions);
			}
			catch (DbException)
			{
				throw;
			}
			catch (Exception ex)
			{
				throw RestErrorMessages.WrapException(ex);
			}
		}

		public string Config(string config)
		{
			ConnectionConfig connectionConfig = new ConnectionConfig(config);
			return this.H(connectionConfig);
		}

		/// <summary>
		/// Pools are keyed by the connection string. A null connection is ignored.
		/// </summary>
		public static void ClearPool(RESTConnection connection)
		{
			if (connection != null)
			{
				ConnectionPool.GetInstance().ClearPool(connection.ail);
			}
		}

		public static void ClearAllPools()
		{
			ConnectionPool.GetInstance().ClearAll();
		}

		/// <summary>
		/// The copy receives the same string and key, so it takes the constructor's explicit-key
		/// path. Values set through SetConnectionProperty are not carried over.
		/// </summary>
		public object Clone()
		{
			return new RESTConnection(this.ConnectionString, this.rtk);
		}

		/// <summary>
		/// Uses y directly, so the connection must already be initialized. Null clears the
		/// definition.
		/// </summary>
		public void SetSchemaDefinition(ISchemaDefinition schemaDefinition)
		{
			if (schemaDefinition == null)
			{
				this.y.Sn(null);
				return;
			}
			this.y.Sn(new SchemaProvider(schemaDefinition));
		}

		public void SetSchemaDefinition(object schemaDefinition)
		{
			if (schemaDefinition == null)
			{
				this.y.Sn(null);
				return;
			}
			this.y.Sn(new SchemaProxy(schemaDefinition));
		}

		public void SetCustomLogger(object customLogger)
		{
			this.Q = customLogger;
		}

		/// <summary>
		/// Returns null, not an empty list.
		/// </summary>
		public List<SQLWarning> GetWarnings()
		{
			return null;
		}

		public void ClearWarnings()
		{
		}

		/// <summary>
		/// Static: the factory goes to IConnection.g rather than to one instance. Null is rejected.
		/// </summary>
		public static void SetTokenStoreFactory(object factory)
		{
			if (factory == null)
			{
				throw new ArgumentNullException("Cannot assign null token store factory on connection");
			}
			IConnection.g(new TokenStoreFactory(factory));
		}

		public static void SetOAuthTokenRefresh(object refresher)
		{
			if (refresher == null)
			{
				throw new ArgumentNullException("Cannot assign null OAuth refresher on connection");
			}
			IConnection.M(new RefreshTokenAccessor(refresher));
		}

		private void InitializeProperties()
		{
			// ain captures the user-input properties only the first time. The builder's properties
			// and then its undocumented pairs, with keys passed through nx, are written into aim.
			RESTConnectionStringBuilder restconnectionStringBuilder = (RESTConnectionStringBuilder)this.ConnString;
			if (this.ain == null)
			{
				this.ain = restconnectionStringBuilder.UserInputProperties;
			}
			restconnectionStringBuilder.PropertyManagerInternal.nwe(this.aim);
			IDictionary<string, string> undocumentedProperties = restconnectionStringBuilder.UndocumentedProperties;
			foreach (KeyValuePair<string, string> keyValuePair in undocumentedProperties)
			{
				this.aim.t(StringUtil2.nx(keyValuePair.Key), keyValuePair.Value);
			}
		}
	}
}
