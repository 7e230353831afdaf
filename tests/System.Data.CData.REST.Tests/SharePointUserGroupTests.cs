using System.Collections.Generic;
using MelmeTro;
using OAuthClient;
using Xunit;

namespace System.Data.CData.REST.Tests;

// The group, role and user operations over SharePointService, the client of the site's UserGroup service, answered by
// SoapRequestTests' loopback server.
public class SharePointUserGroupTests
{
    private static (string action, string corps, string chemin, List<Item> lignes) Executer(MIRORELOperation operation, string reponse, params (string nom, string valeur)[] entrees)
    {
        using var serveur = new SoapRequestTests.Serveur(200, "<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body>" + reponse + "</soap:Body></soap:Envelope>");
        var (contexte, sortie) = SoapRequestTests.ContexteSharePoint(serveur.Url + "sites/ventes", null, entrees);
        operation.Exec(contexte);
        serveur.Dispose();
        return (serveur.ActionRecue, serveur.CorpsRecu, serveur.CheminRecu, sortie.Lignes);
    }

    [Fact]
    public void CreateGroup_envoie_AddGroup_et_rend_le_groupe_cree()
    {
        var (action, corps, chemin, lignes) = Executer(new CreateGroupOperation(),
            "<AddGroupResponse xmlns=\"http://schemas.microsoft.com/sharepoint/soap/directory/\" />",
            ("name", "Ventes"), ("ownerlogin", "dom\\ana"), ("ownertype", "USER"), ("defaultlogin", "dom\\bob"), ("description", "Equipe"));

        Assert.Equal("/sites/ventes/_vti_bin/UserGroup.asmx", chemin);
        Assert.Equal("http://schemas.microsoft.com/sharepoint/soap/directory/AddGroup", action);
        Assert.Contains("<groupName>Ventes</groupName>", corps);
        Assert.Contains("<ownerType>user</ownerType>", corps);
        var ligne = Assert.Single(lignes);
        Assert.Equal(("Ventes", "User", "dom\\bob", "1"), (ligne.GetValue("name"), ligne.GetValue("ownertype"), ligne.GetValue("defaultlogin"), ligne.GetValue("@affectedrows")));
    }

    [Fact]
    public void GetRoles_d_un_groupe_rend_ses_roles_FullMask_en_moins_un()
    {
        var (action, corps, _, lignes) = Executer(new GetRoles(),
            "<GetRoleCollectionFromGroupResponse xmlns=\"http://schemas.microsoft.com/sharepoint/soap/directory/\"><GetRoleCollectionFromGroupResult>" +
            "<GetRoleCollectionFromGroup><Roles><Role ID=\"1073741829\" Name=\"Full Control\" Type=\"Administrator\" Hidden=\"False\" BasePermissions=\"FullMask\" />" +
            "<Role ID=\"1073741826\" Name=\"Read\" Type=\"Reader\" Hidden=\"False\" BasePermissions=\"138612833\" /></Roles></GetRoleCollectionFromGroup>" +
            "</GetRoleCollectionFromGroupResult></GetRoleCollectionFromGroupResponse>",
            ("groupname", "Ventes"));

        Assert.Equal("http://schemas.microsoft.com/sharepoint/soap/directory/GetRoleCollectionFromGroup", action);
        Assert.Contains("<groupName>Ventes</groupName>", corps);
        Assert.Equal(new[] { ("Full Control", "-1", "Administrator"), ("Read", "138612833", "Reader") },
            lignes.ConvertAll(l => (l.GetValue("name"), l.GetValue("permissions"), l.GetValue("roletype"))).ToArray());
    }
}
