// ODataConnection2.HasDbOption: whether a boolean engine option of the connection is set (ProcedureStatement
// reads UseStoredProcedureIdentifiers so); GetBoolOption with false when it is not given.
namespace ODataProvider {
    internal partial class ODataConnection2 {
        public bool HasDbOption(EvdeFen.Sql.DbOptions option) { return GetBoolOption(option, false); }
    }
}
