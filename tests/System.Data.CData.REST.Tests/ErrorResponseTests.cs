using System.Collections.Generic;
using System.Reflection;
using MelmeTro;
using OAuthClient;
using Xunit;

namespace System.Data.CData.REST.Tests;

// The error of a REST response, read from the paths that the script's attributes name (ErrorResponseParser).
public class ErrorResponseTests
{
    // The script's input item: only its attributes are read.
    public class Attributs : DispatchProxy
    {
        public Dictionary<string, string[]> Valeurs = new();

        protected override object Invoke(MethodInfo method, object[] args)
        {
            string[] v = Valeurs.TryGetValue((string)args[0], out var t) ? t : new string[0];
            if (method.Name == "GetAttrCount") return v.Length;
            int i = args.Length > 1 ? (int)args[1] : 0;
            return i < v.Length ? v[i] : null;
        }
    }

    private static ErrorResponseParser Lecteur(Dictionary<string, string[]> valeurs)
    {
        var item = DispatchProxy.Create<MIRORELItem, Attributs>();
        ((Attributs)(object)item).Valeurs = valeurs;
        return new ErrorResponseParser(item);
    }

    private static void Valeur(ErrorResponseParser p, string chemin, string valeur)
    {
        p.SinkJoinNamed(new TextBuilder2(chemin), valeur);
    }

    [Fact]
    public void Le_code_et_le_message_de_la_reponse_font_l_exception()
    {
        var p = Lecteur(new()
        {
            ["errorcodepath"] = new[] { "/error/code" },
            ["errormessagepath"] = new[] { "/error/details/*/text" },
            ["errormessageencoding"] = new[] { "xml" },
        });
        p.SinkJoin(new TextBuilder2("/error"));
        Valeur(p, "/error/code", "404");
        Valeur(p, "/error/details/1/text", "Liste &lt;Ventes&gt; introuvable");
        Valeur(p, "/error/other", "ignore");
        Valeur(p, "/error", null);

        MIRORELException e = p.GetException();

        Assert.Equal("404", e.GetCode());
        Assert.Equal("[404] Liste <Ventes> introuvable. ", e.GetMessage());
    }

    [Fact]
    public void Un_code_de_succes_ne_fait_pas_d_exception()
    {
        var p = Lecteur(new()
        {
            ["errorcodepath"] = new[] { "/r/code" },
            ["errormessagepath"] = new[] { "/r/message" },
            ["successcodepath"] = new[] { "/r/code" },
        });
        p.SinkJoin(new TextBuilder2("/r"));
        Valeur(p, "/r/code", "200");
        Valeur(p, "/r/message", "OK");

        Assert.Null(p.GetException());
    }
}
