using SqlFunctions;
using Xunit;

namespace System.Data.CData.Connect.Tests;

// ConnectionTypeConverter.ParseTimeOfDay: the zone offset after a time.
public class ZoneOffsetParsingTests
{
    [Fact]
    public void Un_decalage_d_un_chiffre_compte_en_heures()
    {
        Assert.Equal(ConnectionTypeConverter.ParseTimeOfDay("12:00:00+0500", 0, true).GetTicks(), ConnectionTypeConverter.ParseTimeOfDay("12:00:00+5", 0, true).GetTicks());
    }
}
