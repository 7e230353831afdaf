using System.Collections.Generic;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using OAuthClient;
using Xunit;

namespace System.Data.CData.REST.Tests;

// TermStore: the term sets of a site's taxonomy service, read from the XML that GetTermSets gives inside its SOAP answer
// (FeedConfigReader over StreamClient's cursor). A loopback HttpListener made here answers.
public class TermStoreTests
{
    private sealed class Sortie : ICompilable
    {
        public readonly List<string> Lignes = new List<string>();
        public void fz(ExecutionContext2 contexte, Item ligne) { Lignes.Add(ligne.GetValue("id") + ":" + ligne.GetValue("nameinrequestedlang")); }
    }

    [Fact]
    public void Les_ensembles_de_termes_sont_lus_de_la_reponse_du_service()
    {
        HttpListener ecoute = Ecoute.Ouvrir("/", out string url);
        var chemins = new List<string>();
        var boucle = Task.Run(() =>
        {
            while (ecoute.IsListening)
            {
                HttpListenerContext c;
                try { c = ecoute.GetContext(); } catch (HttpListenerException) { return; }
                chemins.Add(c.Request.Url.AbsolutePath);
                string ensembles = WebUtility.HtmlEncode("<Container><TermStore><T><ID>a1</ID><NameInRequestedLang>Pays</NameInRequestedLang></T>"
                    + "<T><ID>b2</ID><NameInRequestedLang>Villes</NameInRequestedLang></T></TermStore></Container>");
                byte[] octets = Encoding.UTF8.GetBytes("<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"http://www.w3.org/2003/05/soap-envelope\"><soap:Body>"
                    + "<GetTermSetsResponse xmlns=\"http://schemas.microsoft.com/sharepoint/taxonomy/soap/\"><GetTermSetsResult>" + ensembles
                    + "</GetTermSetsResult></GetTermSetsResponse></soap:Body></soap:Envelope>");
                c.Response.ContentType = "application/soap+xml; charset=utf-8";
                c.Response.ContentLength64 = octets.Length;
                c.Response.OutputStream.Write(octets, 0, octets.Length);
                c.Response.Close();
            }
        });
        try
        {
            var entree = new Item("_input");
            entree.SetAttribute("siteurl", url + "sites/ventes");
            entree.SetAttribute("usehttpkeepalive", "false");
            entree.SetAttribute("termStoreId", "s1");
            entree.SetAttribute("termSetId", "t1");
            var sortie = new Sortie();
            new TermStoreOperation().Exec(new ScriptContext(new ExecutionContext2(sortie, entree)));

            Assert.Equal("/sites/ventes/_vti_bin/taxonomyclientservice.asmx", chemins[0]);
            Assert.Equal(new[] { "a1:Pays", "b2:Villes" }, sortie.Lignes);
        }
        finally
        {
            ecoute.Stop();
            boucle.Wait(5000);
        }
    }
}
