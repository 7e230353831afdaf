using EvdeFen.Sql;
using ODataProvider;
using Xunit;

namespace System.Data.CData.OData.Tests;

// The CROSS APPLY reader of an XML column (XmlPathReader over the driver's XML document reader): one row per element
// under the root path (/*/* when none is given), a name that stands twice in an element read one instance per row, an
// attribute of the element read by its name before its child elements.
public class XmlPathReaderTests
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

    private static XmlPathReader Lecteur(string xml)
    {
        var arguments = new SqlCollection<SqlExpression>();
        arguments.Add(new SqlGeneralColumn((SqlTable)null, "Contenu"));
        var colonnes = new SqlCollection<SqlColumnDefinition>();
        colonnes.Add(new SqlColumnDefinition("nom"));
        colonnes.Add(new SqlColumnDefinition("tag"));
        colonnes.Add(new SqlColumnDefinition("code"));
        var crossApply = new SqlCrossApply(SqlTable.CreatePseudoTable("ca"), new SqlFormulaColumn("OPENXML", arguments), colonnes);
        return new XmlPathReader(new UneValeur(xml), 0, crossApply);
    }

    [Fact]
    public void ChaqueElementSousLaRacineEtChaqueNomRepeteDonnentUneLigne()
    {
        var lecteur = Lecteur("<r><i code=\"A\"><nom>a</nom><tag>x</tag><tag>y</tag></i><i><nom>b</nom></i></r>");

        var lignes = new List<string>();
        while (lecteur.IsPrimaryKey())
        {
            lignes.Add(lecteur.ResolveColumnName("code") + "/" + lecteur.ResolveColumnName("nom") + "/" + lecteur.ResolveColumnName("tag"));
        }

        Assert.Equal(new[] { "A/a/x", "A/a/y", "/b/" }, lignes);
    }
}
