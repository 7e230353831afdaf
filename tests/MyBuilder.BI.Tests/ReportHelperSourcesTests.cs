using System.Collections.Generic;
using System.Linq;
using MyBuilder.BI.BI.Helper;
using MyIdentity.BI.MyEditeur.MyEnum;
using MyKernel.BI.BI.Classe;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using Xunit;

namespace MyBuilder.BI.Tests
{
    public class ReportHelperSourcesTests
    {
        [Fact]
        public void GetGroupesEnfants_UnIndexManquant_CacheLesGroupesSuivants()
        {
            var groupe = new GroupePersistantDico("Report");
            groupe.AjouterGroupe("Ligne0");
            groupe.AjouterGroupe("Ligne1");
            groupe.AjouterGroupe("Ligne3");
            groupe.AjouterGroupe("Colonne0");

            Assert.Equal(2, groupe.GetGroupesEnfants(true).Count());
            Assert.Single(groupe.GetGroupesEnfants(false));
        }

        [Fact]
        public void GetSourceBase_EnReportingSousColonne_UneSourceParGroupeEnfant()
        {
            var groupe = new GroupePersistantDico("Report");
            groupe.AjouterValeur(true, "IsReporting");
            foreach (var (cle, nom) in new[] { ("Colonne0", "Ventes"), ("Colonne1", "Achats") })
                new SourceProjetServeur(new ConfigurationMySystemLocal(EnumProduit.MySystem_4_0), nom).Enregistrer(groupe.AjouterGroupe(cle), EnumEnregistrerArgs.Defaut);

            var noms = new List<string>();
            foreach (var retour in groupe.GetSourceBase(new SourceProjetServeur(new ConfigurationMySystemLocal(EnumProduit.MySystem_4_0), "Modele"), false))
            {
                Assert.True(retour.IsOperationReussie);
                noms.Add(retour.Retour.Nom);
            }

            Assert.Equal(new[] { "Ventes", "Achats" }, noms);
        }
    }
}
