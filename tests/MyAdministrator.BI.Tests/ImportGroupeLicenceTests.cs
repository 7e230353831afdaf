using System.Reflection;
using MyAdministrator.BI.Classe;
using MyAdministrator.BI.MyEnum;
using MyAdministrator.BI.Service.Interface;
using MyException.FW.Classe;
using MyIdentity.BI.Classe;
using MyIdentity.BI.DTO;
using MyIdentity.BI.MyEnum;
using MyIdentity.BI.Service.Interface;
using MyIdentity.Service.Classe;
using MyIdentityProvider.Abstraction.Classe;
using MyIdentityProvider.Service.Fabrique;
using MyIdentityProvider.Service.Interface;
using MyKernel.BI.BI.Classe;
using Xunit;

namespace MyAdministrator.BI.Tests
{
    /// <summary>
    /// The import of licence groups from their CSV file (ImportGroupeLicence): its lines checked against the identity
    /// provider, then each group created on the licence server with the licences of its line and its members.
    /// The identity provider and the licence server answer through their factories' fakes.
    /// </summary>
    [Collection(nameof(ImportGroupeLicenceTests))]
    public class ImportGroupeLicenceTests
    {
        /// <summary>A service whose calls are answered by name.</summary>
        public class Faux<T> : DispatchProxy
        {
            public Func<string, object?[], object?> Reponse = (_, _) => null;
            public List<(string Nom, object?[] Args)> Appels { get; } = [];

            protected override object? Invoke(MethodInfo? methode, object?[]? args)
            {
                Appels.Add((methode!.Name, args!));
                return Reponse(methode.Name, args!);
            }

            public static (T Service, Faux<T> Faux) Creer(Func<string, object?[], object?> reponse)
            {
                T service = Create<T, Faux<T>>();
                var faux = (Faux<T>)(object)service!;
                faux.Reponse = reponse;
                return (service, faux);
            }
        }

        private static readonly InfoGroupeIdentityProvider GroupeVentes = new() { Sid = "S-1-5-21-70", Nom = "Ventes" };

        private static readonly InfoUtilisateurIdentityProvider Ana = new() { Login = "ana", Sid = "S-1-5-21-81", Nom = "Durand", Prenom = "Ana", Email = "ana@exemple.test", IsActif = true };

        private static List<List<string>> LireCsv(params string[] lignesDeDonnees)
        {
            string dossier = Path.Combine(Path.GetTempPath(), "MyAdministrator.BI.Tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dossier);
            string chemin = Path.Combine(dossier, "groupes.csv");
            File.WriteAllLines(chemin, [string.Join(';', StructureGroupeLicence.Singleton.GetStructure().Select(c => c.Libelle)), .. lignesDeDonnees]);
            List<List<string>> lignes = File.ReadAllLines(chemin).Select(l => l.Split(';').ToList()).ToList();
            Directory.Delete(dossier, true);
            return lignes;
        }

        private static Faux<IServiceIdentityProviderSimple> FournisseurIdentite(Func<string, object?[], object?> reponse)
        {
            var (service, faux) = Faux<IServiceIdentityProviderSimple>.Creer(reponse);
            FabriqueServiceIdentityProvider.Initialiser((_, _, _) => service);
            return faux;
        }

        private static (ImportGroupeLicence Import, CompteSysteme Compte, Faux<ISerialisationSimple> Serveur) Import(Func<string, object?[], object?> reponseServeur)
        {
            var (service, faux) = Faux<ISerialisationSimple>.Creer(reponseServeur);
            FabriqueSerialisationSimple.Initialiser((_, _) => service);
            var configuration = new ConfigurationServeur("127.0.0.1");
            var compte = new CompteSysteme(new CompteSystemeDTO(3, "cle", "Compte", EnumEditionProduit.Starter, new ConfigurationIdentityProviderAucun(), false));
            var import = new ImportGroupeLicence(configuration, new ServiceSerialisationClient(configuration, new ServiceSerialisationCallBackBouchon()), compte, EnumTypeImport.Ajout);
            return (import, compte, faux);
        }

        [Fact]
        public void GroupeImporteDepuisSonCsvAvecSaLicenceEtSesMembres()
        {
            FournisseurIdentite((nom, _) => nom switch
            {
                "VerifierExistenceGroupes" => new RetourAvecListErreur(),
                "GetInfosGroupesByNoms" => new RetourAvecErreurIdentityProvider<List<InfoGroupeIdentityProvider>>([GroupeVentes], true),
                "GetInfosUtilisateursBySidGroupe" => new RetourAvecErreurIdentityProvider<List<InfoUtilisateurIdentityProvider>>([Ana], true),
                _ => null
            });
            var (import, compte, serveur) = Import((nom, args) => nom switch
            {
                "AjouterGroupe" => RetourAvecErreurHelper.Create(7),
                "ModifierLicenceGroupe" or "AjouterRetirerGroupeUtilisateur" => RetourAvecErreur.OperationReussie,
                "AjouterUtilisateursAsync" => Task.FromResult(((IEnumerable<UserDTO>)args[0]!).Select(u => RetourAvecErreurHelper.Create(new UserLicenceDTO { Id = 11, IdCompte = u.IdCompte, Login = u.Login, Nom = u.Nom, Prenom = u.Prenom, Email = u.Email, IsAD = true, Sid = u.Sid, IsActive = true })).ToList()),
                _ => null
            });

            // "x" marks the owner Manager licence (the first licence column); the others stay off.
            var verif = import.VerifierEtTransformerLignes(LireCsv("Ventes;x;;;;;"));
            Assert.True(verif.IsOperationReussie, string.Join("|", verif.Erreurs.Select(e => e.MessageErreur)));
            var retour = import.Importer();

            Assert.True(retour.IsOperationReussie);
            GroupeSysteme groupe = Assert.Single(compte.Groupes);
            Assert.Equal((7, "Ventes", "S-1-5-21-70"), (groupe.Id, groupe.Nom, groupe.Sid));
            Assert.True(groupe.IsGroupeOf(new CategorieSysteme(false, EnumLicence.Manager, EnumInside.Non)));
            Assert.Single(groupe.Categories);
            Assert.Equal("ana", Assert.Single(groupe.Utilisateurs).Login);
            Assert.Single(compte.Utilisateurs);
            Assert.Equal([groupe], retour.Retour.Item2);
            Assert.Equal(1, retour.Retour.Item5[(EnumLicence.Manager, true)]);
            var licence = Assert.Single(serveur.Appels, a => a.Nom == "ModifierLicenceGroupe").Args;
            Assert.Equal<object?>([3, 7, EnumLicence.Manager, false, true], licence.Take(5));
        }

        [Fact]
        public void MembreExistantQueLeServeurRefuseDeMettreAJourEstUneErreurDeLImport()
        {
            FournisseurIdentite((nom, _) => nom switch
            {
                "VerifierExistenceGroupes" => new RetourAvecListErreur(),
                "GetInfosGroupesByNoms" => new RetourAvecErreurIdentityProvider<List<InfoGroupeIdentityProvider>>([GroupeVentes], true),
                "GetInfosUtilisateursBySidGroupe" => new RetourAvecErreurIdentityProvider<List<InfoUtilisateurIdentityProvider>>([Ana], true),
                _ => null
            });
            var (import, compte, _) = Import((nom, _) => nom switch
            {
                "AjouterGroupe" => RetourAvecErreurHelper.Create(7),
                "ModifierLicenceGroupe" or "AjouterRetirerGroupeUtilisateur" => RetourAvecErreur.OperationReussie,
                "ModifierUtilisateurAsync" => Task.FromResult(new RetourAvecErreur(false, "utilisateur refusé")),
                _ => null
            });
            GalroVik.FW.Classe.Prompt.Initialiser(Faux<GalroVik.FW.Interface.IMessageBoxService>.Creer((_, _) => GalroVik.FW.MyEnum.EnumDialogResult.Ok).Service);
            // Ana is already in the account under her former name.
            compte.Utilisateurs.Add(new UtilisateurSysteme { Login = "ana", Sid = Ana.Sid, Nom = "Dupont", Prenom = "Ana", Email = Ana.Email, IsAD = true, IsActif = true });

            Assert.True(import.VerifierEtTransformerLignes(LireCsv("Ventes;x;;;;;")).IsOperationReussie);
            var retour = import.Importer();

            Assert.Equal(EnumRetour.Erreurs, retour.Resultat);
            Assert.Equal(0, retour.Retour.Item5[(EnumLicence.Manager, true)]);
        }

        [Fact]
        public void GroupeInconnuDuFournisseurArreteLImport()
        {
            var fournisseur = FournisseurIdentite((nom, _) => nom == "VerifierExistenceGroupes" ? new RetourAvecListErreur(new RetourAvecErreur(false, "Ventes inconnu")) : null);
            var (import, _, _) = Import((_, _) => null);

            RetourAvecListErreur retour = import.VerifierEtTransformerLignes(LireCsv("Ventes;x;;;;;"));

            Assert.False(retour.IsOperationReussie);
            Assert.Equal("Ventes inconnu", Assert.Single(retour.Erreurs).MessageErreur);
            Assert.DoesNotContain(fournisseur.Appels, a => a.Nom == "GetInfosGroupesByNoms");
        }

        [Fact]
        public void LigneAuxLicencesIncompatiblesOuSansNomEstRefusee()
        {
            FournisseurIdentite((nom, _) => nom switch
            {
                "VerifierExistenceGroupes" => new RetourAvecListErreur(),
                "GetInfosGroupesByNoms" => new RetourAvecErreurIdentityProvider<List<InfoGroupeIdentityProvider>>([GroupeVentes], true),
                _ => null
            });
            var (import, _, _) = Import((_, _) => null);

            // Manager both owned and rented; then a line without a name.
            RetourAvecListErreur retour = import.VerifierEtTransformerLignes(LireCsv("Ventes;x;;;x;;", ";;x;;;;"));

            Assert.False(retour.IsOperationReussie);
            Assert.Equal(3, retour.Erreurs.Count);
        }
        [Fact]
        public void GroupeNommeDeuxFoisAuxCassesPresEstSignaleUneFois()
        {
            FournisseurIdentite((nom, _) => nom switch
            {
                "VerifierExistenceGroupes" => new RetourAvecListErreur(),
                "GetInfosGroupesByNoms" => new RetourAvecErreurIdentityProvider<List<InfoGroupeIdentityProvider>>([GroupeVentes], true),
                _ => null
            });
            var (import, _, _) = Import((_, _) => null);

            RetourAvecListErreur retour = import.VerifierEtTransformerLignes(LireCsv("Ventes;x;;;;;", "VENTES;;x;;;;", "ventes;;;x;;;"));

            Assert.False(retour.IsOperationReussie);
            // The second spelling met is the one named, once, however many times the group comes back.
            Assert.Equal(string.Format(MyTranslation.FW.Traduction.rs_NomGroupeXApparaitPlusieursFoisDansFichierImported, "VENTES"), Assert.Single(retour.Erreurs).MessageErreur);
        }

        [Fact]
        public void GroupeRefuseParLeServeurNEstNiAjouteNiLicencie()
        {
            var fournisseur = FournisseurIdentite((nom, _) => nom switch
            {
                "VerifierExistenceGroupes" => new RetourAvecListErreur(),
                "GetInfosGroupesByNoms" => new RetourAvecErreurIdentityProvider<List<InfoGroupeIdentityProvider>>([GroupeVentes], true),
                _ => null
            });
            var (import, compte, serveur) = Import((nom, _) => nom == "AjouterGroupe" ? new RetourAvecErreur<int>(0, false, "groupe refusé") : null);

            Assert.True(import.VerifierEtTransformerLignes(LireCsv("Ventes;x;;;;;")).IsOperationReussie);
            var retour = import.Importer();

            Assert.Equal(EnumRetour.Erreurs, retour.Resultat);
            Assert.StartsWith(MyTranslation.FW.Traduction.rs_ImportGroupesADFailed, retour.Message);
            Assert.Empty(compte.Groupes);
            Assert.Equal(0, retour.Retour.Item5[(EnumLicence.Manager, true)]);
            Assert.DoesNotContain(serveur.Appels, a => a.Nom == "ModifierLicenceGroupe");
            Assert.DoesNotContain(fournisseur.Appels, a => a.Nom == "GetInfosUtilisateursBySidGroupe");
        }

        [Fact]
        public void LicenceRefuseeParLeServeurLaisseLeGroupeSansLicenceNiMembres()
        {
            var fournisseur = FournisseurIdentite((nom, _) => nom switch
            {
                "VerifierExistenceGroupes" => new RetourAvecListErreur(),
                "GetInfosGroupesByNoms" => new RetourAvecErreurIdentityProvider<List<InfoGroupeIdentityProvider>>([GroupeVentes], true),
                _ => null
            });
            var (import, compte, _) = Import((nom, _) => nom switch
            {
                "AjouterGroupe" => RetourAvecErreurHelper.Create(7),
                "ModifierLicenceGroupe" => new RetourAvecErreur(false, "licence refusée"),
                _ => null
            });

            Assert.True(import.VerifierEtTransformerLignes(LireCsv("Ventes;x;;;;;")).IsOperationReussie);
            var retour = import.Importer();

            // The group was created before the licence was asked for: it stays in the account, without the licence.
            Assert.Equal(EnumRetour.Erreurs, retour.Resultat);
            GroupeSysteme groupe = Assert.Single(compte.Groupes);
            Assert.Equal(7, groupe.Id);
            Assert.Empty(groupe.Categories);
            Assert.Equal(0, retour.Retour.Item5[(EnumLicence.Manager, true)]);
            Assert.DoesNotContain(fournisseur.Appels, a => a.Nom == "GetInfosUtilisateursBySidGroupe");
        }

        [Fact]
        public void FournisseurQuiNeRendPasLesGroupesEstSignale()
        {
            FournisseurIdentite((nom, _) => nom switch
            {
                "VerifierExistenceGroupes" => new RetourAvecListErreur(),
                "GetInfosGroupesByNoms" => new RetourAvecErreurIdentityProvider<List<InfoGroupeIdentityProvider>>(false, "annuaire injoignable"),
                _ => null
            });
            var (import, _, _) = Import((_, _) => null);

            RetourAvecListErreur retour = import.VerifierEtTransformerLignes(LireCsv("Ventes;x;;;;;"));

            Assert.False(retour.IsOperationReussie);
            Assert.Equal("annuaire injoignable", Assert.Single(retour.Erreurs).MessageErreur);
        }
    }
}
