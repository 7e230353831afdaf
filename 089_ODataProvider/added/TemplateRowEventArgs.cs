// The RowUpdated/RowUpdating arguments of the OData data adapter, taken by the delegates
// (TemplateRowUpdatedEventHandler, TemplateRowUpdatingEventHandler); the REST and Connect
// drivers declare the same pair.
using System.Data.Common;

namespace System.Data.CData.OData {
    internal sealed class TemplateRowUpdatedEventArgs : RowUpdatedEventArgs {
        public TemplateRowUpdatedEventArgs(DataRow row, IDbCommand command, StatementType statementType, DataTableMapping tableMapping)
            : base(row, command, statementType, tableMapping) {
        }
    }

    internal sealed class TemplateRowUpdatingEventArgs : RowUpdatingEventArgs {
        public TemplateRowUpdatingEventArgs(DataRow row, IDbCommand command, StatementType statementType, DataTableMapping tableMapping)
            : base(row, command, statementType, tableMapping) {
        }
    }
}
