using MyAdministrator.BI.Classe;
using MyAdministrator.BI.MyEnum;
using MyException.FW.Classe;
using MyIdentity.BI.Classe;
using MyIdentity.BI.MyEnum;
using MyKernel.BI.BI.Classe;
using Xunit;

namespace MyAdministrator.BI.Tests
{
    /// <summary>The checks that every CSV import runs on its lines before importing them (ImportCsvBase).</summary>
    public class ImportCsvTests
    {
        /// <summary>An import of licence users whose line transformation keeps only the line's login.</summary>
        private sealed class ImportUtilisateursLicence : ImportCsvBase<StructureUtilisateurLicence, UtilisateurSysteme, UserLicenceImport>
        {
            public ImportUtilisateursLicence() : base(EnumTypeImport.Ajout, new ConfigurationServeur("127.0.0.1")) => _Structure = StructureUtilisateurLicence.Singleton;

            public int NombreLignesTransformees => _ElementsImporteds.Count;

            public override RetourAvecErreurEtWarning<(List<UtilisateurSysteme> aSi, List<UtilisateurSysteme> aVerifier, List<UtilisateurSysteme> aAvertir, List<UtilisateurSysteme> error, Dictionary<(EnumLicence, bool), int> nbLicenceNecessaire)> Importer()
                => throw new NotSupportedException();

            protected override RetourAvecListErreur<UserLicenceImport> TransformerLigne(List<string> ligne, int indexLigne) => new(default(UserLicenceImport));
        }

        private static List<string> Ligne(string login) => [login, "Durand", "Ana", "ana@exemple.test", "", "false", "true", "false", "false", "false", "false", "true", "false", "false"];

        private static List<string> EnTete() => StructureUtilisateurLicence.Singleton.GetStructure().Select(c => c.Libelle).ToList();

        [Fact]
        public void UnLoginQuiRevientDansLeFichierEstSignale()
        {
            var import = new ImportUtilisateursLicence();

            RetourAvecListErreur retour = import.VerifierEtTransformerLignes([EnTete(), Ligne("ana"), Ligne("bob"), Ligne("ANA")]);

            Assert.Equal(3, import.NombreLignesTransformees);
            Assert.Single(retour.Erreurs);
        }

        [Fact]
        public void UneLigneSansLeBonNombreDeColonnesArreteLaVerification()
        {
            var import = new ImportUtilisateursLicence();

            RetourAvecListErreur retour = import.VerifierEtTransformerLignes([EnTete(), Ligne("ana"), ["bob", "Martin"], Ligne("carla")]);

            Assert.False(retour.IsOperationReussie);
            Assert.Single(retour.Erreurs);
            Assert.Equal(1, import.NombreLignesTransformees);
        }
    }
}
