using System.Collections.Generic;
using SqlFunctions;
using Xunit;

namespace System.Data.CData.Connect.Tests;

// The steps of a JSONPath that the JSON stream parser walks.
public class JsonPathCursorTests
{
    [Fact]
    public void Un_chemin_se_decoupe_en_segments()
    {
        var cursor = new JsonPathCursor();
        cursor.SetPath("$.store['a.b'][0]..name");
        var segments = new List<string>();
        while (cursor.HasNext())
        {
            segments.Add(cursor.NextSegment());
        }
        Assert.Equal(new[] { "$", "store", "a.b", "[0]", "..", "name" }, segments);
        Assert.Null(cursor.NextSegment());
    }

    [Fact]
    public void Un_chemin_xpath_ou_vide_n_est_pas_jsonpath()
    {
        Assert.True(JsonPathCursor.IsJsonPath("store.book"));
        Assert.False(JsonPathCursor.IsJsonPath("/store/book"));
        Assert.False(JsonPathCursor.IsJsonPath(""));
    }
}
