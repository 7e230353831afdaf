using ODataProvider;
using Xunit;

namespace System.Data.CData.OData.Tests;

// The OFTP end-session command (ESID) that the driver's OFTP session sends: its reason code, and in
// OFTP 2 the reason text with its length.
public class OftpErrorReportTests
{
    private static string Ecrire(int code, string texte, int version)
    {
        var rapport = new ErrorReport();
        rapport.SetErrorCode(code);
        rapport.SetReasonText(texte);
        var tampon = new PacketBuffer2(false);
        rapport.WriteTo(tampon, version);
        return Text.Encoding.UTF8.GetString(tampon.ToArray());
    }

    [Fact]
    public void EnOftp2LeMotifSansTexteEstLeSensDuCode()
    {
        Assert.Equal("F04024Invalid client password.\r", Ecrire(4, "", 3));
        Assert.Equal("F04007Refusé\r", Ecrire(4, "Refusé", 3));
    }

    [Fact]
    public void AvantOftp2SeulLeCodeEstEcrit()
    {
        Assert.Equal("F09\r", Ecrire(9, "", 2));
        Assert.Equal("F00", Ecrire(0, "", 0));
    }
}
