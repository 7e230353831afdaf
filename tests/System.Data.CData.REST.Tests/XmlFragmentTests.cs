using OAuthClient;
using Xunit;

namespace System.Data.CData.REST.Tests;

// The XML fragments of XmlStreamAggregate (GroupTracker, NodeBuffer, after 088's ElementCursor and ElementStack).
public class XmlFragmentTests
{
    [Fact]
    public void Un_fragment_s_ecrit_depuis_sa_racine_une_fois_remonte()
    {
        var fragment = new GroupTracker("/root/item", false);
        Assert.True(fragment.IsEmpty());
        fragment.j("ns:item");
        fragment.c("id", "7");
        fragment.j("name");
        fragment.t("Bob & Co");
        Assert.False(fragment.IsEmpty());
        fragment.D();
        fragment.D();

        Assert.True(fragment.IsEmpty());
        Assert.Equal("/root/item", fragment.V());
        string texte = fragment.ToString();
        Assert.StartsWith("<item id=\"7\">", texte);
        Assert.Contains("<name>Bob &amp; Co</name>", texte);
        Assert.EndsWith("</item>", texte);
    }

    [Fact]
    public void Les_fragments_ouverts_recoivent_chacun_le_contenu_imbrique()
    {
        var tampon = new NodeBuffer();
        tampon.t(false);
        Assert.True(tampon.l());
        tampon.M("/a");
        tampon.E("a", tampon.M() - 1);
        tampon.M("/a/b");
        tampon.E("b", tampon.M() - 1);
        Assert.True(tampon.r("/a"));
        Assert.False(tampon.r("/c"));

        tampon.S("c");
        tampon.j("k", "v");
        tampon.a("x");
        tampon.c();
        Assert.False(tampon.r());
        tampon.c();
        Assert.True(tampon.r());
        Assert.Equal("/a/b", tampon.V());
        Assert.Equal("<b><c k=\"v\">x</c></b>", tampon.N());
        tampon.H();
        Assert.Equal("/a", tampon.V());
        Assert.True(tampon.r());
        Assert.Equal("<a><c k=\"v\">x</c></a>", tampon.N());
        Assert.Equal(1, tampon.M());
    }
}
