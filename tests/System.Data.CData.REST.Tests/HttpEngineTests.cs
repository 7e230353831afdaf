using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using MelmeTro;
using OAuthClient;
using Xunit;

namespace System.Data.CData.REST.Tests;

// A request of the driver's HTTP chain (HttpRequestProcessor, its settings and EventAdapter over the engine HttpExchange),
// answered by a loopback HttpListener made here.
public class HttpEngineTests
{
    // Answers the given number of requests in turn: each answer is (status, content type, body, Location header or null).
    private sealed class Serveur : IDisposable
    {
        private readonly HttpListener ecoute;
        private readonly Task boucle;
        public readonly string Url;
        public string MethodeRecue;
        public string CorpsRecu;
        public string TypeRecu;
        public string AutorisationRecue;
        public string RequeteRecue;
        public readonly System.Collections.Generic.List<string> Chemins = new();

        public Serveur(int statut, string typeContenu, string reponse) : this((statut, typeContenu, reponse, null)) { }

        public Serveur(params (int statut, string type, string corps, string lieu)[] reponses)
        {
            ecoute = Ecoute.Ouvrir("/", out string url);
            Url = url;
            boucle = Task.Run(() =>
            {
                foreach (var r in reponses)
                {
                    var contexte = ecoute.GetContext();
                    Chemins.Add(contexte.Request.Url.AbsolutePath);
                    RequeteRecue = contexte.Request.RawUrl;
                    MethodeRecue = contexte.Request.HttpMethod;
                    TypeRecu = contexte.Request.ContentType;
                    AutorisationRecue = contexte.Request.Headers["Authorization"];
                    using (var lecteur = new IO.StreamReader(contexte.Request.InputStream)) CorpsRecu = lecteur.ReadToEnd();
                    byte[] octets = Encoding.UTF8.GetBytes(r.corps);
                    contexte.Response.StatusCode = r.statut;
                    contexte.Response.ContentType = r.type;
                    if (r.lieu != null) contexte.Response.RedirectLocation = r.lieu;
                    contexte.Response.ContentLength64 = octets.Length;
                    contexte.Response.OutputStream.Write(octets, 0, octets.Length);
                    contexte.Response.Close();
                }
            });
        }

        public void Dispose()
        {
            boucle.Wait(5000);
            ecoute.Close();
        }
    }

    [Fact]
    public void Un_post_envoie_le_corps_et_rend_le_texte_de_la_reponse()
    {
        using var serveur = new Serveur(200, "application/json; charset=utf-8", "{\"nom\":\"Élodie\"}");
        var reglages = new HttpRequestSettings();
        reglages.SetUrl(serveur.Url + "personnes");
        reglages.SetContentType("application/json");
        reglages.SetAuthScheme("basic");
        reglages.SetUser("ana");
        reglages.SetPassword("s3cret");
        var requete = new HttpRequestProcessor(reglages, false);
        requete.P("{\"id\":7}");

        string texte = new EventAdapter().Y(requete);

        Assert.Equal("{\"nom\":\"Élodie\"}", texte);
        Assert.Equal("POST", serveur.MethodeRecue);
        Assert.Equal("{\"id\":7}", serveur.CorpsRecu);
        Assert.Equal("application/json", serveur.TypeRecu);
        Assert.Equal("Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes("ana:s3cret")), serveur.AutorisationRecue);
        Assert.Equal(200, requete.GetStatusCode());
        Assert.Equal("application/json; charset=utf-8", requete.GetContentType());
    }

    [Fact]
    public void Un_post_en_chaine_de_requete_ajoute_les_champs_a_la_requete_de_l_url()
    {
        using var serveur = new Serveur(200, "text/plain", "ok");
        var reglages = new HttpRequestSettings();
        reglages.SetUrl(serveur.Url + "p?x=2");
        reglages.SetAcceptEncoding("querystring");
        var requete = new HttpRequestProcessor(reglages, false);
        requete.AddFormField("a", "1");

        new EventAdapter().Y(requete);

        Assert.Equal("GET", serveur.MethodeRecue);
        Assert.Equal("/p?x=2&a=1", serveur.RequeteRecue);
    }

    [Fact]
    public void Une_reponse_en_erreur_donne_son_code_et_le_message_lu_au_chemin_d_erreur()
    {
        using var serveur = new Serveur(404, "application/json", "{\"error\":{\"code\":\"E12\",\"message\":\"Client absent\"}}");
        var reglages = new HttpRequestSettings();
        reglages.SetUrl(serveur.Url + "clients/9");
        reglages.AddErrorCodePath("/json/error/code");
        reglages.AddErrorMessagePath("/json/error/message");
        var requete = new HttpRequestProcessor(reglages, false);

        var erreur = Assert.ThrowsAny<MIRORELException>(() => new EventAdapter().x(requete));

        Assert.Equal("404", erreur.GetCode());
        Assert.Equal("[E12] Client absent.", erreur.Message.Trim());
    }

    [Fact]
    public void Une_redirection_est_suivie_quand_les_reglages_le_demandent()
    {
        using var serveur = new Serveur((302, "text/plain", "", "/nouveau"), (200, "text/plain", "arrivé", null));
        var reglages = new HttpRequestSettings();
        reglages.SetUrl(serveur.Url + "ancien");
        reglages.SetFollowRedirects(1);
        var requete = new HttpRequestProcessor(reglages, false);

        string texte = new EventAdapter().x(requete);

        Assert.Equal("arrivé", texte);
        Assert.Equal(new[] { "/ancien", "/nouveau" }, serveur.Chemins);
    }

    [Fact]
    public void Un_statut_a_reessayer_donne_l_erreur_de_reprise_avec_son_code()
    {
        using var serveur = new Serveur(503, "text/plain", "occupé");
        var reglages = new HttpRequestSettings();
        reglages.SetUrl(serveur.Url + "file");
        reglages.SetRetryStatusCodes(new[] { 503 });
        var requete = new HttpRequestProcessor(reglages, false);

        var erreur = Assert.Throws<FilterCondition>(() => new EventAdapter().x(requete));

        Assert.Equal("503", erreur.GetCode());
        Assert.Contains("Code: 503", erreur.Message);
    }
}
