using MyTranslation.FW.Classe;
using MyTranslation.FW.MyEnum;
using Xunit;

namespace MyTranslation.FW.Tests;

public class ManagerLangueTests
{
    [Fact]
    public void EnregistrerLangue_PuisNouveauManager_RelitLaLangue()
    {
        string dossier = Directory.CreateTempSubdirectory().FullName;
        try
        {
            new ManagerLangue(dossier, false).EnregistrerLangue(EnumLangue.Gray);

            var relu = new ManagerLangue(dossier, true);

            Assert.Equal(EnumLangue.Gray, relu.LangueEnCours);
            Assert.Equal(EnumLangue.Gray, relu.GetLangueEffectivePourFormule(EnumLanguePourFormule.EnCours));
            Assert.Equal(EnumLangue.Francais, relu.GetLangueEffectivePourFormule(EnumLanguePourFormule.Francais));
        }
        finally
        {
            Directory.Delete(dossier, true);
        }
    }
}
