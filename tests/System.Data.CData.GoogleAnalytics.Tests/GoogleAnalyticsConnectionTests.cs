using System.ComponentModel;
using Xunit;

namespace System.Data.CData.GoogleAnalytics.Tests;

// The driver's public classes: a SELECT through GoogleAnalyticsCommand meets the
// licence check before any request leaves (bit 4 of the command's flags, ValidateLicense); no key is made, so it is refused,
// and a runtime key given to the connection is refused as it is made.
public class GoogleAnalyticsConnectionTests
{
    [Fact]
    public void Un_select_est_refuse_par_la_licence()
    {
        using GoogleAnalyticsConnection connexion = new GoogleAnalyticsConnection("Profile=ga4");
        using GoogleAnalyticsCommand commande = new GoogleAnalyticsCommand("SELECT * FROM Accounts", connexion);

        LicenseException refus = Assert.Throws<LicenseException>(() => commande.ExecuteReader());
        Assert.Contains("No runtime license key (RTK) was given", refus.Message);
        Assert.Throws<LicenseException>(() => new GoogleAnalyticsConnection("", "ABCDEF"));
    }
}
