using MyAdministrator.BI.Classe;
using MyIdentity.BI.Classe;
using MyIdentity.BI.MyEnum;
using Xunit;

namespace MyAdministrator.BI.Tests
{
    /// <summary>The CSV export of the licence users: their licences come from their groups; passwords stay out unless asked.</summary>
    public class UtilisateurLicenceCsvTests
    {
        [Fact]
        public void UtilisateurExporteAvecLesLicencesDeSesGroupesSansMotDePasse()
        {
            var groupe = new GroupeSysteme { Nom = "Ventes" };
            groupe.Categories.Add(new CategorieGroupeSysteme { Categorie = new CategorieSysteme(true, EnumLicence.Viewer, EnumInside.Non) });
            var utilisateur = new UtilisateurSysteme { Login = "ana", Nom = "Durand", Prenom = "Ana", Email = "ana@exemple.test", IsActif = true, MotDePasseCrypted = "chiffre" };
            groupe.AddUtilisateur(utilisateur);
            string chemin = Path.Combine(Path.GetTempPath(), "MyAdministrator.BI.Tests", Guid.NewGuid().ToString("N") + ".csv");
            Directory.CreateDirectory(Path.GetDirectoryName(chemin)!);

            using (FileStream flux = File.Create(chemin))
                new ExportCsv<StructureUtilisateurLicence, UtilisateurSysteme>(StructureUtilisateurLicence.Singleton, [utilisateur]).Exporter(flux);

            string[] valeurs = File.ReadAllLines(chemin)[1].Split(';');
            File.Delete(chemin);
            // Login, name, first name, e-mail, no password, AD, active, then the licences: only the rented Viewer one (its group's).
            Assert.Equal(["ana", "Durand", "Ana", "ana@exemple.test", "", "False", "True", "False", "False", "False", "False", "True", "False", "False"], valeurs);
        }
    }
}
