using System.Collections.Generic;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using MelmeTro;
using OAuthClient;
using Xunit;

namespace System.Data.CData.REST.Tests;

// A SharePoint document operation (DeleteDocument) whose document is given as a full URL: the site is cut from it at the
// library's name (RequestDispatcher.o), and the remove RPC goes to that site. A loopback HttpListener made here answers.
public class SharePointDocumentTests
{
    private sealed class Sortie : ICompilable
    {
        public readonly List<Item> Lignes = new();

        public void fz(ExecutionContext2 contexte, Item ligne) { Lignes.Add(Item.Duplicate(ligne, true)); }
    }

    [Fact]
    public void DeleteDocument_d_une_URL_complete_envoie_le_retrait_au_site_de_l_URL()
    {
        var ecoute = new HttpListener();
        string url = null;
        for (int essai = 0; ; essai++)
        {
            url = "http://127.0.0.1:" + (20000 + Random.Shared.Next(20000)) + "/";
            ecoute.Prefixes.Clear();
            ecoute.Prefixes.Add(url);
            try { ecoute.Start(); break; }
            catch (HttpListenerException) when (essai < 20) { }
        }
        var chemins = new List<string>();
        var corps = new List<string>();
        var boucle = Task.Run(() =>
        {
            while (ecoute.IsListening)
            {
                HttpListenerContext c;
                try { c = ecoute.GetContext(); } catch (HttpListenerException) { return; }
                using (var lecteur = new IO.StreamReader(c.Request.InputStream)) corps.Add(lecteur.ReadToEnd());
                chemins.Add(c.Request.Url.AbsolutePath);
                byte[] octets = Encoding.UTF8.GetBytes(c.Request.Url.AbsolutePath.EndsWith("author.dll")
                    ? "<html><head><title>vermeer RPC packet</title></head>\n<body>\n<p>method=remove documents:5.0.2.6738\n</body>\n</html>\n"
                    : "<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body>"
                      + "<GetListCollectionResponse xmlns=\"http://schemas.microsoft.com/sharepoint/soap/\"><GetListCollectionResult><Lists>"
                      + "<List Title=\"Documents\" DefaultViewUrl=\"/sites/ventes/Shared Documents/Forms/AllItems.aspx\" /></Lists>"
                      + "</GetListCollectionResult></GetListCollectionResponse></soap:Body></soap:Envelope>");
                c.Response.ContentType = "text/html; charset=utf-8";
                c.Response.ContentLength64 = octets.Length;
                c.Response.OutputStream.Write(octets, 0, octets.Length);
                c.Response.Close();
            }
        });
        try
        {
            var entree = new Item("_input");
            entree.SetAttribute("url", url);
            entree.SetAttribute("user", "ana");
            entree.SetAttribute("password", "s3cret");
            entree.SetAttribute("authscheme", "basic");
            entree.SetAttribute("usehttpkeepalive", "false");
            entree.SetAttribute("library", "Documents");
            entree.SetAttribute("path", url + "sites/ventes/Documents/2026/devis.txt");
            var sortie = new Sortie();
            new DeleteDocument().Exec(new ScriptContext(new ExecutionContext2(sortie, entree)));

            Assert.Equal("/sites/ventes/_vti_bin/_vti_aut/author.dll", chemins[^1]);
            Assert.Contains("url_list=[", corps[^1]);
            Assert.EndsWith("2026/devis.txt]", WebUtility.UrlDecode(corps[^1]));
            Assert.Equal("true", Assert.Single(sortie.Lignes).GetValue("Success"));
        }
        finally
        {
            ecoute.Stop();
            boucle.Wait(5000);
        }
    }
}
