using OAuthClient;
using Xunit;

namespace System.Data.CData.REST.Tests;

// A comma list of keywords such as KeepRawStringDataTypes, read by ValueConverter2.ContainsKeyword.
public class KeywordListTests
{
    [Fact]
    public void Une_liste_finie_par_une_virgule_et_des_espaces_se_lit_sans_erreur()
    {
        Assert.False(ValueConverter2.ContainsKeyword("DATE,  ", "TIME"));
    }
}
