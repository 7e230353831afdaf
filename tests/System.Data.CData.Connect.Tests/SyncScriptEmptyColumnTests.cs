using SqlFunctions;
using Xunit;

namespace System.Data.CData.Connect.Tests;

// A sync script row whose column element has no text.
public class SyncScriptEmptyColumnTests
{
    [Fact]
    public void Une_colonne_vide_apres_une_autre_donne_une_chaine_vide()
    {
        var row = new SyncScriptParser("<sync><after><Account><City>Lyon</City><Name></Name></Account></after></sync>").GetSyncs()[0].GetBlock(0);
        Assert.Equal("Lyon", row.afterValues[0].value);
        Assert.Equal("", row.afterValues[1].value);
    }
}
