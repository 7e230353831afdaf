using EvdeFen.Sql;
using ODataProvider;
using Xunit;

namespace System.Data.CData.OData.Tests;

// The change records of PostgreSQL's test_decoding output (Log.cs, TestDecodingParser): a line after its table
// prefix gives a record whose values are taken by column name and converted by type ('' a quote, a quoted 'null'
// a text); an operation it does not know is refused.
public class TestDecodingParserTests
{
    private const string Prefixe = "table public.clients: ";

    private static TestDecodingParser Lecteur()
    {
        var lecteur = new TestDecodingParser(Prefixe.Length);
        lecteur.Columns = new ColumnInfo[]
        {
            new MetaInfo(0, "", "public", "clients", "clients", "id", "id", 11, 0, 0, 0, 0, false, false, false, true, true, true, false, null, null, null),
            new MetaInfo(1, "", "public", "clients", "clients", "nom", "nom", 16, 0, 0, 0, 0, false, false, false, true, true, false, false, null, null, null),
            new MetaInfo(2, "", "public", "clients", "clients", "note", "note", 16, 0, 0, 0, 0, false, false, false, true, true, false, false, null, null, null),
        };
        return lecteur;
    }

    [Fact]
    public void UnInsertDonneSesValeursConvertiesParNomDeColonne()
    {
        var enregistrements = Lecteur().ParseLog(Prefixe + "INSERT: nom[text]:'l''ami du roi' id[integer]:42 note[text]:'null'");

        var insert = Assert.Single(enregistrements);
        Assert.Equal(0, insert.Kind);
        Assert.Equal(42, insert.Values[0]);
        Assert.Equal("l'ami du roi", insert.Values[1]);
        Assert.Equal("null", insert.Values[2]);
    }

    [Fact]
    public void UneOperationInconnueEstRefusee()
    {
        Assert.Throws<Exception>(() => Lecteur().ParseLog(Prefixe + "TRUNCATE: (no-flags)"));
    }
}
