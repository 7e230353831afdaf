using System.Collections;
using EvdeFen.Sql;
using OAuthClient;
using Xunit;

namespace System.Data.CData.REST.Tests;

// A column's SQL type name (SchemaBuilder.GetDataTypeName over TimeConstants' type table, EvdeFen.Sql's SqlTypeTable):
// a known type name in any case becomes its code, then that code's SQL name; an unknown one stays as it is.
public class TypeNameTests
{
    private static ColumnInfo Colonne(string type) => new ColumnInfo(new ColumnInfo("n", 16, 10), new Hashtable { ["SystemDataType"] = type });

    [Fact]
    public void Un_nom_de_type_connu_sans_casse_devient_son_nom_sql()
    {
        Assert.Equal("bigint", SchemaBuilder.GetDataTypeName(Colonne("INT64"), null));
        Assert.Equal("binary:raw", SchemaBuilder.GetDataTypeName(Colonne("binary:raw"), null));
    }
}
