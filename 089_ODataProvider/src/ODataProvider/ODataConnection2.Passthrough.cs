// QR() and AllowsExecuteWhenReadOnly(): query passthrough (IsQueryPassthroughEnabled). InsertCommand then neither
// rebinds nor rewrites and takes INSERT ... SELECT without batch operations, and a read-only connection still takes
// inserts and procedure calls: 087's twins (InsertCommand, StoredProcedureStatement) ask IsPassthroughEnabled there.
namespace ODataProvider {
    partial class ODataConnection2 {
        public bool QR() { return IsQueryPassthroughEnabled(); }

        public bool AllowsExecuteWhenReadOnly() { return IsQueryPassthroughEnabled(); }
    }
}
