using System.Collections.Generic;
using MelmeTro;
using OAuthClient;
using Xunit;

namespace System.Data.CData.REST.Tests;

// A script of the engine (MirorelScriptRunner) run in a context of the host (FeedUrls): set, if with an expression, push.
public class ScriptTests
{
    // Keeps the attributes of each item as it is given: the engine reuses its output item.
    private sealed class Recueil : MIRORELCallback
    {
        public List<Dictionary<string, string>> Items = new List<Dictionary<string, string>>();
        public void FireItem(MIRORELItem item)
        {
            Dictionary<string, string> valeurs = new Dictionary<string, string>();
            foreach (string nom in item.ListAttrs()) { valeurs[nom] = item.GetAttr(nom); }
            Items.Add(valeurs);
        }
    }

    private static List<Dictionary<string, string>> Executer(string script, string dossier = null)
    {
        Recueil recueil = new Recueil();
        FeedUrls hote = new FeedUrls(dossier ?? IO.Path.GetTempPath(), null);
        ScriptContext contexte = (ScriptContext)hote.F(new ResultSink(recueil), null, null, null, 8);
        MirorelScriptRunner runner = new MirorelScriptRunner(null, "test.mirorel");
        runner.ParseSource("test.mirorel", null, script, null, null);
        runner.Execute(contexte.GetExecution());
        return recueil.Items;
    }

    [Fact]
    public void Un_script_donne_les_items_que_sa_condition_laisse_passer()
    {
        List<Dictionary<string, string>> items = Executer(
            "<mirorel:set attr=\"nom\" value=\"a\"/>" +
            "<mirorel:if exp=\"3 * 2 == 6\"><mirorel:push/></mirorel:if>" +
            "<mirorel:if exp=\"1 > 2\"><mirorel:set attr=\"nom\" value=\"b\"/><mirorel:push/></mirorel:if>");
        Assert.Single(items);
        Assert.Equal("a", items[0]["nom"]);
    }

    [Fact]
    public void Une_expression_mal_formee_est_une_erreur_du_script()
    {
        MIRORELException erreur = Assert.ThrowsAny<MIRORELException>(() => Executer("<mirorel:if exp=\"3 * \"><mirorel:push/></mirorel:if>"));
        Assert.Contains("Cannot parse expression: 3 * ", erreur.Message);
    }

    [Fact]
    public void Un_mot_cle_inconnu_est_refuse_a_la_lecture()
    {
        MIRORELException erreur = Assert.ThrowsAny<MIRORELException>(() => Executer("<mirorel:inconnu/>"));
        Assert.Contains("Could not recognize the keyword", erreur.Message);
    }

    [Fact]
    public void Un_script_en_appelle_un_autre_par_son_fichier()
    {
        string dossier = IO.Path.Combine(IO.Path.GetTempPath(), "rest-script-" + Guid.NewGuid().ToString("N"));
        IO.Directory.CreateDirectory(dossier);
        try
        {
            IO.File.WriteAllText(IO.Path.Combine(dossier, "lignes.mirorel"),
                "<mirorel:set attr=\"ville\" value=\"Lyon\"/><mirorel:push/><mirorel:set attr=\"ville\" value=\"Nantes\"/><mirorel:push/>");
            List<Dictionary<string, string>> items = Executer("<mirorel:call op=\"~/lignes.mirorel\"><mirorel:set attr=\"ville\" value=\"[ville]\"/><mirorel:push/></mirorel:call>", dossier);
            Assert.Equal(new[] { "Lyon", "Nantes" }, items.ConvertAll(i => i.GetValueOrDefault("ville")));
        }
        finally
        {
            IO.Directory.Delete(dossier, true);
        }
    }

    [Fact]
    public void L_operation_json_get_donne_une_ligne_par_element_repete()
    {
        string fichier = IO.Path.Combine(IO.Path.GetTempPath(), "rest-json-" + Guid.NewGuid().ToString("N") + ".json");
        IO.File.WriteAllText(fichier, "{\"commandes\":[{\"id\":1,\"client\":\"A\"},{\"id\":2,\"client\":\"B\"}]}");
        try
        {
            Recueil recueil = new Recueil();
            ScriptContext contexte = (ScriptContext)new FeedUrls(IO.Path.GetTempPath(), null).F(new ResultSink(recueil), null, null, null, 8);
            Item entree = contexte.GetExecution().x();
            entree.AssignAttribute("uri", fichier);
            entree.AssignAttribute("repeatelement", "/json/commandes/");
            entree.AssignAttribute("map:id", "id");
            entree.AssignAttribute("map:client", "client");
            contexte.SetObject("connection", new PooledConnection("test"));

            new DomGetOperation2().Exec(contexte);

            Assert.Equal(new[] { "1", "2" }, recueil.Items.ConvertAll(i => i["id"]));
            Assert.Equal("B", recueil.Items[1]["client"]);
        }
        finally
        {
            IO.File.Delete(fichier);
        }
    }

    // An operation that describes its inputs: ville required, pays with a default.
    private sealed class Adresse : MIRORELOperation
    {
        public string Info() { return "<mirorel:info title=\"adresse\"><input name=\"ville\" required=\"true\"/><input name=\"pays\" default=\"FR\"/></mirorel:info>"; }

        public void Exec(MIRORELContext contexte)
        {
            contexte.SetOutput("ville", contexte.GetInput("ville"));
            contexte.SetOutput("pays", contexte.GetInput("pays"));
            contexte.PushItem();
        }
    }

    private static List<Dictionary<string, string>> Appeler(string ville)
    {
        Recueil recueil = new Recueil();
        ScriptContext contexte = (ScriptContext)new FeedUrls(IO.Path.GetTempPath(), null).F(new ResultSink(recueil), null, null, null, 8);
        MIRORELItem entree = contexte.CreateItem();
        if (ville != null) { entree.SetAttr("ville", ville); }
        contexte.Call(new Adresse(), entree, recueil);
        return recueil.Items;
    }

    [Fact]
    public void Une_operation_recoit_ses_entrees_avec_leurs_valeurs_par_defaut_et_refuse_une_requise_absente()
    {
        List<Dictionary<string, string>> items = Appeler("Lyon");
        Assert.Equal("Lyon", items[0]["ville"]);
        Assert.Equal("FR", items[0]["pays"]);
        Assert.Contains("ville", Assert.ThrowsAny<MIRORELException>(() => Appeler(null)).Message);
    }
}
