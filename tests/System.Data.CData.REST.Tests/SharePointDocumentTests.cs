using System.Net;
using OAuthClient;
using Xunit;

namespace System.Data.CData.REST.Tests;

// SharePoint document operations, answered by SoapRequestTests' loopback server: the site's one library for the Lists
// service, the RPC's reply for author.dll.
public class SharePointDocumentTests
{
    private static SoapRequestTests.Serveur Serveur(string methode) => new SoapRequestTests.Serveur(200, chemin => chemin.EndsWith("author.dll")
        ? "<html><head><title>vermeer RPC packet</title></head>\n<body>\n<p>method=" + methode + ":5.0.2.6738\n</body>\n</html>\n"
        : "<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body>"
          + "<GetListCollectionResponse xmlns=\"http://schemas.microsoft.com/sharepoint/soap/\"><GetListCollectionResult><Lists>"
          + "<List Title=\"Shared Documents\" DefaultViewUrl=\"/sites/ventes/Shared Documents/Forms/AllItems.aspx\" /></Lists>"
          + "</GetListCollectionResult></GetListCollectionResponse></soap:Body></soap:Envelope>");

    // The document given as a full, escaped URL: the site is cut from it at the library's name (RequestDispatcher.o).
    [Fact]
    public void DeleteDocument_d_une_URL_complete_envoie_le_retrait_au_site_de_l_URL()
    {
        using var serveur = Serveur("remove documents");
        var (contexte, sortie) = SoapRequestTests.ContexteSharePoint(serveur.Url, null, ("library", "Shared Documents"),
            ("path", serveur.Url + "sites/ventes/Shared%20Documents/2026/devis.txt"));
        new DeleteDocument().Exec(contexte);
        serveur.Dispose();

        Assert.Equal("/sites/ventes/_vti_bin/_vti_aut/author.dll", serveur.CheminRecu);
        Assert.EndsWith("url_list=[Shared Documents/2026/devis.txt]", WebUtility.UrlDecode(serveur.CorpsRecu));
        Assert.Equal("true", Assert.Single(sortie.Lignes).GetValue("Success"));
    }

    // The copy within the site is the site's move RPC with docopy (CopyDocument before: always refused as on GAE, then
    // posted to the document's path).
    [Fact]
    public void CopyDocument_dans_le_site_envoie_la_copie_au_site()
    {
        using var serveur = Serveur("move document");
        var (contexte, sortie) = SoapRequestTests.ContexteSharePoint(serveur.Url, null, ("SiteUrl", serveur.Url + "sites/ventes"),
            ("DocumentLibrary", "Shared Documents"), ("DocumentName", "/2026/devis.txt"), ("NewDocumentName", "/2026/copie.txt"));
        new CopyDocument().Exec(contexte);
        serveur.Dispose();

        Assert.Contains("/sites/ventes/_vti_bin/_vti_aut/author.dll method=move document:5.0.2.6738&service_name=/&oldUrl=Shared Documents/2026/devis.txt"
            + "&newUrl=Shared Documents/2026/copie.txt&url_list=[]&rename_option=findbacklinks&docopy=true", serveur.Appels.ConvertAll(WebUtility.UrlDecode));
        Assert.Equal("true", Assert.Single(sortie.Lignes).GetValue("Success"));
    }
}
