using System.Collections.Generic;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using OAuthClient;
using Xunit;

namespace System.Data.CData.REST.Tests;

// CreateList: the list goes to SharePoint's AddList with its template's number (RequestDispatcher.g: "Tasks" is 107), then
// the columns of its "columns" aggregate (XML rows, Xur.H) to UpdateList through AddListColumns. A loopback HttpListener
// made here answers.
public class CreateListTests
{
    private sealed class Sortie : ICompilable
    {
        public void fz(ExecutionContext2 contexte, Item ligne) { }
    }

    [Fact]
    public void Une_liste_creee_part_avec_le_numero_de_son_modele_puis_ses_colonnes()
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
        var corps = new List<string>();
        var boucle = Task.Run(() =>
        {
            while (ecoute.IsListening)
            {
                HttpListenerContext c;
                try { c = ecoute.GetContext(); } catch (HttpListenerException) { return; }
                using (var lecteur = new IO.StreamReader(c.Request.InputStream)) corps.Add(WebUtility.HtmlDecode(lecteur.ReadToEnd()));
                byte[] octets = Encoding.UTF8.GetBytes("<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body>"
                    + "<Response xmlns=\"http://schemas.microsoft.com/sharepoint/soap/\"><Result><List/></Result></Response></soap:Body></soap:Envelope>");
                c.Response.ContentType = "text/xml; charset=utf-8";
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
            entree.SetAttribute("list", "Commandes");
            entree.SetAttribute("template", "Tasks");
            entree.SetAttribute("description", "Les commandes");
            entree.SetAttribute("columns", "<Columns><Column><ColumnName>Echeance</ColumnName><ColumnType>datetime</ColumnType></Column></Columns>");
            var contexte = new ScriptContext(new ExecutionContext2(new Sortie(), entree));
            contexte.SetObject("connection", new PooledConnection("create-list"));
            new CreateListOperation().Exec(contexte);

            Assert.Contains("<templateID>107</templateID>", corps[0]);
            Assert.Contains(corps, c => c.Contains("<UpdateList") && c.Contains("Echeance") && c.Contains("Type=\"DateTime\""));
        }
        finally
        {
            ecoute.Stop();
            boucle.Wait(5000);
        }
    }
}
