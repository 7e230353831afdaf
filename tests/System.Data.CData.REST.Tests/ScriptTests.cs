using System.Collections.Generic;
using MelmeTro;
using OAuthClient;
using Xunit;

namespace System.Data.CData.REST.Tests;

// A script of the engine (MirorelScriptRunner) run in a context of the host (FeedUrls): set, if with an expression, push.
public class ScriptTests
{
    private sealed class Recueil : MIRORELCallback
    {
        public List<MIRORELItem> Items = new List<MIRORELItem>();
        public void FireItem(MIRORELItem item) { Items.Add(item); }
    }

    private static List<MIRORELItem> Executer(string script)
    {
        Recueil recueil = new Recueil();
        FeedUrls hote = new FeedUrls(IO.Path.GetTempPath(), null);
        ScriptContext contexte = (ScriptContext)hote.F(new ResultSink(recueil), null, null, null, 8);
        MirorelScriptRunner runner = new MirorelScriptRunner(null, "test.mirorel");
        runner.ParseSource("test.mirorel", null, script, null, null);
        runner.Execute(contexte.GetExecution());
        return recueil.Items;
    }

    [Fact]
    public void Un_script_donne_les_items_que_sa_condition_laisse_passer()
    {
        List<MIRORELItem> items = Executer(
            "<mirorel:set attr=\"nom\" value=\"a\"/>" +
            "<mirorel:if exp=\"3 * 2 == 6\"><mirorel:push/></mirorel:if>" +
            "<mirorel:if exp=\"1 > 2\"><mirorel:set attr=\"nom\" value=\"b\"/><mirorel:push/></mirorel:if>");
        Assert.Single(items);
        Assert.Equal("a", items[0].GetAttr("nom"));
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
}
