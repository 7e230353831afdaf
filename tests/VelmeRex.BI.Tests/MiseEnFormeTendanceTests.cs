using MyBuilder.Engine.MyEnum;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using VelmeRex.BI.Classe;
using VelmeRex.BI.Classe.Theme;
using VelmeRex.BI.MyEnum.Theme;
using Xunit;

namespace VelmeRex.BI.Tests
{
    /// <summary>
    /// The formatting of a KPI trend (MiseEnFormeTendance): its threshold and colour are read back, the colour saved
    /// only when it is not the default; an older group names its target under "ApplicationKPI", with Texte by default.
    /// </summary>
    public class MiseEnFormeTendanceTests
    {
        private static readonly CouleurNuancier Defaut = new CouleurNuancier(EnumTypeCouleur.Tendance, 0);

        [Fact]
        public void MiseEnFormeRelueAvecSonSeuilEtSaCouleur()
        {
            var miseEnForme = new MiseEnFormeTendance(Defaut) { IsActif = true, Seuil = 12.5, ApplicationMiseEnForme = EnumMiseEnFormeKPI.Texte };
            miseEnForme.Couleur = new CouleurNuancier(EnumTypeCouleur.Tendance, 2, 80);
            var groupe = new GroupePersistantDico(miseEnForme.Cle);

            miseEnForme.Enregistrer(groupe, EnumEnregistrerArgs.Defaut);

            var relue = new MiseEnFormeTendance(Defaut);
            Assert.True(relue.Charger(groupe, EnumEnregistrerArgs.Defaut, false).IsOperationReussie);
            Assert.True(relue.IsActif);
            Assert.Equal(12.5, relue.Seuil);
            Assert.Equal(EnumMiseEnFormeKPI.Texte, relue.ApplicationMiseEnForme);
            Assert.Equal(new CouleurNuancier(EnumTypeCouleur.Tendance, 2, 80), relue.Couleur);
        }

        [Fact]
        public void CouleurParDefautNonEnregistree()
        {
            var miseEnForme = new MiseEnFormeTendance(Defaut);
            var groupe = new GroupePersistantDico(miseEnForme.Cle);

            miseEnForme.Enregistrer(groupe, EnumEnregistrerArgs.Defaut);

            Assert.False(groupe.Contains("SelectedColorChart"));
        }

        [Fact]
        public void AncienGroupeSansCibleAppliqueLeTexte()
        {
            var groupe = new GroupePersistantDico("ThresholdLayout");
            groupe.AjouterValeur(true, "IsActive", false);

            var relue = new MiseEnFormeTendance(Defaut);
            relue.Charger(groupe, EnumEnregistrerArgs.Defaut, false);

            Assert.True(relue.IsActif);
            Assert.Equal(EnumMiseEnFormeKPI.Texte, relue.ApplicationMiseEnForme);
            Assert.Equal(Defaut, relue.Couleur);
        }
    }
}
