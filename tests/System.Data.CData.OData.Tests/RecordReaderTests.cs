using System.Collections.Generic;
using ODataProvider;
using Xunit;

namespace System.Data.CData.OData.Tests;

// The XML record reader under the driver's Atom reader: one row per record root, a column mapped by an element's
// attribute filter ("v[@n=a]") filled only from the elements that carry that attribute value.
public class RecordReaderTests
{
    private sealed class Lignes : IExpressionVisitor
    {
        public readonly List<string> Va = new List<string>();
        public void VisitExpression(IStreamContext context) => Va.Add(context.ph().Dq("va"));
        public void VisitExpressionList(ItemList2<DataRow2> rows) { }
    }

    [Fact]
    public void UneColonneAFiltreDAttributNePrendPasLeTexteDUnElementQuiNeLePortePas()
    {
        var lignes = new Lignes();
        var lecteur = new RecordReader(new SourceHost(new RequestContext(null)));
        lecteur.SetLowerCaseNames(true);
        lecteur.SetCollector(lignes);
        var colonnes = new ArgumentList();
        colonnes.S("/r/i/v[@n=a]", "va");

        lecteur.ReadRecordWithPaths("<r><i><v n=\"a\">1</v></i><i><v n=\"b\">2</v></i></r>", colonnes, "/r/i", false);

        Assert.Equal(new string[] { "1", null }, lignes.Va);
    }
}
