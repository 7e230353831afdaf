// What SqlServerDataAccess.cs calls by the readable names of 088's SqlServerDataAccess2/RealDbDataAccess (its twin) and 087's
// RealDbDataAccessBase: its five hooks join the chains of ChangeCaptureAccess in DriverDataAccess (each new name the last link,
// calling the base's), and its helpers are ChangeCaptureAccess's short-named members.
using System;
using EvdeFen.Sql;

namespace ODataProvider {
    partial class DriverDataAccess {
        public override void ValidateReplication(SqlTable table) { VerifyChangeCapture(table); }
        // 088's ResetTableCache (087's ValidateReplication): the check that a table's changes can be captured
        public virtual void VerifyChangeCapture(SqlTable table) { base.ValidateReplication(table); }

        protected internal override SpParameterInfo BuildParameterInfo(RowReader reader, string catalog, string schema, string procedure) { return CreateProcedureParameterInfo(reader, catalog, schema, procedure); }
        // 088's CreateProcedureParameterInfo (087's ReadProcedureParameterInfo): a procedure parameter row
        protected internal virtual SpParameterInfo CreateProcedureParameterInfo(RowReader reader, string catalog, string schema, string procedure) { return base.BuildParameterInfo(reader, catalog, schema, procedure); }

        public override void DropTempTable(SqlTable table, bool ifExists) { DropTable(table, ifExists); }
        // 087's DropTable (DropTempTable here)
        public virtual void DropTable(SqlTable table, bool ifExists) { base.DropTempTable(table, ifExists); }

        public override string GetBatchPrefix(bool temporary) { return GetLiteralPrefix(temporary); }
        // 087's GetTempTableKeyword (088's GetTemporaryKeyword): the keyword of a temporary table
        public virtual string GetLiteralPrefix(bool temporary) { return base.GetBatchPrefix(temporary); }

        public override object ConvertValue(object value, int dataType, int flags) { return ConvertOutputValue(value, dataType, flags); }
        // 087's ConvertValue(value, sourceType, flags): a parameter value for the cache database
        public virtual object ConvertOutputValue(object value, int dataType, int flags) { return base.ConvertValue(value, dataType, flags); }
    }

    internal abstract partial class ChangeCaptureAccess {
        // 087's QueryModifier (b)
        protected internal SqlNameNormalizer sqlModifier { get { return b; } }
        // 088's rebuildOptions (aow)
        protected internal RebuildOptions SqlBuilderHelper { get { return aow; } }
        // 088's BuildTableName (bD)
        protected internal string GetQualifiedTableName(SqlTable table) { return bD(table); }
        // 087's NormalizeIdentifier (Z)
        protected internal string NormalizeIdentifier(string identifier) { return Z(identifier); }
        // 088's ParseParameterMode (K)
        protected internal int GetParameterDirection(string mode) { return K(mode); }
        // 088's RealDbDataAccess.GetTypeNameForCode (Ks)
        public static string IsSearchableType(int typeCode) { return Ks(typeCode); }
        // 088's RealDbDataAccess.GetResolvedColumnTable (vR)
        protected internal static SqlTable GetColumnTable(SqlStatement statement, int index) { return vR(statement, index); }
        // 087's connection info (the data connection)
        protected internal IDataConnection ConnectionInfo { get { return DataConnection; } }
    }

    public static partial class StringUtil {
        // 087's StringUtil2.IsAfter
        public static bool IsAfter(DateTime a, DateTime b) { return a > b; }
        // 087's StringUtil2.IsBefore
        public static bool IsBefore(DateTime a, DateTime b) { return a < b; }
    }

    // 088's SqlServerDialect as an identifier encoder (EncodeIdentifier with [ ])
    internal static class IdentifierEncoder {
        private static readonly SqlDialect2 instance = new SqlDialect2();
        public static SqlDialect2 GetInstance() { return instance; }
    }
}
