using MyCore.FW.Classe;
using MyKernel.BI.BI.Interface;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using VelmeRex.BI.Classe;
using Xunit;

namespace VelmeRex.BI.Tests
{
    /// <summary>
    /// An entry of a dashboard's glossary (ItemGlossaire): its name, description, tabs and identifier are read back;
    /// a copy shares the identifier but not the tab list.
    /// </summary>
    public class ItemGlossaireTests
    {
        [Fact]
        public void EntreeRelueAvecSesOngletsEtSonIdentifiant()
        {
            var item = new ItemGlossaire { Nom = "Marge", Description = "Chiffre d'affaires moins coûts" };
            item.Onglets.AddRange(["T1", "T3"]);
            var groupe = new GroupePersistantDico(item.Cle);

            item.Enregistrer(groupe, EnumEnregistrerArgs.Defaut);
            var relu = new ItemGlossaire();
            relu.Charger(groupe, EnumEnregistrerArgs.Defaut, false);

            Assert.Equal((item.Identifiant, "Marge", "Chiffre d'affaires moins coûts"), (relu.Identifiant, relu.Nom, relu.Description));
            Assert.Equal(["T1", "T3"], relu.Onglets);
        }

        [Fact]
        public void CopiePartageLIdentifiantMaisPasLesOnglets()
        {
            var item = new ItemGlossaire { Nom = "Marge" };
            item.Onglets.Add("T1");
            var copie = new ItemGlossaire();

            copie.Copy(item, CopyArgs.Defaut);
            item.Onglets.Add("T2");

            Assert.Equal(item.Identifiant, copie.Identifiant);
            Assert.Equal(["T1"], copie.Onglets);
            Assert.Throws<InterneException>(() => copie.Copy(new FormatTitre(), CopyArgs.Defaut));
        }
    }
}
