using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using MelmeTro;
using OAuthClient;
using Xunit;
using IO = System.IO;

namespace System.Data.CData.REST.Tests;

// The file operations over the driver's web request (SharePointRequest, RequestBase's HTTP run): CONCAT posts the
// operation and its parameters on the file's path and reports success; an error answer of the server is refused.
public class FileOperationTests
{
    private sealed class Recueil : MIRORELCallback
    {
        public readonly List<Dictionary<string, string>> Items = new List<Dictionary<string, string>>();

        public void FireItem(MIRORELItem item)
        {
            Items.Add(item.ListAttrs().ToDictionary(n => n, n => item.GetAttr(n)));
        }
    }

    private sealed class Serveur : IDisposable
    {
        private readonly HttpListener ecoute;
        private readonly Task boucle;
        public readonly string Url;
        public string MethodeRecue;
        public string RequeteRecue;

        public Serveur(int statut, string corps)
        {
            ecoute = Ecoute.Ouvrir("/webhdfs/v1", out string url);
            Url = url;
            boucle = Task.Run(() =>
            {
                var contexte = ecoute.GetContext();
                MethodeRecue = contexte.Request.HttpMethod;
                RequeteRecue = contexte.Request.Url.PathAndQuery;
                byte[] octets = Text.Encoding.UTF8.GetBytes(corps);
                contexte.Response.StatusCode = statut;
                contexte.Response.ContentType = "application/json";
                contexte.Response.ContentLength64 = octets.Length;
                contexte.Response.OutputStream.Write(octets, 0, octets.Length);
                contexte.Response.Close();
            });
        }

        public void Dispose()
        {
            boucle.Wait(5000);
            ecoute.Close();
        }
    }

    private static void Concat(Recueil recueil, string url)
    {
        ScriptContext contexte = (ScriptContext)new FeedUrls(IO.Path.GetTempPath(), null).F(new ResultSink(recueil), null, null, null, 8);
        MIRORELItem entree = contexte.CreateItem();
        entree.SetAttr("baseurl", url);
        entree.SetAttr("Path", "/donnees/total.csv");
        entree.SetAttr("Sources", "/donnees/a.csv,/donnees/b.csv");
        entree.SetAttr("User", "ana");
        entree.SetAttr("usehttpkeepalive", "false");
        contexte.Call(new ConcatOperation(), entree, recueil);
    }

    [Fact]
    public void Concat_poste_l_operation_sur_le_chemin_du_fichier()
    {
        Recueil recueil = new Recueil();
        using (Serveur serveur = new Serveur(200, "{}"))
        {
            Concat(recueil, serveur.Url);
            serveur.Dispose();

            Assert.Equal("POST", serveur.MethodeRecue);
            Assert.StartsWith("/webhdfs/v1/donnees/total.csv/?op=CONCAT", serveur.RequeteRecue);
            Assert.Contains("user.name=ana", serveur.RequeteRecue);
        }
        Assert.Equal("True", recueil.Items.Last()["success"]);
    }

    [Fact]
    public void Une_erreur_du_serveur_refuse_l_operation()
    {
        Recueil recueil = new Recueil();
        using (Serveur serveur = new Serveur(404, "{\"RemoteException\":{\"message\":\"File does not exist\"}}"))
        {
            Assert.ThrowsAny<MIRORELException>(() => Concat(recueil, serveur.Url));
        }
        Assert.DoesNotContain(recueil.Items, i => i.ContainsKey("success"));
    }

    // APPEND in 1 MB chunks: the first chunk gets no redirect, so it is not sent; the append stops there and fails.
    [Fact]
    public void Un_morceau_non_envoye_arrete_l_ajout_en_echec()
    {
        HttpListener ecoute = Ecoute.Ouvrir("/webhdfs/v1", out string url);
        int requetes = 0;
        Task boucle = Task.Run(() =>
        {
            try
            {
                while (true)
                {
                    var contexte = ecoute.GetContext();
                    // Only the second request is redirected.
                    if (++requetes == 2)
                    {
                        contexte.Response.StatusCode = 307;
                        contexte.Response.RedirectLocation = url + "/donnees/total.csv/?op=APPEND&data=true";
                    }
                    contexte.Request.InputStream.CopyTo(IO.Stream.Null);
                    contexte.Response.Close();
                }
            }
            catch (Exception) { }
        });
        Recueil recueil = new Recueil();
        try
        {
            ScriptContext contexte = (ScriptContext)new FeedUrls(IO.Path.GetTempPath(), null).F(new ResultSink(recueil), null, null, null, 8);
            contexte.SetObject("stream:Stream", new IO.MemoryStream(new byte[1024 * 1024 + 1]));
            MIRORELItem entree = contexte.CreateItem();
            entree.SetAttr("baseurl", url);
            entree.SetAttr("Path", "/donnees/total.csv");
            entree.SetAttr("ChunkSize", "1");
            entree.SetAttr("usehttpkeepalive", "false");
            contexte.Call(new AppendToFileOperation(), entree, recueil);
        }
        finally
        {
            ecoute.Close();
            boucle.Wait(5000);
        }
        Assert.Equal(1, requetes);
        Assert.Equal("false", recueil.Items.Last()["success"]);
    }
}
