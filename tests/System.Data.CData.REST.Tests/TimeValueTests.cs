using OAuthClient;
using Xunit;

namespace System.Data.CData.REST.Tests;

// The time parser (TimeValue, src/common.cs): hours and minutes followed by an AM/PM marker.
public class TimeValueTests
{
    [Fact]
    public void Une_heure_suivie_de_PM_donne_l_heure_du_soir()
    {
        TimeValue heure = TimeValue.Parse("10:30 PM");

        Assert.Equal(22, heure.GetHours());
        Assert.Equal(30, heure.GetMinutes());
    }
}
