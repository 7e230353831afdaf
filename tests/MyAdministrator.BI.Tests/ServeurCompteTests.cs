using MyAdministrator.BI.Classe;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using Xunit;

namespace MyAdministrator.BI.Tests
{
    /// <summary>An account server (ServeurCompte): its address and its accounts saved and read back.</summary>
    public class ServeurCompteTests
    {
        [Fact]
        public void ServeurEtSesComptesRelus()
        {
            var serveur = new ServeurCompte();
            serveur.ConfigurationServeur.Copy(new ConfigurationServeur("127.0.0.1") { Port = 9089 }, new CopyArgs());
            serveur.ComptePresentation.Add(new ComptePresentation { Id = 4, NomCompte = "Ventes" });
            serveur.ComptePresentation.Add(new ComptePresentation { Id = 7, NomCompte = "Achats" });
            var groupe = new GroupePersistantDico(serveur.Cle);
            serveur.Enregistrer(groupe, EnumEnregistrerArgs.Defaut);

            var relu = new ServeurCompte();
            Assert.True(relu.Charger(groupe, EnumEnregistrerArgs.Defaut, false).IsOperationReussie);

            Assert.Equal([(4, "Ventes"), (7, "Achats")], relu.ComptePresentation.Select(c => (c.Id, c.NomCompte)));
            Assert.Equal(("127.0.0.1", 9089), (relu.ConfigurationServeur.Serveur, relu.ConfigurationServeur.Port));
        }
    }
}
