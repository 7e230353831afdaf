using MyCore.FW.Classe;
using MyData.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using Xunit;

namespace MyData.BI.Tests
{
    public sealed class ValeurDictionnaireTests
    {
        [Fact]
        public void Une_valeur_enregistree_se_recharge_a_l_identique()
        {
            var valeur = new ValeurDictionnaire
            {
                IsActif = false,
                Clef = "Client.Pays",
                Libelle = "Pays",
                Description = "Pays du client",
                Qualification = EnumQualification.Indicateur,
                Type = EnumChamp.Entier,
            };
            var groupe = new GroupePersistantDico("DicoValue");

            valeur.Enregistrer(groupe, EnumEnregistrerArgs.Defaut);
            var relue = new ValeurDictionnaire();
            var retour = relue.Charger(groupe, EnumEnregistrerArgs.Defaut, false);

            Assert.True(retour.IsOperationReussie);
            Assert.Equal((false, "Client.Pays", "Pays", "Pays du client", EnumQualification.Indicateur, EnumChamp.Entier),
                (relue.IsActif, relue.Clef, relue.Libelle, relue.Description, relue.Qualification, relue.Type));
            Assert.Equal("Client.Pays", relue.GetKey());
        }

        [Fact]
        public void Un_groupe_vide_donne_les_valeurs_par_defaut()
        {
            var relue = new ValeurDictionnaire();

            relue.Charger(new GroupePersistantDico("DicoValue"), EnumEnregistrerArgs.Defaut, false);

            Assert.Equal((true, string.Empty, EnumQualification.Dimension, EnumChamp.Texte),
                (relue.IsActif, relue.Clef, relue.Qualification, relue.Type));
            Assert.NotNull(relue.Masque);
        }

        [Fact]
        public void Copier_depuis_un_autre_type_leve_une_erreur()
        {
            Assert.Throws<InterneException>(() => new ValeurDictionnaire().Copy(new Bidon(), default));
        }

        private sealed class Bidon : MyKernel.BI.BI.Interface.ICopyable
        {
            public MyKernel.BI.BI.Interface.ICopyable CreerInstance() => new Bidon();
            public void Copy(MyKernel.BI.BI.Interface.ICopyable elementACopier, MyKernel.BI.BI.Interface.CopyArgs copyArgs) { }
        }
    }
}
