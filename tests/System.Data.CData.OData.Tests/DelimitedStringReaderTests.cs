using EvdeFen.Sql;
using ODataProvider;
using Xunit;

namespace System.Data.CData.OData.Tests;

// The CROSS APPLY reader of a delimited text column (DelimitedStringReader over the driver's CSV reader): the first
// record names the columns, each later record is a row; a quoted value keeps its delimiter and a doubled quote, and
// an empty record is no row.
public class DelimitedStringReaderTests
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

    private static DelimitedStringReader Lecteur(string texte, string delimiteur)
    {
        var arguments = new SqlCollection<SqlExpression>();
        arguments.Add(new SqlGeneralColumn((SqlTable)null, "Contenu"));
        arguments.Add(new SqlValueExpression(SqlValueType.STRING, delimiteur));
        var colonnes = new SqlCollection<SqlColumnDefinition>();
        colonnes.Add(new SqlColumnDefinition("nom"));
        colonnes.Add(new SqlColumnDefinition("ville"));
        var crossApply = new SqlCrossApply(SqlTable.CreatePseudoTable("ca"), new SqlFormulaColumn("STRING_SPLIT", arguments), colonnes);
        return new DelimitedStringReader(new UneValeur(texte), 0, crossApply);
    }

    [Fact]
    public void LaPremiereLigneNommeLesColonnesEtLesSuivantesSontLesLignes()
    {
        var lecteur = Lecteur("nom;ville\r\nDupont; Paris \r\n\r\n\"Martin; fils\";\"Le \"\"Havre\"\"\"", ";");

        var lignes = new List<string>();
        while (lecteur.IsPrimaryKey())
        {
            lignes.Add(lecteur.ResolveColumnName("ville") + "|" + lecteur.ResolveColumnName("nom"));
        }

        Assert.Equal(new[] { "Paris|Dupont", "Le \"Havre\"|Martin; fils" }, lignes);
    }
}
