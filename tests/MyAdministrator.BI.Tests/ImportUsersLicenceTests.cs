using MyAdministrator.BI.Classe;
using MyAdministrator.BI.MyEnum;
using MyAdministrator.BI.Service.Interface;
using MyException.FW.Classe;
using MyIdentity.BI.DTO;
using MyIdentity.BI.MyEnum;
using MyIdentity.BI.Service.Interface;
using MyIdentity.Service.Classe;
using MyIdentityProvider.Abstraction.Classe;
using MyIdentityProvider.Service.Fabrique;
using MyIdentityProvider.Service.Interface;
using MyKernel.BI.BI.Classe;
using Xunit;
using static MyAdministrator.BI.Tests.ImportGroupeLicenceTests;

namespace MyAdministrator.BI.Tests
{
    /// <summary>The import of licence users from their CSV file (ImportUsersLicence); the licence server answers through its factory's fake.</summary>
    [Collection(nameof(ImportGroupeLicenceTests))]
    public class ImportUsersLicenceTests
    {
        private static List<List<string>> LireCsv(params string[] lignesDeDonnees)
        {
            string dossier = Path.Combine(Path.GetTempPath(), "MyAdministrator.BI.Tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dossier);
            string chemin = Path.Combine(dossier, "utilisateurs.csv");
            File.WriteAllLines(chemin, [string.Join(';', StructureUtilisateurLicence.Singleton.GetStructure().Select(c => c.Libelle)), .. lignesDeDonnees]);
            List<List<string>> lignes = File.ReadAllLines(chemin).Select(l => l.Split(';').ToList()).ToList();
            Directory.Delete(dossier, true);
            return lignes;
        }

        private static (ImportUsersLicence Import, Faux<ISerialisationSimple> Serveur, Faux<IServiceIdentityProviderSimple> Fournisseur) Import(EnumTypeImport type, RetourAvecErreur<string>? reponseServeur = null)
        {
            var (fournisseur, fauxFournisseur) = Faux<IServiceIdentityProviderSimple>.Creer((_, _) => null);
            FabriqueServiceIdentityProvider.Initialiser((_, _, _) => fournisseur);
            var (serveur, fauxServeur) = Faux<ISerialisationSimple>.Creer((nom, _) => nom == "ImporterUtilisateurs" ? Task.FromResult(reponseServeur ?? RetourAvecErreurHelper.Create("1 utilisateur importé")) : null);
            FabriqueSerialisationSimple.Initialiser((_, _) => serveur);
            var configuration = new ConfigurationServeur("127.0.0.1");
            var compte = new CompteSysteme(new CompteSystemeDTO(3, "cle", "Compte", EnumEditionProduit.Starter, new ConfigurationIdentityProviderAucun(), false));
            return (new ImportUsersLicence(new ServiceSerialisationClient(configuration, new ServiceSerialisationCallBackBouchon()), compte, type, configuration), fauxServeur, fauxFournisseur);
        }

        [Fact]
        public void UtilisateursDuCsvCreesAvecLeursLicences()
        {
            var (import, serveur, _) = Import(EnumTypeImport.Ajout);

            // Login, name, first name, e-mail, no password, not AD, active, owner Manager licence and rented Center licence.
            Assert.True(import.VerifierEtTransformerLignes(LireCsv("ana;Durand;Ana;ana@exemple.test;;;x;x;;;;;x;")).IsOperationReussie);
            var retour = import.Importer();

            Assert.Equal("1 utilisateur importé", retour.Message);
            object?[] args = Assert.Single(serveur.Appels, a => a.Nom == "ImporterUtilisateurs").Args;
            UserDTO utilisateur = Assert.Single((List<UserDTO>)args[0]!);
            Assert.Equal((3, "ana", "Durand", "Ana", "ana@exemple.test", false, true), (utilisateur.IdCompte, utilisateur.Login, utilisateur.Nom, utilisateur.Prenom, utilisateur.Email, utilisateur.IsAD, utilisateur.IsActif));
            Assert.Equal([(EnumLicence.Manager, false), (EnumLicence.Center, true)], utilisateur.Categories.Select(c => (c.Type, c.IsRent)));
            // A plain addition updates no existing user.
            Assert.Equal(false, args[1]);
        }

        [Fact]
        public void UtilisateurADRefuseSurUnCompteSansFournisseurDIdentite()
        {
            var (import, _, fournisseur) = Import(EnumTypeImport.Ajout);

            RetourAvecListErreur retour = import.VerifierEtTransformerLignes(LireCsv("ana;Durand;Ana;;;x;x;x;;;;;;"));

            Assert.False(retour.IsOperationReussie);
            Assert.Single(retour.Erreurs);
            Assert.Empty(fournisseur.Appels);
        }

        [Fact]
        public void ImportRefuseParLeServeurRendSonErreur()
        {
            var (import, _, _) = Import(EnumTypeImport.Ajout, new RetourAvecErreur<string>(null!, false, "licences épuisées"));

            Assert.True(import.VerifierEtTransformerLignes(LireCsv("ana;Durand;Ana;ana@exemple.test;;;x;x;;;;;;")).IsOperationReussie);
            var retour = import.Importer();

            Assert.False(retour.IsOperationReussie);
            Assert.Equal("licences épuisées", retour.MessageErreur);
        }
    }
}
