using EvdeFen.Sql;
using ODataProvider;
using Xunit;

namespace System.Data.CData.OData.Tests;

// A wal2json document (Log.cs, Wal2JsonParser) read through the driver's JSON reader: each change object gives a
// record whose values are taken by column name and converted by type.
public class Wal2JsonParserTests
{
    [Fact]
    public void UnChangementDonneSonEnregistrement()
    {
        var lecteur = new Wal2JsonParser();
        lecteur.Columns = new ColumnInfo[]
        {
            new MetaInfo(0, "", "public", "clients", "clients", "id", "id", 11, 0, 0, 0, 0, false, false, false, true, true, true, false, null, null, null),
            new MetaInfo(1, "", "public", "clients", "clients", "nom", "nom", 16, 0, 0, 0, 0, false, false, false, true, true, false, false, null, null, null),
        };

        var enregistrements = lecteur.ParseLog("{\"xid\":7,\"timestamp\":\"2026-12-14 05:00:00+00\",\"change\":[{\"kind\":\"insert\",\"schema\":\"public\",\"table\":\"clients\","
            + "\"columnnames\":[\"nom\",\"id\"],\"columntypes\":[\"text\",\"integer\"],\"columnvalues\":[\"l'ami\",42]}]}");

        var insert = Assert.Single(enregistrements);
        Assert.Equal(0, insert.Kind);
        Assert.Equal(42, insert.Values[0]);
        Assert.Equal("l'ami", insert.Values[1]);
        Assert.Equal("2026-12-14 05:00:00+00", lecteur.Timestamp);
    }
}
