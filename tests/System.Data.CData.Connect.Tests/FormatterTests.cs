using SqlFunctions;
using Xunit;

namespace System.Data.CData.Connect.Tests;

// The formatters that the Connect driver's engine calls by name (TableLoader).
public class FormatterTests
{
    private static string Call(TableLoader f, string value, params string[] args)
    {
        return f.Evaluate(new[] { value }, args);
    }

    [Fact]
    public void Checksum_calcule_le_chiffre_de_controle_GS1_128()
    {
        Assert.Equal("8", Call(new ChecksumFormatter(), "1234"));
    }

    [Fact]
    public void Checksum_refuse_un_type_inconnu()
    {
        var e = Assert.Throws<ProviderException>(() => Call(new ChecksumFormatter(), "1234", "EAN-8"));
        Assert.Contains("EAN-8", e.Message);
    }

    [Fact]
    public void Un_formateur_refuse_plusieurs_valeurs()
    {
        TableLoader f = new ChecksumFormatter();
        Assert.Throws<ProviderException>(() => f.Evaluate(new[] { "1", "2" }, new string[0]));
    }
}
