using System;
using System.IO;
using GalroVik.FW.Helper;
using MyIdentity.BI.MyEditeur.MyEnum;
using MyKernel.BI.PersistanceConfiguration.Classe;
using MyPersistance.FW.Persistance.Classe;
using Xunit;

namespace MyKernel.BI.Tests
{
    /// <summary>
    /// Le mode « shadow » est un réglage global du processus (il change aussi la version lue par Editeur) :
    /// ces tests ne tournent pas en même temps que les autres.
    /// </summary>
    [CollectionDefinition(nameof(ModeShadow), DisableParallelization = true)]
    public sealed class ModeShadow
    {
    }

    /// <summary>
    /// Les fichiers d'un projet (complément de modèle, fichier projet) dans le dossier des projets ; le dossier
    /// AppData est celui du mode « shadow », placé dans un dossier temporaire.
    /// </summary>
    [Collection(nameof(ModeShadow))]
    public sealed class PersistanceConfigurationFichierTests : IDisposable
    {
        private readonly string _dossierShadowPrecedent = TelbeZaShadowGlobalHelper.DossierShadow;
        private readonly string _dossier = Path.Combine(Path.GetTempPath(), "kernel-configuration-" + Guid.NewGuid().ToString("N"));

        public PersistanceConfigurationFichierTests()
        {
            Directory.CreateDirectory(_dossier);
            TelbeZaShadowGlobalHelper.DossierShadow = _dossier;
        }

        public void Dispose()
        {
            TelbeZaShadowGlobalHelper.DossierShadow = _dossierShadowPrecedent;
            Directory.Delete(_dossier, true);
        }

        [Fact]
        public void ComplementDuModeleEnregistreEstRelu()
        {
            var persistance = new PersistanceConfigurationFichier(EnumProduit.MyRecord);
            var complement = new GroupePersistantDico("Complement");
            complement.AjouterValeur("Ventes 2024", "Titre");
            complement.AjouterValeur(12, "NombreColonnes");

            Assert.True(persistance.EnregistrerComplementModele(complement, "ProjetVentes", "Ventes").IsOperationReussie);
            var relu = persistance.ChargerComplementModele("ProjetVentes", "Ventes");

            Assert.True(relu.IsOperationReussie);
            Assert.Equal("Ventes 2024", relu.Retour.GetPropriete("Titre"));
            Assert.Equal("12", relu.Retour.GetPropriete("NombreColonnes"));
        }

        [Fact]
        public void DossierDeProjetSansFichierProjetNEstPasCharge()
        {
            var persistance = new PersistanceConfigurationFichier(EnumProduit.MyRecord);
            var complement = new GroupePersistantDico("Complement");
            complement.AjouterValeur("Ventes 2024", "Titre");
            persistance.EnregistrerComplementModele(complement, "ProjetVentes", "Ventes");

            var retour = persistance.ChargerProvider("ProjetVentes");

            Assert.False(retour.IsOperationReussie);
            Assert.Null(retour.Retour);
        }

        [Fact]
        public void LeJetonOAuthDuDossierNEstPasChargeCommeProjet()
        {
            var persistance = new PersistanceConfigurationFichier(EnumProduit.MyRecord);
            Assert.True(persistance.EnregistrerTokenOAuth(new GroupePersistantDico("Tokens"), "ProjetVentes").IsOperationReussie);

            Assert.False(persistance.ChargerProvider("ProjetVentes").IsOperationReussie);
        }

        [Fact]
        public void LaMigrationLocaleLitLeComplementDuDossierDuProjet()
        {
            var persistance = new PersistanceConfigurationFichier(EnumProduit.MyRecord);
            var complement = new GroupePersistantDico("Complement");
            complement.AjouterValeur("Ventes 2024", "Titre");
            persistance.EnregistrerComplementModele(complement, "ProjetVentes", "ProjetLocal");
            // Le fichier projet porte un autre nom que son dossier.
            persistance.EnregistrerTokenOAuth(new GroupePersistantDico("Projet"), "ProjetVentes");
            string dossierProjet = Directory.GetDirectories(_dossier, "ProjetVentes", SearchOption.AllDirectories)[0];
            File.Move(Path.Combine(dossierProjet, "Token.mkd"), Path.Combine(dossierProjet, "Ventes.mkd"));

            var groupe = Assert.Single(persistance.ChargerSourceV2LocalClient().Retour);

            Assert.Equal("Ventes 2024", ((GroupePersistantDico)groupe["Complement"]).GetPropriete("Titre"));
        }
    }
}
