using System.Net;
using OAuthClient;
using Xunit;

namespace System.Data.CData.REST.Tests;

// CreateList: the list goes to SharePoint's AddList with its template's number (RequestDispatcher.g: "Tasks" is 107), then
// the columns of its "columns" aggregate (XML rows, Xur.H) to UpdateList through AddListColumns. SoapRequestTests.Serveur
// answers.
public class CreateListTests
{
    [Fact]
    public void Une_liste_creee_part_avec_le_numero_de_son_modele_puis_ses_colonnes()
    {
        using var serveur = new SoapRequestTests.Serveur(200, "<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body>"
            + "<Response xmlns=\"http://schemas.microsoft.com/sharepoint/soap/\"><Result><List/></Result></Response></soap:Body></soap:Envelope>");
        var (contexte, _) = SoapRequestTests.ContexteSharePoint(serveur.Url, "Commandes", ("template", "Tasks"), ("description", "Les commandes"),
            ("columns", "<Columns><Column><ColumnName>Echeance</ColumnName><ColumnType>datetime</ColumnType></Column></Columns>"));
        contexte.SetObject("connection", new PooledConnection("create-list"));
        new CreateListOperation().Exec(contexte);
        serveur.Dispose();
        var corps = serveur.Appels.ConvertAll(WebUtility.HtmlDecode);

        Assert.Contains("<templateID>107</templateID>", corps[0]);
        Assert.Contains(corps, c => c.Contains("<UpdateList") && c.Contains("Echeance") && c.Contains("Type=\"DateTime\""));
    }
}
