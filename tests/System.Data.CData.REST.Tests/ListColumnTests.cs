using System.Collections.Generic;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using MelmeTro;
using OAuthClient;
using Xunit;

namespace System.Data.CData.REST.Tests;

// AddListColumns: a column's type given in the driver's words (GetListColumns' "datetime") goes to SharePoint's UpdateList
// in the form of its Type attribute (RequestDispatcher.t). A loopback HttpListener made here answers.
public class ListColumnTests
{
    private sealed class Sortie : ICompilable
    {
        public void fz(ExecutionContext2 contexte, Item ligne) { }
    }

    [Fact]
    public void Le_type_d_une_colonne_ajoutee_part_sous_le_nom_de_SharePoint()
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
                using (var lecteur = new IO.StreamReader(c.Request.InputStream)) corps.Add(lecteur.ReadToEnd());
                byte[] octets = Encoding.UTF8.GetBytes("<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body>"
                    + "<UpdateListResponse xmlns=\"http://schemas.microsoft.com/sharepoint/soap/\"><UpdateListResult><Results/></UpdateListResult></UpdateListResponse></soap:Body></soap:Envelope>");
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
            entree.SetAttribute("ColumnName", "Echeance");
            entree.SetAttribute("ColumnType", "datetime");
            new AddListColumnsOperation().Exec(new ScriptContext(new ExecutionContext2(new Sortie(), entree)));

            Assert.Contains("Type=\"DateTime\"", WebUtility.HtmlDecode(corps[^1]));
        }
        finally
        {
            ecoute.Stop();
            boucle.Wait(5000);
        }
    }
}
