using System.Text;
using MyBuilder.BI.MyPreference.Classe;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using Xunit;

namespace MyBuilder.BI.Tests
{
    public class ModeleRecentTests
    {
        [Fact]
        public void ModeleRecent_EnregistreEnXmlEtRecharge_GardeSaConnexionEtSonLibelle()
        {
            var modele = new ModeleRecent("Srv", "Cfg", "Dos", "Mod", EnumConfigurationModeleRecent.MySystemTCPIP);
            var groupe = new GroupePersistantDico(modele.Cle);
            modele.Enregistrer(groupe, EnumEnregistrerArgs.Defaut);
            string xml = ConvertisseurToXML.ToStringXML(groupe);

            var relu = (ModeleRecent)modele.CreerInstance();
            var retour = relu.Charger(ConvertisseurFromXML.GroupeFromXML(new MemoryStream(Encoding.UTF8.GetBytes(xml)), null, false), EnumEnregistrerArgs.Defaut, false);

            Assert.True(retour.IsOperationReussie);
            Assert.Equal(EnumConfigurationModeleRecent.MySystemTCPIP, relu.TypeConfigurationModel);
            Assert.Equal("Cfg Srv Dos Mod", relu.Nom);
        }
    }
}
