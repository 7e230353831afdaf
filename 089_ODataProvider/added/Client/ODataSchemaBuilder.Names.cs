// ODataSchemaBuilder's readable names for members that stand under short names, each with
// its evidence: the connection's GetBooleanProperty/GetIntegerProperty are GetBoolProperty/GetIntProperty (ODataTableReader
// reads the same settings so); the result writer is the output item (PagedSelectOperation.WritePage sets ph()'s DI, DY
// and Dn, then pushes it), SetSchemaOnly its DI, SetColumnMap its DY, NewRow a new values list set by Dn; FeedProperty's
// names are the fields the metadata parser fills (MetadataModel.cs: J Name, T Type, N MaxLength, r Nullable, kfd
// Precision, kfc Scale, S a collection, h a key, kfb its complex or enum type, s its other attributes, I its
// annotations; p, set after the parse on the key properties, is what CreateColumn reads as IsRequired beside IsKey);
// SubstringPool.ToText is its Intern; DataTypeSizeTable.GetPrecision is g (a type's precision); HashUtil.GetTable
// and GetProcedureParameters are K and B (the same arguments); StringUtil ToInt32 is Tk, GetExceptionMessage CJ,
// ToSimpleName Ns, IntToString a number's text, NormalizeNumber a size's text as a number.
using System.Globalization;

namespace ODataProvider {
    internal static class SchemaBuilderNames {
        public static bool GetBooleanProperty(this ODataConnection2 connection, string name, bool defaultValue) { return connection.GetBoolProperty(name, defaultValue); }

        public static int GetIntegerProperty(this ODataConnection2 connection, string name, int defaultValue) { return connection.GetIntProperty(name, defaultValue); }

        public static DataRow2 GetResultWriter(this IStreamContext context) { return context.ph(); }

        public static void SetSchemaOnly(this DataRow2 row, bool value) { row.DI(value); }

        public static void SetColumnMap(this DataRow2 row, ArgumentList map) { row.DY(map); }

        public static ObjectList NewRow(this DataRow2 row) {
            row.Dn(new ObjectList());
            return row.pp();
        }

        public static string ToText(this SubstringPool pool, SqlStringBuilder text) { return pool.Intern(text); }

        public static int GetPrecision(this DataTypeSizeTable table, int dataType) { return table.g(dataType); }
    }

    internal partial class FeedProperty {
        public string TypeName { get { return T; } set { T = value; } }
        public string MaxLength { get { return N; } set { N = value; } }
        public bool IsNullable { get { return r; } set { r = value; } }
        public int Precision { get { return kfd; } set { kfd = value; } }
        public int Scale { get { return kfc; } set { kfc = value; } }
        public bool IsCollection { get { return S; } set { S = value; } }
        public bool IsKey { get { return h; } set { h = value; } }
        public bool IsRequired { get { return p; } set { p = value; } }
        public StructuralType TypeDefinition { get { return kfb; } set { kfb = value; } }
        public KeyValueMap<string, string> ExtraInfo { get { return s; } set { s = value; } }
        public ItemList<SchemaEntry2> Facets { get { return I; } set { I = value; } }
    }

    internal static partial class HashUtil {
        public static EvdeFen.Sql.TableInfo GetTable(EvdeFen.Sql.IDataConnection connection, string catalog, string schema, string table, bool includeViews, bool includeHidden) { return K(connection, catalog, schema, table, includeViews, includeHidden); }

        public static EvdeFen.Sql.SpParameterInfo[] GetProcedureParameters(ODataConnection2 connection, string procedure) { return B(connection, procedure); }
    }

    public static partial class StringUtil {
        public static int ToInt32(string text, int defaultValue) { return Tk(text, defaultValue); }

        public static string GetExceptionMessage(System.Exception e) { return CJ(e); }

        public static string ToSimpleName(string name) { return Ns(name); }

        public static string IntToString(int value) { return NO(value); }

        public static string NormalizeNumber(string text) {
            long number;
            return long.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out number) ? number.ToString(CultureInfo.InvariantCulture) : text;
        }
    }
}
