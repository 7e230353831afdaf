/*
 * Exposes a data adapter over the shared BatchDataAdapter base, holding four
 * GoogleAnalyticsCommand slots for select, insert, update and delete. Each command can be reached
 * through a typed public property and through the IDbDataAdapter interface, and both write to the
 * same field. The base class calls back into the overrides here to build row-update event
 * arguments, raise RowUpdating and RowUpdated from the component's event list, wrap errors as
 * DbException, and find a connection from whichever command carries one. Batch size and Update are
 * forwarded unchanged to the base.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Data;
using System.Data.Common;
using System.Data.CData.GoogleAnalytics;

namespace System.Data.CData.GoogleAnalytics
{
	/// <summary>
	/// The toolbox item and designer are named by assembly-qualified strings, so they are looked up
	/// by name only at design time.
	/// </summary>
	[ToolboxItem("System.Data.CData.GoogleAnalytics.GoogleAnalyticsDataAdapterToolboxItem, System.Data.CData.GoogleAnalytics.Designer, Version=23.0.0.0, Culture=neutral, PublicKeyToken=f57f3fbecba6b076")]
	[Designer("System.Data.CData.GoogleAnalytics.GoogleAnalyticsDataAdapterDesigner, System.Data.CData.GoogleAnalytics.Designer, Version=23.0.0.0, Culture=neutral, PublicKeyToken=f57f3fbecba6b076")]
	public class GoogleAnalyticsDataAdapter : DataAccess.BatchDataAdapter, IDbDataAdapter, IDataAdapter
	{
#region Public Constructors

    /// <summary>
    /// Reports a fixed description string. The setter accepts and discards any value, so assigning
    /// About never changes what it returns.
    /// </summary>
    public string About {
      get {
        return "CData CoreCLR Provider for Google Analytics 2023 [Build 8839]";
      }
      set {
        
      }
    }

    /// <summary>
    /// Leaves all four command slots null until they are assigned through the properties.
    /// </summary>
    public GoogleAnalyticsDataAdapter ()
		{
		}

        public GoogleAnalyticsDataAdapter(GoogleAnalyticsCommand command)
        {
          	this.selectCommand = command;
        }
	
        /// <summary>
        /// Builds only the select command, from text and an existing connection. The insert, update
        /// and delete commands stay null.
        /// </summary>
        public GoogleAnalyticsDataAdapter(string commandText, GoogleAnalyticsConnection connection)
        {
          	this.selectCommand = new GoogleAnalyticsCommand(commandText, connection);
        }

        /// <summary>
        /// Creates a new connection from the connection string on each call, so two adapters built
        /// this way never share one connection object.
        /// </summary>
        public GoogleAnalyticsDataAdapter(string commandText, string connectionString)
  			{
          	this.selectCommand = new GoogleAnalyticsCommand(commandText, new GoogleAnalyticsConnection(connectionString));
    		}    
#endregion

#region Public Instance Methods

    /// <summary>
    /// The batch size is stored by the base class; this property only forwards to its getter and
    /// setter.
    /// </summary>
    public override int UpdateBatchSize {
      get {
        return base.GetUpdateBatchSize();
      }
      set {
        base.SetUpdateBatchSize(value);
      }
    }

    public GoogleAnalyticsCommand SelectCommand {
      get {
        return this.selectCommand;
      }
      set {
        this.selectCommand = value;
      }
    }

    /// <summary>
    /// The explicit interface setters cast the incoming IDbCommand to GoogleAnalyticsCommand.
    /// Assigning another provider's command throws InvalidCastException, while null is stored as
    /// null. The same holds for the insert, update and delete forms below.
    /// </summary>
    IDbCommand IDbDataAdapter.SelectCommand {
      get {
        return this.selectCommand;
      }
      set {
        this.selectCommand = ((GoogleAnalyticsCommand)(value));
      }
    }

    public GoogleAnalyticsCommand InsertCommand {
      get {
        return this.insertCommand;
      }
      set {
        this.insertCommand = value;
      }
    }

    IDbCommand IDbDataAdapter.InsertCommand {
      get {
        return this.insertCommand;
      }
      set {
        this.insertCommand = ((GoogleAnalyticsCommand)(value));
      }
    }

    public GoogleAnalyticsCommand UpdateCommand {
      get {
        return this.updateCommand;
      }
      set {
        this.updateCommand = value;
      }
    }

    IDbCommand IDbDataAdapter.UpdateCommand {
      get {
        return this.updateCommand;
      }
      set {
        this.updateCommand = ((GoogleAnalyticsCommand)(value));
      }
    }

    public GoogleAnalyticsCommand DeleteCommand {
      get {
        return this.deleteCommand;
      }
      set {
        this.deleteCommand = value;
      }
    }

    IDbCommand IDbDataAdapter.DeleteCommand {
      get {
        return this.deleteCommand;
      }
      set {
        this.deleteCommand = ((GoogleAnalyticsCommand)(value));
      }
    }

    /// <summary>
    /// Typed entry point that hands the table straight to the base Update and returns whatever
    /// count the base reports.
    /// </summary>
    public int Update(DataTable dataTable){
      return base.Update(dataTable);
    }

    /// <summary>
    /// Supplies the provider's own argument types, so RowUpdated handlers receive
    /// TemplateRowUpdatedEventArgs and RowUpdating handlers receive TemplateRowUpdatingEventArgs.
    /// </summary>
    protected override RowUpdatedEventArgs CreateRowUpdatedEvent(DataRow dataRow, IDbCommand command, StatementType statementType, Common.DataTableMapping tableMapping)
    {
      return new TemplateRowUpdatedEventArgs(dataRow, command, statementType, tableMapping);
    }

    protected override RowUpdatingEventArgs CreateRowUpdatingEvent(DataRow dataRow, IDbCommand command, StatementType statementType, Common.DataTableMapping tableMapping)
    {
      return new TemplateRowUpdatingEventArgs(dataRow, command, statementType, tableMapping);
    }

    /// <summary>
    /// Looks up the delegate registered under the static EventRowUpdating key. Nothing is raised
    /// when no handler is attached or the arguments are null.
    /// </summary>
    protected override void OnRowUpdating(RowUpdatingEventArgs value)
    {
      RowUpdatingEventHandler handler = (RowUpdatingEventHandler)Events[EventRowUpdating];
      if ((handler != null) && (null != value))
      {
        handler(this, value);
      }
    }

    /// <summary>
    /// Mirrors OnRowUpdating, using the EventRowUpdated key instead.
    /// </summary>
    protected override void OnRowUpdated(RowUpdatedEventArgs value)
    {
      RowUpdatedEventHandler handler = (RowUpdatedEventHandler)Events[EventRowUpdated];
      if ((handler != null) && (null != value))
      {
        handler(this, value);
      }
    }

    /// <summary>
    /// Every DbException the base asks for comes from ExceptionFactory.C with the fixed code 500
    /// and keeps the inner exception.
    /// </summary>
    protected override DbException CreateDbException(string message, Exception innerException) {
      return DataAccess.ExceptionFactory.C(500, message, innerException);
    }

    /// <summary>
    /// Returns the first connection found, checking the select, insert, update and delete commands
    /// in that order. For example, if the select command has no connection and the update command
    /// has one, the update command's connection is returned. Null means no command carries a
    /// connection.
    /// </summary>
    protected override DataAccess.DataConnectionBase GetConnection() {
      if (selectCommand != null && selectCommand.Connection != null) {
        return selectCommand.Connection;
      }
      if (insertCommand != null && insertCommand.Connection != null) {
        return insertCommand.Connection;
      }
      if (updateCommand != null && updateCommand.Connection != null) {
        return updateCommand.Connection;
      }
      if (deleteCommand != null && deleteCommand.Connection != null) {
        return deleteCommand.Connection;
      }
      return null;
    }


    /// <summary>
    /// These two objects serve only as identity keys for the events in the component's shared
    /// Events list.
    /// </summary>
    private static readonly object EventRowUpdated = new object();
    private static readonly object EventRowUpdating = new object();

    /// <summary>
    /// Handlers are kept in Events under the key rather than in a field, and OnRowUpdating reads
    /// them back from there.
    /// </summary>
    public event RowUpdatingEventHandler RowUpdating
		{
			add
			{
				Events.AddHandler(EventRowUpdating, value);
			}
			remove
			{
				Events.RemoveHandler(EventRowUpdating, value);
			}
		}

    public event RowUpdatedEventHandler RowUpdated
		{
			add
			{
				Events.AddHandler(EventRowUpdated, value);
			}
			remove
			{
				Events.RemoveHandler(EventRowUpdated, value);
			}
		}

#endregion
/// <summary>
/// Backing fields shared by the typed properties and the explicit IDbDataAdapter properties.
/// </summary>
private GoogleAnalyticsCommand selectCommand;
		private GoogleAnalyticsCommand insertCommand;
		private GoogleAnalyticsCommand updateCommand;
		private GoogleAnalyticsCommand deleteCommand;
	}
}
