using EvdeFen.Sql;
using SqlFunctions;
using Xunit;

namespace System.Data.CData.Connect.Tests;

// PATINDEX, ConnectParameter, RowNumberResultSet and the PostgreSQL connection string.
public class ParameterAndConnectionStringTests
{
    [Fact]
    public void PATINDEX_souligne_vaut_un_seul_caractere_et_null_donne_null()
    {
        Assert.Equal(0, new PatIndexFunction2().Evaluate(null, new object[] { "a_c%", "abbc" }));
        Assert.Equal(1, new PatIndexFunction2().Evaluate(null, new object[] { "a_c%", "abc" }));
        Assert.Null(new PatIndexFunction2().Evaluate(null, new object[] { "a_c%", null }));
        Assert.Equal("0", new PatIndexFunction().Invoke(new[] { "a_c%", "abbc" }));
        Assert.Null(new PatIndexFunction().Invoke(new[] { "a_c%", null }));
    }

    [Fact]
    public void Un_parametre_garde_son_nom_sa_valeur_et_ses_octets()
    {
        var p = new ConnectParameter("@id", 5) { DbType = DbType.String };
        p.ResetDbType();
        Assert.Equal("@id", p.ParameterName);
        Assert.Equal(5, p.Value);

        var b = new ConnectParameter { Size = 0, Value = new byte[] { 1, 2, 3 } };
        Assert.Equal(3, b.Size);
    }

    [Fact]
    public void Le_numero_de_ligne_se_lit_sans_GetMetadata()
    {
        var rs = new RowNumberResultSet(new UneLigne("Yes"), "RowNum");
        Assert.True(rs.Next());
        Assert.Equal(1, rs.GetValue(1));
    }

    [Fact]
    public void Un_mot_de_passe_avec_point_virgule_reste_une_valeur()
    {
        var props = new TypedHashtable<string, string>();
        props.Put("host", "db");
        props.Put("port", "5432");
        props.Put("password", "a;Port=1");
        Assert.Equal("Host=db;Port=5432;Password=\"a;Port=1\";", new PostgreSqlProvider(null).BuildConnectionString(props));
    }

    private sealed class UneLigne : IResultSet
    {
        private readonly string valeur;
        private bool lue;
        public UneLigne(string v) { valeur = v; }
        public bool Previous() => false;
        public bool Next() { bool r = !lue; lue = true; return r; }
        public bool Absolute(int row) => false;
        public void Close() { }
        public ColumnInfo[] GetMetadata() => new ColumnInfo[] { MetaInfo.CreateFrom(0, null, null, "t", "t", new ColumnInfo("c", 16, 10)) };
        public object GetValue(int colIndex) => valeur;
        public object GetValue(int colIndex, int dataType) => valeur;
        public int GetColumnCount() => 1;
        public int GetRowsAffected() => -1;
        public void AddNextPageWatcher(INextPageWatcher watcher) { }
    }
}
