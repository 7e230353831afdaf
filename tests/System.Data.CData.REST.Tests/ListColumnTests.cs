using System.Net;
using MelmeTro;
using OAuthClient;
using Xunit;

namespace System.Data.CData.REST.Tests;

// AddListColumns: a column's type given in the driver's words (GetListColumns' "datetime") goes to SharePoint's UpdateList
// in the form of its Type attribute (RequestDispatcher.toColumnType). SoapRequestTests.Serveur answers.
public class ListColumnTests
{
    [Fact]
    public void Le_type_d_une_colonne_ajoutee_part_sous_le_nom_de_SharePoint()
    {
        using var serveur = new SoapRequestTests.Serveur(200, "<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body>"
            + "<UpdateListResponse xmlns=\"http://schemas.microsoft.com/sharepoint/soap/\"><UpdateListResult><Results/></UpdateListResult></UpdateListResponse></soap:Body></soap:Envelope>");
        var (contexte, _) = SoapRequestTests.ContexteSharePoint(serveur.Url, "Commandes", ("ColumnName", "Echeance"), ("ColumnType", "datetime"));
        new AddListColumnsOperation().Exec(contexte);
        serveur.Dispose();

        Assert.Contains("Type=\"DateTime\"", WebUtility.HtmlDecode(serveur.CorpsRecu));
    }
}
