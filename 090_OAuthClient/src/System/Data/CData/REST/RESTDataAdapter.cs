using System.ComponentModel;
using System.Data.Common;

using OAuthClient;

namespace System.Data.CData.REST {
  /// <summary>
  /// An implementation of the <see cref="System.Data.Common.DbDataAdapter"/> 
  /// class, which represents a set of data commands and a database connection 
  /// that are used to fill the <see cref="System.Data.DataSet"/> and to update 
  /// a REST data source. 
  /// </summary>
  [DesignerAttribute("System.Data.CData.REST.RESTDataAdapterDesigner, System.Data.CData.REST.Designer, Version=24.0.0.0, Culture=neutral, PublicKeyToken=f57f3fbecba6b076")]
  [ToolboxItem("System.Data.CData.REST.RESTDataAdapterToolboxItem, System.Data.CData.REST.Designer, Version=24.0.0.0, Culture=neutral, PublicKeyToken=f57f3fbecba6b076")]
  public class RESTDataAdapter : DataAdapterBase, System.Data.IDbDataAdapter, System.Data.IDataAdapter {

    /// <summary>
    /// The <see cref="RESTDataAdapter"/> class' SelectCommand 
    /// </summary>      
    private RESTCommand selectCommand;

    /// <summary>
    /// The <see cref="RESTDataAdapter"/> class' InsertCommand 
    /// </summary>      
    private RESTCommand insertCommand;

    /// <summary>
    /// The <see cref="RESTDataAdapter"/> class' UpdateCommand 
    /// </summary>      
    private RESTCommand updateCommand;

    /// <summary>
    /// The <see cref="RESTDataAdapter"/> class' DeleteCommand 
    /// </summary>      
    private RESTCommand deleteCommand;

    /// <summary>
    /// Gets a string value that provides basic product information about this software.  
    /// </summary>      
    public string About {
      get {
        // Fixed informational text that is returned regardless of any value assigned.
        return "CData CoreCLR Provider for REST 2024 [Build 8973]";
      }
      // The setter accepts and discards values so designers and serializers that write every
      // property do not fail.
      set {
        //Ignore the set as this property is for informational purposes only.
      }
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="RESTDataAdapter" />
    /// class.
    /// </summary>
    public RESTDataAdapter() {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="RESTDataAdapter" /> 
    /// class with the specified select command.
    /// </summary>
    /// <param name="command">The command to be used as the <see cref="SelectCommand" />.</param>
    public RESTDataAdapter(RESTCommand command)
      : base() {
      this.selectCommand = command;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="RESTDataAdapter" /> 
    /// class with the specified select command text and connection.
    /// <param name="commandText">The command text to be used as the <see cref="SelectCommand" />.</param>
    /// <param name="connection">The connection to be used as the <see cref="SelectCommand" />'s <see cref="RESTCommand.Connection" />.</param>
    /// </summary>
    public RESTDataAdapter(string commandText, RESTConnection connection)
      : base() {
      this.selectCommand = new RESTCommand(commandText, connection);
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="RESTDataAdapter" /> 
    /// class with the specified select command text and connection string.
    /// <param name="commandText">The command text to be used as the <see cref="SelectCommand" />.</param>
    /// <param name="connectionString">The connection to be used as the <see cref="SelectCommand" />'s <see cref="RESTCommand.Connection" />.</param>
    /// </summary>
    public RESTDataAdapter(string commandText, string connectionString)
      : base() {
      // The adapter creates a new connection here. Nothing in this class disposes it, so its
      // lifetime ends with whoever holds the command.
      this.selectCommand = new RESTCommand(commandText, new RESTConnection(connectionString));
    }

    /// <summary>
    /// Indicates the number of rows that were processed within each round-trip to the data source.  
    /// </summary> 
    public override Int32 UpdateBatchSize {
      get {
        // Batch size storage and validation are handled by the base class.
        return this.GetUpdateBatchSize();
      }
      set {
        this.SetUpdateBatchSize(value);
      }
    }

    /// <summary>
    /// Gets or sets a REST data command used for selecting a set of records on the REST data source.  
    /// </summary>      
    public RESTCommand SelectCommand {
      get {
        return selectCommand;
      }
      set {
        selectCommand = value;
      }
    }

    /// <summary>
    /// Assigning through the interface casts to RESTCommand, so a command from another provider
    /// throws InvalidCastException. Null passes the cast and clears the command.
    /// </summary>
    System.Data.IDbCommand System.Data.IDbDataAdapter.SelectCommand {
      get {
        return this.selectCommand;
      }
      set {
        this.selectCommand = (RESTCommand)value;
      }
    }

    /// <summary>
    /// Gets or sets a REST data adapter used for inserting new records into REST data source.  
    /// </summary>
    public RESTCommand InsertCommand {
      get {
        return insertCommand;
      }
      set {
        insertCommand = value;
      }
    }

    /// <summary>
    /// Same cast rule as the interface SelectCommand: a foreign command type throws and null clears
    /// the command.
    /// </summary>
    System.Data.IDbCommand System.Data.IDbDataAdapter.InsertCommand {
      get {
        return this.insertCommand;
      }
      set {
        this.insertCommand = (RESTCommand)value;
      }
    }

    /// <summary>
    /// Gets or sets a REST data command used for updating existing records on the REST data source.  
    /// </summary>
    public RESTCommand UpdateCommand {
      get {
        return updateCommand;
      }
      set {
        updateCommand = value;
      }
    }

    /// <summary>
    /// Same cast rule as the interface SelectCommand: a foreign command type throws and null clears
    /// the command.
    /// </summary>
    System.Data.IDbCommand System.Data.IDbDataAdapter.UpdateCommand {
      get {
        return this.updateCommand;
      }
      set {
        this.updateCommand = (RESTCommand)value;
      }
    }

    /// <summary>
    /// Gets or sets a REST data command used for deleting records from the REST data source.  
    /// </summary>
    public RESTCommand DeleteCommand {
      get {
        return deleteCommand;
      }
      set {
        deleteCommand = value;
      }
    }

    /// <summary>
    /// Same cast rule as the interface SelectCommand: a foreign command type throws and null clears
    /// the command.
    /// </summary>
    System.Data.IDbCommand System.Data.IDbDataAdapter.DeleteCommand {
      get {
        return this.deleteCommand;
      }
      set {
        this.deleteCommand = (RESTCommand)value;
      }
    }

    /// <summary>
    /// Updates the <see cref="System.Data.DataTable" /> one time.
    /// </summary>
    /// <param name="dataTable"></param>
    public new int Update(DataTable dataTable) {
      return base.Update(dataTable);
    }

    /// <summary>
    /// Initializes a new instance of the <see 
    /// cref="System.Data.Common.RowUpdatedEventArgs" />.
    /// </summary>	
    /// <param name="row">The row to be updated.</param>
    /// <param name="command">The <see cref="RESTCommand" />.</param>
    /// <param name="statementType">One of the <see cref="StatementType" /> values.</param>
    /// <param name="tableMapping">The <see cref="System.Data.Common.DataTableMapping" />.</param>
    protected override RowUpdatedEventArgs CreateRowUpdatedEvent(DataRow row, IDbCommand command, StatementType statementType, DataTableMapping tableMapping) {
      // Provider-specific event args are created here, so handlers of the RowUpdated event receive
      // TemplateRowUpdatedEventArgs instances.
      return new TemplateRowUpdatedEventArgs(row, command, statementType, tableMapping);
    }

    /// <summary>
    /// Initializes a new instance of the <see 
    /// cref="System.Data.Common.RowUpdatingEventArgs" />.
    /// </summary>	
    /// <param name="row">The row to be updated.</param>
    /// <param name="command">The <see cref="RESTCommand" />.</param>
    /// <param name="statementType">One of the <see cref="StatementType" /> values.</param>
    /// <param name="tableMapping">The <see cref="System.Data.Common.DataTableMapping" />.</param>
    protected override RowUpdatingEventArgs CreateRowUpdatingEvent(DataRow row, IDbCommand command, StatementType statementType, DataTableMapping tableMapping) {
      // Provider-specific event args are created here, so handlers of the RowUpdating event
      // receive TemplateRowUpdatingEventArgs instances.
      return new TemplateRowUpdatingEventArgs(row, command, statementType, tableMapping);
    }

    /// <summary>
    /// The key under which the <see cref="RowUpdated"/> handlers are stored.
    /// </summary>
    private static readonly object EventRowUpdated = new object();
    
    /// <summary>
    /// The key under which the <see cref="RowUpdating"/> handlers are stored.
    /// </summary>
    private static readonly object EventRowUpdating = new object();
    
    /// <summary>
    /// An event that is raised before a row is updated on the data source.
    /// </summary>
    public event RowUpdatingEventHandler RowUpdating {
      add {
        // Handlers live in the component's shared EventHandlerList under a static key, so each
        // adapter instance keeps its own handler list.
        this.Events.AddHandler(EventRowUpdating, value);
      }
      remove {
        this.Events.RemoveHandler(EventRowUpdating, value);
      }
    }
    
    /// <summary>
    /// An event that is raised after a row has been updated on the data source.
    /// </summary>
    public event RowUpdatedEventHandler RowUpdated {
      add {
        this.Events.AddHandler(EventRowUpdated, value);
      }
      remove {
        this.Events.RemoveHandler(EventRowUpdated, value);
      }
    }

    /// <summary>
    /// Raises the RowUpdating event.
    /// </summary>
    /// <param name="value">A <see cref="System.Data.Common.RowUpdatingEventArgs" /> 
    /// that contains the event data.</param>
    protected override void OnRowUpdating(RowUpdatingEventArgs value) {
      // Reading the delegate into a local means a handler removed during the call does not affect
      // this invocation.
      RowUpdatingEventHandler handler = (RowUpdatingEventHandler)this.Events[EventRowUpdating];
      // The event is skipped when there are no handlers or when the args are null.
      if ((null != handler && null != value)) {
        handler(this, (RowUpdatingEventArgs)value);
      }
    }

    /// <summary>
    /// Raises the RowUpdated event.
    /// </summary>
    /// <param name="value">A <see cref="System.Data.Common.RowUpdatedEventArgs" /> 
    /// that contains the event data.</param>
    protected override void OnRowUpdated(RowUpdatedEventArgs value) {
      // Reading the delegate into a local means a handler removed during the call does not affect
      // this invocation.
      RowUpdatedEventHandler handler = (RowUpdatedEventHandler)this.Events[EventRowUpdated];
      if ((null != handler) && (null != value)) {
        handler(this, (RowUpdatedEventArgs)value);
      }
    }

    /// <summary>
    /// Initializes a new instance of the <see 
    /// cref="DbException"/> class.
    /// </summary>
    /// <param name="message">The error message that explains the reason for the exception.</param>
    /// <param name="innerException">The exception that is the cause of the current exception, or null if no inner exception is specified.</param>
    protected override DbException CreateDbException(String message, Exception innerException) {
      // Adapter errors are reported with the fixed status code 500, whatever the underlying cause.
      return OAuthClient.RestErrorMessages.BuildRestException(500, message, innerException);
    }

    /// <summary>
    /// Gets the UnderlyingConnection associated with the adapter.
    /// </summary>
    /// <returns>The <see cref="ConnectionBase2" />.</returns>
    protected override ConnectionBase2 GetConnection() {
      // The first command, in the order select, insert, update, delete, that has a connection
      // supplies the adapter's connection.
      if (this.selectCommand != null && this.selectCommand.Connection != null) {
        return this.selectCommand.Connection;
      }
      if (this.insertCommand != null && this.insertCommand.Connection != null) {
        return this.insertCommand.Connection;
      }
      if (this.updateCommand != null && this.updateCommand.Connection != null) {
        return this.updateCommand.Connection;
      }
      if (this.deleteCommand != null && this.deleteCommand.Connection != null) {
        return this.deleteCommand.Connection;
      }
      // Null means none of the commands has a connection. Callers must handle that case.
      return null;
    }
  }
}
