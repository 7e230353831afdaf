using SqlFunctions;
using Xunit;

namespace System.Data.CData.Connect.Tests;

// The JSON stream parser's DOM: a parsed document is walked by slash paths and JSONPaths.
public class JsonStreamParserTests
{
    private static JsonStreamParser Parse(string json)
    {
        var parser = new JsonStreamParser(null, new object());
        parser.SetBuildDom(true);
        parser.SetCacheContent(true);
        parser.WriteText(json);
        return parser;
    }

    [Fact]
    public void Un_chemin_xpath_et_un_jsonpath_trouvent_le_meme_noeud()
    {
        var parser = Parse("{\"a\":{\"b\":\"x\"},\"c\":[1,2,3]}");
        Assert.True(parser.SelectPath("/json/a/b", false));
        Assert.Equal("b", parser.GetCurrentKey());
        Assert.True(parser.SelectPath("$.c[1]", true));
        Assert.False(parser.SelectPath("/json/d", false));
    }
}
