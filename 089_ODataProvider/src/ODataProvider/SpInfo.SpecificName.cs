// The specific name of a procedure or of a procedure's parameter (sys_procedures' and sys_procedureparameters'
// SpecificName, ProcedureStatement's overload check): the engine's SpInfo and SpParameterInfo (087's form) hold
// none of their own, so it is the "SpecificName" item of their extra information, null when the source gives none
// (the callers then take the procedure's name).
namespace ODataProvider {
    internal static class SpecificNameExtensions {
        public static string GetSpecificName(this EvdeFen.Sql.SpInfo info) { return info.GetExtraInfo("SpecificName"); }

        public static string GetSpecificName(this EvdeFen.Sql.SpParameterInfo info) { return info.GetExtraInfo("SpecificName"); }
    }
}
