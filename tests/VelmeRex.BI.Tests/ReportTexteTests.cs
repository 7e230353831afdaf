using MyBuilder.BI.BI.Classe;
using MyBuilder.BI.BI.MyEnum;
using MyCore.FW.Classe;
using MyKernel.BI.BI.Interface;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using MyTableur.FW.FW.MyEnum;
using VelmeRex.BI.Classe;
using VelmeRex.BI.Classe.Theme;
using VelmeRex.BI.MyEnum.Theme;
using Xunit;

namespace VelmeRex.BI.Tests
{
    /// <summary>
    /// The text block of a dashboard (ReportTexte), made by the report factory for its category: its HTML, title and
    /// title format are saved and read back, its background only when it is not the default one.
    /// </summary>
    public class ReportTexteTests
    {
        private static ReportTexte Creer()
        {
            ReportTexte.InitialiserFabriqueTexte();
            return FabriqueReportAndCo.Fabriquer<ReportTexte>(EnumCategorieReport.ReportTexte, null, string.Empty);
        }

        [Fact]
        public void BlocDeTexteReluAvecSonHtmlEtSonTitre()
        {
            var texte = Creer();
            texte.HTML = "<p>Chiffre d'affaires</p>";
            texte.HasTitre = true;
            texte.FormatTitre.AlignementHorizontal = EnumAlignementHorizontal.Droite;
            var groupe = new GroupePersistantDico(texte.Cle);

            texte.Enregistrer(groupe, EnumEnregistrerArgs.Defaut);
            Assert.False(groupe.Contains("BackgroundColorReport"));

            var relu = Creer();
            Assert.True(relu.Charger(groupe, EnumEnregistrerArgs.Defaut, false).IsOperationReussie);
            Assert.Equal("<p>Chiffre d'affaires</p>", relu.HTML);
            Assert.True(relu.HasTitre);
            Assert.Equal(EnumAlignementHorizontal.Droite, relu.FormatTitre.AlignementHorizontal);
            Assert.Equal(new CouleurNuancier(EnumTypeCouleur.Complementaire, 0, 100), relu.CouleurFond);
        }

        [Fact]
        public void FondChangeEnregistreEtRelu()
        {
            var texte = Creer();
            texte.CouleurFond = new CouleurNuancier(EnumTypeCouleur.Palette, 3, 50);
            var groupe = new GroupePersistantDico(texte.Cle);

            texte.Enregistrer(groupe, EnumEnregistrerArgs.Defaut);

            var relu = Creer();
            relu.Charger(groupe, EnumEnregistrerArgs.Defaut, false);
            Assert.Equal(new CouleurNuancier(EnumTypeCouleur.Palette, 3, 50), relu.CouleurFond);
        }

        [Fact]
        public void CopieDepuisUnAutreRapportEstRefusee()
        {
            var texte = Creer();

            Assert.Throws<InterneException>(() => texte.Copy(new FormatTitre(), CopyArgs.Defaut));
        }
    }
}
