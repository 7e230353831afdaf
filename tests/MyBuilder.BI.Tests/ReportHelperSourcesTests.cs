using System.Collections.Generic;
using System.Linq;
using MyBuilder.BI.BI.Classe;
using MyBuilder.BI.BI.Helper;
using MyBuilder.BI.Classe;
using MyBuilder.BI.Persistance.Fabrique;
using MyIdentity.BI.MyEditeur.MyEnum;
using MyKernel.BI.BI.Classe;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using MyTranslation.FW;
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

        [Fact]
        public void LeProjetDuReportSeLitDansLeCommentaireDeLaFeuille()
        {
            var ventes = new SourceProjetServeur(new ConfigurationMySystemLocal(EnumProduit.MySystem_4_0), "Ventes");
            var manager = new ManagerProjetRemote(new List<Modele>(), new List<SourceBase> { ventes });
            string Commentaire(string projet)
            {
                var groupe = new GroupePersistantDico("Report");
                groupe.AjouterValeur(projet, ReportBase.TAG_NOM_NOM_MODELE_QUICK);
                groupe.AjouterValeur("Dossier", ReportBase.TAG_NOM_DOSSIER);
                return FabriquePersistanceReport.Fabriquer().GenererCommentaire(groupe);
            }

            Assert.Same(ventes, Assert.Single(ReportHelper.RecupererProjetDuReportEnCours(Commentaire("Ventes"), manager)).Retour);

            // A project that the manager does not know, or a comment that does not read: one error.
            var inconnu = Assert.Single(ReportHelper.RecupererProjetDuReportEnCours(Commentaire("Achats"), manager));
            Assert.False(inconnu.IsOperationReussie);
            Assert.Equal(string.Format(Traduction.rs_Projet0IntrouvableDansSource, "Achats"), inconnu.MessageErreur);
            Assert.False(Assert.Single(ReportHelper.RecupererProjetDuReportEnCours("Note\nx", manager)).IsOperationReussie);
        }
    }
}
