using System.Linq;
using System.Text;
using MyBuilder.BI.BI.Classe;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using Xunit;

namespace MyBuilder.BI.Tests
{
    public class TriFixerHierarchiqueTests
    {
        [Fact]
        public void TriFixe_EnregistreEnXmlEtRecharge_GardeSesValeursSousLeursParents()
        {
            var tri = new TriFixerHierarchique(true);
            var france = new NoeudFixer(tri, "France");
            france.Enfants.Add(new NoeudFixer(france, "Lyon"));
            france.Enfants.Add(new NoeudFixer(france, "Paris"));
            tri.Enfants.Add(france);
            tri.Enfants.Add(new NoeudFixer(tri, "Espagne"));
            var groupe = new GroupePersistantDico(tri.Cle);
            tri.Enregistrer(groupe, EnumEnregistrerArgs.Defaut);
            string xml = ConvertisseurToXML.ToStringXML(groupe);

            var relu = new TriFixerHierarchique(true);
            relu.Charger(ConvertisseurFromXML.GroupeFromXML(new MemoryStream(Encoding.UTF8.GetBytes(xml)), null, false), EnumEnregistrerArgs.Defaut);

            Assert.Equal(new[] { "France", "Espagne" }, relu.Enfants.Select(n => n.Nom));
            Assert.Equal(new[] { "Lyon", "Paris" }, relu.Enfants[0].Enfants.Select(n => n.Nom));
            Assert.Equal(2, relu.Enfants[0].Enfants[1].Profondeur);
            Assert.Same(relu.Enfants[0], relu.Enfants[0].Enfants[0].Parent);
        }

        [Fact]
        public void TriFixe_Copie_GardeUneValeurQuiContientUnTiretBas()
        {
            var tri = new TriFixerHierarchique(true);
            tri.Enfants.Add(new NoeudFixer(tri, "Pas_de_Calais"));

            var copie = (TriFixerHierarchique)tri.CreerInstance();
            copie.Copy(tri, MyKernel.BI.BI.Interface.CopyArgs.Defaut);

            Assert.Equal("Pas_de_Calais", Assert.Single(copie.Enfants).Nom);
        }
    }
}
