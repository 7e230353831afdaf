using System.Linq;
using MyData.BI.Classe;
using MyIdentity.BI.MyEditeur.MyEnum;
using MyKernel.BI.BI.Classe;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using Xunit;

namespace MyData.BI.Tests
{
    public sealed class ProjetDataTests
    {
        [Fact]
        public void Le_dictionnaire_du_projet_se_recharge_et_l_import_garde_les_cles_existantes()
        {
            var projet = new ProjetData(EnumProduit.Data);
            projet.ImporterValeursDico(new[]
            {
                new ValeurDictionnaire { Clef = "Client.Pays", Libelle = "Pays" },
                new ValeurDictionnaire { Clef = "Client.Pays", Libelle = "Pays en double" },
                new ValeurDictionnaire { Clef = "Client.Ville", Libelle = "Ville" },
            });
            Assert.Equal(new[] { "Pays", "Ville" }, projet.Dictionnaire.Select(v => v.Libelle));

            var groupe = new GroupePersistantDico(projet.Cle);
            groupe.AjouterFromList(EnumEnregistrerArgs.ModeProjet, projet.Dictionnaire, "Dictionary");
            var relu = (ProjetData)projet.CreerInstance();
            var retour = relu.Charger(groupe, EnumEnregistrerArgs.ModeProjet, false);

            Assert.True(retour.IsOperationReussie, retour.MessageErreur);
            Assert.Equal("Ville", relu.Dictionnaire["Client.Ville"].Libelle);
            Assert.Equal(2, relu.Dictionnaire.Count);
        }

        [Fact]
        public void Les_noms_d_index_viennent_des_champs_de_chaque_modele()
        {
            var projet = new ProjetData(EnumProduit.Data);
            var modele = new Modele("Ventes", projet, false);
            projet.Liste.Add(modele);
            modele.ChampDestinations.Add(new Champ("C1", "Pays", "Pays", null, modele) { NomIndex = "ventes_index" });
            modele.ChampDestinations.Add(new Champ("C2", "Ville", "Ville", null, modele) { NomIndex = "ventes_index_1" });

            Assert.Equal(new[] { "ventes_index", "ventes_index_1" }, projet.RecuperNomsIndexProjet());
        }
    }
}
