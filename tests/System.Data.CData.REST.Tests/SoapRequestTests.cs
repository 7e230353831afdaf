using System.Collections.Generic;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using MelmeTro;
using OAuthClient;
using Xunit;

namespace System.Data.CData.REST.Tests;

// A SOAP call of the driver's SOAP chain (SoapRequest, set up by RequestDispatcher from the script's input item), and a
// SharePoint operation over it (DeleteList through ListManagementClient), answered by a loopback HttpListener made here.
public class SoapRequestTests
{
    // Answers each request with the text that the answer gives for its path, until disposed; keeps the last request's parts
    // and each request's path and body (the SharePoint test files share it).
    internal sealed class Serveur : IDisposable
    {
        private readonly HttpListener ecoute;
        private readonly Task boucle;
        public readonly string Url;
        public readonly List<string> Appels = new();
        public string CorpsRecu;
        public string ActionRecue;
        public string CheminRecu;
        public string AutorisationRecue;
        public string AcceptRecu;

        public Serveur(int statut, string reponse) : this(statut, _ => reponse)
        {
        }

        public Serveur(int statut, Func<string, string> reponse)
        {
            ecoute = Ecoute.Ouvrir("/", out string url);
            Url = url;
            boucle = Task.Run(() =>
            {
                while (true)
                {
                    HttpListenerContext contexte;
                    try { contexte = ecoute.GetContext(); } catch (Exception) { return; }
                    ActionRecue = contexte.Request.Headers["SOAPAction"];
                    CheminRecu = contexte.Request.Url.AbsolutePath;
                    AcceptRecu = contexte.Request.Headers["Accept"];
                    AutorisationRecue = contexte.Request.Headers["Authorization"];
                    using (var lecteur = new IO.StreamReader(contexte.Request.InputStream)) CorpsRecu = lecteur.ReadToEnd();
                    Appels.Add(CheminRecu + " " + CorpsRecu);
                    byte[] octets = Encoding.UTF8.GetBytes(reponse(CheminRecu));
                    contexte.Response.StatusCode = statut;
                    contexte.Response.ContentType = "text/xml; charset=utf-8";
                    contexte.Response.ContentLength64 = octets.Length;
                    contexte.Response.OutputStream.Write(octets, 0, octets.Length);
                    contexte.Response.Close();
                }
            });
        }

        public void Dispose()
        {
            ecoute.Close();
            boucle.Wait(5000);
        }
    }

    // Keeps the attributes of each item that the response's path gives.
    private sealed class Recepteur : IContextReceiver
    {
        public readonly List<string> Titres = new();

        public void SinkContext(MIRORELContext contexte)
        {
            Titres.Add(contexte.GetOutputItem().GetAttr("title"));
        }
    }

    private static SoapRequest Requete(string url, Recepteur recepteur)
    {
        var entree = new Item("_input");
        entree.SetAttribute("url", url + "_vti_bin/Lists.asmx");
        entree.SetAttribute("usehttpkeepalive", "false");
        SoapRequest requete = new SharePointOnlineClient(null);
        RequestDispatcher.j(new ScriptContext(new ExecutionContext2(null, entree)), requete);
        requete.RunRequest();
        requete.SetMethodName("GetList");
        requete.SetMethodUri("http://schemas.microsoft.com/sharepoint/soap/");
        requete.SetSoapAction("http://schemas.microsoft.com/sharepoint/soap/GetList");
        requete.AddParam("listName", "Clients");
        requete.SetParentRequest(recepteur);
        requete.AddPath("/Envelope/Body/GetListResponse/GetListResult/List");
        return requete;
    }

    [Fact]
    public void Un_appel_poste_l_enveloppe_et_rend_les_elements_de_la_reponse()
    {
        using var serveur = new Serveur(200,
            "<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body>" +
            "<GetListResponse xmlns=\"http://schemas.microsoft.com/sharepoint/soap/\"><GetListResult><List Title=\"Clients\" ID=\"{7}\"/>" +
            "</GetListResult></GetListResponse></soap:Body></soap:Envelope>");
        var recepteur = new Recepteur();
        Requete(serveur.Url, recepteur).Post();
        serveur.Dispose();

        Assert.Equal("http://schemas.microsoft.com/sharepoint/soap/GetList", serveur.ActionRecue);
        Assert.Contains("<listName>Clients</listName>", serveur.CorpsRecu);
        Assert.Equal(new[] { "Clients" }, recepteur.Titres);
    }

    [Fact]
    public void Une_faute_SOAP_devient_une_erreur_a_son_code_et_son_message()
    {
        using var serveur = new Serveur(500,
            "<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body>" +
            "<soap:Fault><faultcode>soap:Server</faultcode><faultstring>Exception of type SoapServerException was thrown.</faultstring>" +
            "<detail><errorstring xmlns=\"http://schemas.microsoft.com/sharepoint/soap/\">List does not exist.</errorstring></detail>" +
            "</soap:Fault></soap:Body></soap:Envelope>");
        var e = Assert.ThrowsAny<MIRORELException>(() => Requete(serveur.Url, new Recepteur()).Post());
        Assert.Contains("List does not exist.", e.Message);
    }

    // Keeps the items that an operation pushes.
    internal sealed class Sortie : ICompilable
    {
        public readonly List<Item> Lignes = new();

        public void fz(ExecutionContext2 contexte, Item ligne) { Lignes.Add(Item.Duplicate(ligne, true)); }
    }

    internal static (ScriptContext, Sortie) ContexteSharePoint(string url, string liste, params (string nom, string valeur)[] autres)
    {
        var entree = new Item("_input");
        entree.SetAttribute("url", url);
        entree.SetAttribute("user", "ana");
        entree.SetAttribute("password", "s3cret");
        entree.SetAttribute("authscheme", "basic");
        entree.SetAttribute("usehttpkeepalive", "false");
        if (liste != null) entree.SetAttribute("list", liste);
        foreach (var (nom, valeur) in autres) entree.SetAttribute(nom, valeur);
        var sortie = new Sortie();
        return (new ScriptContext(new ExecutionContext2(sortie, entree)), sortie);
    }

    [Fact]
    public void DeleteList_appelle_le_service_Lists_du_site_et_rend_le_succes()
    {
        using var serveur = new Serveur(200,
            "<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body>" +
            "<DeleteListResponse xmlns=\"http://schemas.microsoft.com/sharepoint/soap/\" /></soap:Body></soap:Envelope>");
        var (contexte, sortie) = ContexteSharePoint(serveur.Url + "sites/ventes", "Clients");
        new DeleteList().Exec(contexte);
        serveur.Dispose();

        Assert.Equal("/sites/ventes/_vti_bin/Lists.asmx", serveur.CheminRecu);
        Assert.Equal("http://schemas.microsoft.com/sharepoint/soap/DeleteList", serveur.ActionRecue);
        Assert.Contains("<listName>Clients</listName>", serveur.CorpsRecu);
        Assert.Equal("Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes("ana:s3cret")), serveur.AutorisationRecue);
        Assert.Equal("true", Assert.Single(sortie.Lignes).GetValue("Success"));
    }

    [Fact]
    public void GetLists_ne_rend_que_les_listes_du_type_demande_avec_leur_modele()
    {
        using var serveur = new Serveur(200,
            "<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body>" +
            "<GetListCollectionResponse xmlns=\"http://schemas.microsoft.com/sharepoint/soap/\"><GetListCollectionResult><Lists>" +
            "<List Title=\"Clients\" ServerTemplate=\"100\" DefaultViewUrl=\"/Lists/Clients/AllItems.aspx\" />" +
            "<List Title=\"Contrats\" ServerTemplate=\"101\" DefaultViewUrl=\"/Contrats/Forms/AllItems.aspx\" />" +
            "</Lists></GetListCollectionResult></GetListCollectionResponse></soap:Body></soap:Envelope>");
        var (contexte, sortie) = ContexteSharePoint(serveur.Url + "sites/ventes", null, ("listtype", "DocumentLibrary"));
        new GetLists().Exec(contexte);

        var ligne = Assert.Single(sortie.Lignes);
        Assert.Equal("DocumentLibrary", ligne.GetValue("BaseTemplate"));
        Assert.Equal("/Contrats/Forms/AllItems.aspx", ligne.GetValue("url"));
    }

    [Fact]
    public void GetRoleDefinitions_demande_les_roles_d_un_principal_a_l_API_REST_du_site()
    {
        using var serveur = new Serveur(200,
            "{\"d\":{\"results\":[{\"__metadata\":{\"id\":\"r1\",\"uri\":\"http://x/r1\",\"type\":\"SP.RoleDefinition\"}," +
            "\"BasePermissions\":{\"__metadata\":{\"type\":\"SP.BasePermissions\"},\"High\":\"2147483647\",\"Low\":\"4294967295\"}," +
            "\"Description\":\"Has full control.\",\"Id\":1073741829,\"Name\":\"Full Control\"}]}}");
        var (contexte, sortie) = ContexteSharePoint(serveur.Url, null, ("SiteURL", serveur.Url + "sites/ventes/"),
            ("listname", "Clients VIP"), ("principalId", "7"));
        new GetRoleDefinitions().Exec(contexte);
        serveur.Dispose();

        Assert.Equal("/sites/ventes/_api/web/lists/getbytitle('Clients%20VIP')/roleassignments/getbyprincipalid(7)/RoleDefinitionBindings",
            Uri.UnescapeDataString(serveur.CheminRecu).Replace(" ", "%20"));
        Assert.Equal("application/json; odata=verbose", serveur.AcceptRecu);
        Assert.Equal("Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes("ana:s3cret")), serveur.AutorisationRecue);
        var role = Assert.Single(sortie.Lignes);
        Assert.Equal(("Full Control", "1073741829", "2147483647", "SP.RoleDefinition"),
            (role.GetValue("name"), role.GetValue("id"), role.GetValue("PermissionHigh"), role.GetValue("type")));
    }

    private sealed class Entrees : IVisitor
    {
        public readonly List<ODataEntry> Liste = new();
        public void Visit(ODataEntry entree) { Liste.Add(entree); }
    }

    [Fact]
    public void Un_objet_sans_metadonnees_devient_une_entree_imbriquee()
    {
        var entrees = new Entrees();
        new ODataParser(entrees, false).ParseXml("{\"d\":{\"results\":[{\"BasePermissions\":{\"High\":\"2147483647\"},\"Name\":\"Lecture\"}]}}");

        var entree = Assert.Single(entrees.Liste);
        var permissions = Assert.IsType<ODataEntry>(entree.PropertyValues[0]);
        Assert.Equal(("BasePermissions", "Name", "Lecture"), ((string)entree.PropertyNames[0], (string)entree.PropertyNames[1], (string)entree.PropertyValues[1]));
        Assert.Equal(("High", "2147483647"), ((string)permissions.PropertyNames[0], (string)permissions.PropertyValues[0]));
    }

    // The site's REST helper sends only GET and POST; any other method is refused instead of sending nothing.
    [Fact]
    public void L_API_REST_du_site_refuse_une_methode_autre_que_GET_ou_POST()
    {
        var (contexte, _) = ContexteSharePoint("http://127.0.0.1:9/sites/ventes", null);
        MIRORELException erreur = Assert.Throws<MIRORELException>(() =>
            new SharePointConnection(contexte, null).SendRequest(contexte, "http://127.0.0.1:9/sites/ventes/_api/web", "PUT", null));
        Assert.Contains("The PUT method is not supported.", erreur.Message);
    }

    [Fact]
    public void GetListColumns_rend_la_cle_d_abord_et_le_type_de_resultat_d_une_colonne_calculee()
    {
        using var serveur = new Serveur(200,
            "<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body>" +
            "<GetListResponse xmlns=\"http://schemas.microsoft.com/sharepoint/soap/\"><GetListResult><List Title=\"Clients\"><Fields>" +
            "<Field Name=\"Total\" DisplayName=\"Total\" Type=\"Calculated\" ResultType=\"Currency\" />" +
            "<Field Name=\"ID\" DisplayName=\"ID\" Type=\"Counter\" PrimaryKey=\"TRUE\" ReadOnly=\"TRUE\" />" +
            "</Fields></List></GetListResult></GetListResponse></soap:Body></soap:Envelope>");
        var (contexte, sortie) = ContexteSharePoint(serveur.Url + "sites/ventes", "Clients");
        new GetListColumns().Exec(contexte);

        Assert.Equal(new[] { ("ID", "Counter", "True"), ("Total", "Calculated(currency)", "False") },
            sortie.Lignes.ConvertAll(l => (l.GetValue("name"), l.GetValue("type"), l.GetValue("iskey"))).ToArray());
    }
}
