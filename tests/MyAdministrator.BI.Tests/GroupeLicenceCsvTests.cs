using MyAdministrator.BI.Classe;
using MyAdministrator.BI.MyEnum;
using MyIdentity.BI.Classe;
using MyIdentity.BI.MyEnum;
using Xunit;

namespace MyAdministrator.BI.Tests
{
    /// <summary>The CSV of a licence group: its export and the reading of its lines by the import.</summary>
    public class GroupeLicenceCsvTests
    {
        private static string CheminTemporaire()
        {
            string dossier = Path.Combine(Path.GetTempPath(), "MyAdministrator.BI.Tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dossier);
            return Path.Combine(dossier, "groupes.csv");
        }

        /// <summary>Reads the data rows of a CSV file as the licence-group import takes them: split on the semicolon, then normalised by the structure.</summary>
        private static List<List<string>> LireLignesImport(string chemin)
        {
            List<List<string>> lignes = File.ReadAllLines(chemin).Skip(1).Select(l => l.Split(';').ToList()).ToList();
            Directory.Delete(Path.GetDirectoryName(chemin)!, true);
            lignes.ForEach(StructureGroupeLicence.Singleton.NormalizeValues);
            return lignes;
        }

        [Fact]
        public void GroupeDeLicencesExporteEnCsv()
        {
            var groupe = new GroupeSysteme { Nom = "Ventes" };
            groupe.Categories.Add(new CategorieGroupeSysteme { Categorie = new CategorieSysteme(false, EnumLicence.Manager, EnumInside.Non) });
            groupe.Categories.Add(new CategorieGroupeSysteme { Categorie = new CategorieSysteme(true, EnumLicence.Center, EnumInside.Non) });
            string chemin = CheminTemporaire();

            using (FileStream flux = File.Create(chemin))
                new ExportCsv<StructureGroupeLicence, GroupeSysteme>(StructureGroupeLicence.Singleton, [groupe]).Exporter(flux);

            string[] lues = File.ReadAllLines(chemin);
            Directory.Delete(Path.GetDirectoryName(chemin)!, true);
            // One line for the headers, one per group, the cells separated by the semicolon that the import splits on.
            Assert.Equal([string.Join(';', StructureGroupeLicence.Singleton.GetStructure().Select(c => c.Libelle)), "Ventes;True;False;False;False;False;True"], lues);
        }

        [Fact]
        public void NomContenantLeSeparateurExporteEntreGuillemets()
        {
            string chemin = CheminTemporaire();

            using (FileStream flux = File.Create(chemin))
                new ExportCsv<StructureGroupeLicence, GroupeSysteme>(StructureGroupeLicence.Singleton, [new GroupeSysteme { Nom = "Nord;Sud" }]).Exporter(flux);

            string[] lues = File.ReadAllLines(chemin);
            Directory.Delete(Path.GetDirectoryName(chemin)!, true);
            Assert.Equal("\"Nord;Sud\";False;False;False;False;False;False", lues[1]);
        }

        [Fact]
        public void GroupeDeLicencesLuDepuisSonCsv()
        {
            string chemin = CheminTemporaire();
            File.WriteAllLines(chemin, [string.Join(';', StructureGroupeLicence.Singleton.GetStructure().Select(c => c.Libelle)), "  Ventes ;x;.;;True;false;X"]);

            List<string> ligne = Assert.Single(LireLignesImport(chemin));

            // "x" marks a licence, "." and an empty cell leave it off, the name is trimmed.
            Assert.Equal(["Ventes", "True", "False", "False", "True", "false", "True"], ligne);
            Assert.All(ligne.Skip(1), v => Assert.True(bool.TryParse(v, out _)));
        }

        [Fact]
        public void LigneSansNomNiMarqueLisibleResteEnErreur()
        {
            string chemin = CheminTemporaire();
            File.WriteAllLines(chemin, ["NomGroupe;Standard;Premium;Developpeur;NormalAD;StandardAD;PremiumAD", ";oui;;;;;"]);

            List<string> ligne = Assert.Single(LireLignesImport(chemin));
            IReadOnlyList<ColonneCsv> colonnes = StructureGroupeLicence.Singleton.GetStructure();

            // The name is required and has no default; a mark other than x, "." or a boolean stays as read and fails the import's boolean check.
            Assert.True(StructureGroupeLicence.Singleton.IsObligatoire(colonnes[0], ligne, EnumTypeImport.Ajout) && ligne[0] == string.Empty);
            Assert.False(bool.TryParse(ligne[1], out _));
            Assert.False(StructureGroupeLicence.Singleton.IsObligatoire(colonnes[1], ligne, EnumTypeImport.Ajout));
        }
    }
}
