using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MyIdentity.BI.MyEditeur.MyEnum;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Service.Requeteur;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using Xunit;

namespace MyKernel.BI.Tests
{
    /// <summary>
    /// Une source fichier texte (CSV à en-tête) lue en enregistrements par l'exécution fichier du moteur
    /// (FileExecution : le récupérateur local FichierRetrieval, le lecteur TraitementTexte), délimité ou à largeurs fixes, et le test de connexion
    /// d'un fichier absent. Le requêteur client (RequeteurClientTexte) passe le modèle par son groupe persistant, qui ne
    /// se recharge pas (son indicateur de licence commerciale chiffré par MyDES, les clés de sa configuration ETL sont
    /// cachées) : d'où la lecture par l'exécution.
    /// </summary>
    public sealed class RequeteurTexteTests : IDisposable
    {
        private readonly string _dossier = Directory.CreateTempSubdirectory("requeteur-texte-").FullName;

        private readonly ConfigurationMySystemLocal _configuration;

        public RequeteurTexteTests()
        {
            _configuration = new ConfigurationMySystemLocal(_dossier, EnumProduit.MyRecord);
            Directory.CreateDirectory(_configuration.CheminDossierDonnee());
        }

        public void Dispose() => Directory.Delete(_dossier, true);

        /// <summary>
        /// Le fichier est nommé relativement au dossier de données de la configuration locale, comme le serveur le
        /// résout.
        /// </summary>
        private (FileExecution, ModeleFichier, List<Champ>) Execution(string chemin, params int[] largeursFixes)
        {
            var configuration = new ConfigurationFichier(EnumStructure.Texte, EnumAcces.Fichier);
            ((AccesLocal)configuration.AccesFichier).CheminFichier.StringToPath(chemin);
            var structure = (StructureTexte)configuration.StructureFichier;
            structure.IsEntete = true;
            if (largeursFixes.Length > 0)
            {
                structure.TypeFichier = EnumTypeFichier.Fixe;
                structure.LargeurFixe.AddRange(largeursFixes);
            }
            var modele = new ModeleFichier("Ventes", null, configuration, EnumTypeModele.Texte, false);
            var champs = new List<Champ>
            {
                new Champ("CLIENT", "Client", "Client", null, modele) { Type = EnumChamp.Texte },
                new Champ("MONTANT", "Montant", "Montant", null, modele) { Type = EnumChamp.Decimal },
            };
            var gestionnaire = new GestionnaireFichierSource(new ManagerCheminFichier(_configuration));
            var execution = new FileExecution(configuration, gestionnaire, new IdentifiantConnexion(), modele.Nom, string.Empty, TimeSpan.Zero);
            return (execution, modele, champs);
        }

        [Fact]
        public void LesLignesDuFichierSontLuesEnEnregistrements()
        {
            File.WriteAllText(Path.Combine(_configuration.CheminDossierDonnee(), "ventes.csv"), "Client;Montant\nDurand;120.5\n\"Martin; fils\";80\n");
            var (execution, modele, champs) = Execution("ventes.csv");
            using (execution)
            {
                var retour = execution.LoadEnregistrements(modele, champs);

                Assert.True(retour.IsOperationReussie, "[" + retour.MessageErreur + "|" + retour.DetailErreur + "]");
                var lignes = retour.Retour.ToList();
                Assert.All(lignes, l => Assert.True(l.IsOperationReussie, l.MessageErreur));
                Assert.Equal(new object[] { "Durand", "Martin; fils" }, lignes.Select(l => l.Retour[0]));
                Assert.Equal(80m, Convert.ToDecimal(lignes[1].Retour[1]));
            }
        }

        [Fact]
        public void UnFichierALargeursFixesEstDecoupeAuxFinsDeColonnes()
        {
            File.WriteAllText(Path.Combine(_configuration.CheminDossierDonnee(), "ventes.txt"), "ClientMontant\nDurand120.5\nMartin80\n");
            var (execution, modele, champs) = Execution("ventes.txt", 6);
            using (execution)
            {
                var lignes = execution.LoadEnregistrements(modele, champs).Retour.ToList();

                Assert.Equal(new object[] { "Durand", "Martin" }, lignes.Select(l => l.Retour[0]));
                Assert.Equal(120.5m, Convert.ToDecimal(lignes[0].Retour[1]));
            }
        }

        [Fact]
        public void UnDernierChampDUnSeulCaractereEstLu()
        {
            File.WriteAllText(Path.Combine(_configuration.CheminDossierDonnee(), "ventes.txt"), "ClientMontant\nDurand120.5\nMartin8\n");
            var (execution, modele, champs) = Execution("ventes.txt", 6);
            using (execution)
            {
                var lignes = execution.LoadEnregistrements(modele, champs).Retour.ToList();

                Assert.Equal(8m, Convert.ToDecimal(lignes[1].Retour[1]));
            }
        }

        [Fact]
        public void DesFichiersConsolidesDontUnEnTeteDiffereSontRefuses()
        {
            string dossier = Directory.CreateDirectory(Path.Combine(_configuration.CheminDossierDonnee(), "ventes")).FullName;
            File.WriteAllText(Path.Combine(dossier, "a.csv"), "Client;Montant\nDurand;120\n");
            File.WriteAllText(Path.Combine(dossier, "b.csv"), "Nom;Total\nMartin;80\n");
            File.WriteAllText(Path.Combine(dossier, "c.csv"), "Client;Montant\nDupont;5\n");
            var (execution, modele, champs) = Execution(dossier);
            using (execution)
            {
                Assert.False(execution.LoadEnregistrements(modele, champs).IsOperationReussie);
            }
        }

        [Fact]
        public void LesColonnesDuRequeteurSontLesEnTetesDuFichier()
        {
            string fichier = Path.Combine(_dossier, "ventes.csv");
            File.WriteAllText(fichier, "Client;Montant\nDurand;120.5\n");
            var configuration = new ConfigurationFichier(EnumStructure.Texte, EnumAcces.Fichier);
            ((AccesLocal)configuration.AccesFichier).CheminFichier.StringToPath(fichier);
            ((StructureTexte)configuration.StructureFichier).IsEntete = true;
            var modele = new ModeleFichier("Ventes", null, configuration, EnumTypeModele.Texte, false);
            var gestionnaire = GestionnaireFichierSource.Creer(null, modele).Retour;
            // As in the Excel query's test: the hidden-string keys of the model can't be read back.
            var gpModele = modele.Enregistrer(EnumEnregistrerArgs.EnregistrerIdEtPersistance).ToGroupePersistantDico();
            gpModele.Remove("ExtensionManagerService");
            gpModele.Remove(string.Empty);
            var requeteur = new RequeteurTexte();

            var ouverture = requeteur.InitialiserRequetePourConfiguration(gestionnaire.Enregistrer(EnumEnregistrerArgs.EnregistrerIdEtPersistance),
                gpModele.ToGroupePersistantBinaire(), GroupePersistantBinaire.Empty, new List<GroupePersistantBinaire>());

            Assert.True(ouverture.IsOperationReussie, ouverture.MessageErreur + ouverture.DetailErreur);
            // The headers come first, then the source's file-name column.
            Assert.Equal(new[] { "Client", "Montant" }, requeteur.Colonnes().Retour.Take(2));
            requeteur.FermerConnexion();
        }

        [Fact]
        public void LeTestDUnFichierAbsentRendUneErreurQuiLeNomme()
        {
            var (execution, _, _) = Execution("absent.csv");
            using (execution)
            {
                var retour = execution.TesterConnexion().Result;

                Assert.False(retour.IsOperationReussie);
                Assert.Contains("absent.csv", retour.MessageErreur + retour.DetailErreur);
            }
        }
    }
}
