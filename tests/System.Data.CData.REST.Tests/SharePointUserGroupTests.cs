using System.Collections.Generic;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using MelmeTro;
using OAuthClient;
using Xunit;

namespace System.Data.CData.REST.Tests;

// The group, role and user operations over SharePointService, the client of the site's UserGroup service, answered by
// a loopback HttpListener made here.
public class SharePointUserGroupTests
{
    private sealed class Sortie : ICompilable
    {
        public readonly List<Item> Lignes = new();

        public void fz(ExecutionContext2 contexte, Item ligne) { Lignes.Add(Item.Duplicate(ligne, true)); }
    }

    private static (string action, string corps, string chemin, List<Item> lignes) Executer(MIRORELOperation operation, string reponse, params (string nom, string valeur)[] entrees)
    {
        var ecoute = new HttpListener();
        string url;
        for (int essai = 0; ; essai++)
        {
            url = "http://127.0.0.1:" + (20000 + Random.Shared.Next(20000)) + "/";
            ecoute.Prefixes.Clear();
            ecoute.Prefixes.Add(url);
            try { ecoute.Start(); break; }
            catch (HttpListenerException) when (essai < 20) { }
        }
        string action = null, corps = null, chemin = null;
        var boucle = Task.Run(() =>
        {
            var c = ecoute.GetContext();
            action = c.Request.Headers["SOAPAction"];
            chemin = c.Request.Url.AbsolutePath;
            using (var lecteur = new IO.StreamReader(c.Request.InputStream)) corps = lecteur.ReadToEnd();
            byte[] octets = Encoding.UTF8.GetBytes("<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body>" + reponse + "</soap:Body></soap:Envelope>");
            c.Response.ContentType = "text/xml; charset=utf-8";
            c.Response.ContentLength64 = octets.Length;
            c.Response.OutputStream.Write(octets, 0, octets.Length);
            c.Response.Close();
        });
        var entree = new Item("_input");
        entree.SetAttribute("url", url + "sites/ventes");
        entree.SetAttribute("user", "ana");
        entree.SetAttribute("password", "s3cret");
        entree.SetAttribute("authscheme", "basic");
        entree.SetAttribute("usehttpkeepalive", "false");
        foreach (var (nom, valeur) in entrees) entree.SetAttribute(nom, valeur);
        var sortie = new Sortie();
        try
        {
            operation.Exec(new ScriptContext(new ExecutionContext2(sortie, entree)));
        }
        finally
        {
            boucle.Wait(5000);
            ecoute.Close();
        }
        return (action, corps, chemin, sortie.Lignes);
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
