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

    [Fact]
    public void SansFichier_UnPosteFrancais_DemarreEnFrancais_EtLAnglaisResteEn()
    {
        string dossier = Directory.CreateTempSubdirectory().FullName;
        var culture = System.Globalization.CultureInfo.CurrentCulture;
        try
        {
            System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("fr-FR");

            Assert.Equal(EnumLangue.Francais, new ManagerLangue(dossier, true).LangueEnCours);
            Assert.Equal("en", EnumLangue.Anglais.GetCultureInfo().TwoLetterISOLanguageName);
        }
        finally
        {
            System.Globalization.CultureInfo.CurrentCulture = culture;
            Directory.Delete(dossier, true);
        }
    }
}
