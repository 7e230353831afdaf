using System.Data;
using EvdeFen.Sql;
using OAuthClient;
using Xunit;

namespace System.Data.CData.REST.Tests;

// test_decoding changes read through the change result sets, ischildpath's direction and datecompare's sign.
public class TestDecodingChangeAndIsChildTests
{
    [Fact]
    public void Test_decoding_rend_les_deux_insertions_d_une_meme_transaction()
    {
        ColumnInfo[] colonnes =
        {
            new ColumnInfo(1, "", "public", "ventes", "id", 11, 10, 0, 0, false, false, false, false, false, true, false, null, null, null),
        };
        var lignes = new DataTable();
        lignes.Columns.Add("xid");
        lignes.Columns.Add("data");
        lignes.Rows.Add("10", "table public.ventes: INSERT: id[integer]:1");
        lignes.Rows.Add("10", "table public.ventes: INSERT: id[integer]:2");
        lignes.Rows.Add("10", "COMMIT 10 (at 2026-01-02 03:04:05.000000+00)");
        var changes = new CommitTimeResultSet(new ChangeResultSet(colonnes, colonnes, new RecordReader(lignes), new TestDecodingDecoder("table public.ventes: ".Length)));
        changes.GetMetadata();

        var ids = new Collections.Generic.List<object>();
        while (changes.Next()) ids.Add(changes.GetValue(0));

        Assert.Equal(new object[] { 1, 2 }, ids);
    }

    [Fact]
    public void Test_decoding_lit_une_apostrophe_doublee_dans_un_texte()
    {
        ColumnInfo[] colonnes =
        {
            new ColumnInfo(1, "", "public", "ventes", "nom", 16, 50, 0, 0, false, false, false, false, false, true, false, null, null, null),
        };
        var lignes = new DataTable();
        lignes.Columns.Add("xid");
        lignes.Columns.Add("data");
        lignes.Rows.Add("10", "table public.ventes: INSERT: nom[text]:'l''eau'");
        var changes = new ChangeResultSet(colonnes, colonnes, new RecordReader(lignes), new TestDecodingDecoder("table public.ventes: ".Length));
        changes.GetMetadata();

        Assert.True(changes.Next());
        Assert.Equal("l'eau", changes.GetValue(0));
    }

    [Theory]
    [InlineData("/data", "/data/x", "true")]
    [InlineData("/data/x", "/data", "false")]
    public void IsChildPath_teste_le_parametre_sous_l_attribut(string attribute, string path, string expected)
    {
        Assert.Equal(expected, new IsChildPathFormatter().Format(attribute, new[] { path }));
    }

    [Fact]
    public void DateCompare_est_negatif_quand_l_attribut_est_apres_le_parametre()
    {
        Assert.Equal("-1", new DateCompareFormatter().Format("2024-03-02", new[] { "2024-03-01" }));
    }
}
