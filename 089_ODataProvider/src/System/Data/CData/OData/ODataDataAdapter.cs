// The OData driver's data adapter (043's ODataConnector fills tables
// with it and builds its commands with ODataCommandBuilder), with the delegates of
// src/System/Data/CData/OData (RowUpdated/RowUpdatingEventHandler); the other drivers hold the same
// class.
using System.Data.Common;

namespace System.Data.CData.OData {
    public sealed class ODataDataAdapter : DbDataAdapter, IDbDataAdapter, IDataAdapter {
        private static readonly object EventRowUpdated = new object();
        private static readonly object EventRowUpdating = new object();

        public ODataDataAdapter() {
        }

        public ODataDataAdapter(ODataCommand selectCommand) {
            SelectCommand = selectCommand;
        }

        public ODataDataAdapter(string commandText, ODataConnection connection) {
            SelectCommand = new ODataCommand(commandText, connection);
        }

        public ODataDataAdapter(string commandText, string connectionString) {
            SelectCommand = new ODataCommand(commandText, new ODataConnection(connectionString));
        }

        public new ODataCommand SelectCommand {
            get { return (ODataCommand)base.SelectCommand; }
            set { base.SelectCommand = value; }
        }

        public new ODataCommand InsertCommand {
            get { return (ODataCommand)base.InsertCommand; }
            set { base.InsertCommand = value; }
        }

        public new ODataCommand UpdateCommand {
            get { return (ODataCommand)base.UpdateCommand; }
            set { base.UpdateCommand = value; }
        }

        public new ODataCommand DeleteCommand {
            get { return (ODataCommand)base.DeleteCommand; }
            set { base.DeleteCommand = value; }
        }

        public event RowUpdatedEventHandler RowUpdated {
            add { Events.AddHandler(EventRowUpdated, value); }
            remove { Events.RemoveHandler(EventRowUpdated, value); }
        }

        public event RowUpdatingEventHandler RowUpdating {
            add { Events.AddHandler(EventRowUpdating, value); }
            remove { Events.RemoveHandler(EventRowUpdating, value); }
        }

        protected override RowUpdatedEventArgs CreateRowUpdatedEvent(DataRow dataRow, IDbCommand command, StatementType statementType, DataTableMapping tableMapping) {
            return new TemplateRowUpdatedEventArgs(dataRow, command, statementType, tableMapping);
        }

        protected override RowUpdatingEventArgs CreateRowUpdatingEvent(DataRow dataRow, IDbCommand command, StatementType statementType, DataTableMapping tableMapping) {
            return new TemplateRowUpdatingEventArgs(dataRow, command, statementType, tableMapping);
        }

        protected override void OnRowUpdating(RowUpdatingEventArgs value) {
            RowUpdatingEventHandler handler = (RowUpdatingEventHandler)Events[EventRowUpdating];
            if (handler != null && value != null)
                handler(this, value);
        }

        protected override void OnRowUpdated(RowUpdatedEventArgs value) {
            RowUpdatedEventHandler handler = (RowUpdatedEventHandler)Events[EventRowUpdated];
            if (handler != null && value != null)
                handler(this, value);
        }
    }
}
