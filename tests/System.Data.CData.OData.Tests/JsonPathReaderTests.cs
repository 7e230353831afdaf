using EvdeFen.Sql;
using ODataProvider;
using Xunit;

namespace System.Data.CData.OData.Tests;

// The CROSS APPLY reader of a JSON column (JsonPathReader over the driver's JsonParser): one row per item of the
// array under the path ($[0], $[1], ...), and a name that stands twice in an item read one instance per row.
public class JsonPathReaderTests
{
    private sealed class UneValeur : IResultSet
    {
        private readonly string valeur;
        public UneValeur(string valeur) { this.valeur = valeur; }
        public object GetValue(int colIndex) => valeur;
        public object GetValue(int colIndex, int dataType) => valeur;
        public bool Previous() => false;
        public bool Next() => false;
        public bool Absolute(int row) => false;
        public void Close() { }
        public ColumnInfo[] GetMetadata() => null;
        public int GetColumnCount() => 1;
        public int GetRowsAffected() => 0;
        public void AddNextPageWatcher(INextPageWatcher watcher) { }
    }

    [Fact]
    public void ChaqueElementDuTableauEtChaqueNomRepeteDonnentUneLigne()
    {
        var arguments = new SqlCollection<SqlExpression>();
        arguments.Add(new SqlGeneralColumn((SqlTable)null, "Contenu"));
        arguments.Add(new SqlValueExpression(SqlValueType.STRING, "$"));
        var colonnes = new SqlCollection<SqlColumnDefinition>();
        colonnes.Add(new SqlColumnDefinition("nom"));
        colonnes.Add(new SqlColumnDefinition("tag"));
        var crossApply = new SqlCrossApply(SqlTable.CreatePseudoTable("ca"), new SqlFormulaColumn("OPENJSON", arguments), colonnes);
        var lecteur = new JsonPathReader(new UneValeur("[{\"nom\":\"a\",\"tag\":\"x\",\"tag\":\"y\"},{\"nom\":\"b\",\"tag\":3}]"), 0, crossApply);

        var lignes = new List<string>();
        while (lecteur.IsPrimaryKey())
        {
            lignes.Add(lecteur.ResolveColumnName("nom") + "/" + lecteur.ResolveColumnName("tag"));
        }

        Assert.Equal(new[] { "a/x", "a/y", "b/3" }, lignes);
    }
}
