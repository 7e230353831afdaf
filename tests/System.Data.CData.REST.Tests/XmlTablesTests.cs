using System.Collections.Generic;
using MelmeTro;
using OAuthClient;
using Xunit;
using IO = System.IO;

namespace System.Data.CData.REST.Tests;

// The XML driver's table discovery (XmlTableDiscovery) in the DOCUMENT model: each top-level repeated element of the
// file is a table, and a repeated element nested under one is not.
public class XmlTablesTests : IDisposable
{
    private sealed class Recueil : MIRORELCallback
    {
        public readonly List<string> Tables = new List<string>();

        public void FireItem(MIRORELItem item)
        {
            Tables.Add(item.GetAttr("repeatelement"));
        }
    }

    private readonly string fichier = IO.Path.Combine(IO.Path.GetTempPath(), "rest9-xmltables-" + Guid.NewGuid().ToString("N") + ".xml");

    public void Dispose()
    {
        IO.File.Delete(fichier);
    }

    [Fact]
    public void Un_element_repete_dont_le_nom_prolonge_celui_d_un_autre_est_une_table_a_part()
    {
        IO.File.WriteAllText(fichier, "<stock><item><a>1</a></item><item><a>2</a></item><items><b>1</b></items><items><b>2</b></items></stock>");
        Recueil recueil = new Recueil();
        ScriptContext contexte = (ScriptContext)new FeedUrls(IO.Path.GetTempPath(), null).F(new ResultSink(recueil), null, null, null, 8);
        contexte.SetObject("connection", new PooledConnection("xml-tables"));
        contexte.GetExecution().x().AssignAttribute("uri", fichier);

        new XmlTableDiscovery().Exec(contexte);

        Assert.Equal(new[] { "/stock/item", "/stock/items" }, recueil.Tables);
    }
}
