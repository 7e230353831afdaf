using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using VelmeRex.BI.Classe;
using VelmeRex.BI.Classe.Theme;
using VelmeRex.BI.MyEnum.Theme;
using Xunit;

namespace VelmeRex.BI.Tests
{
    /// <summary>The colours of a map field, as the older (V5.16) format saved them: the identifiers of their colours.</summary>
    public class ProprieteChampCarteTests
    {
        [Fact]
        public void LesCouleursDUneCarteAuFormatV5_16SeRelisentDepuisLeursIdentifiants()
        {
            var args = EnumEnregistrerArgs.Defaut;
            var ancien = new GroupePersistantDico("peldevioMapFieldProps");
            ancien.AjouterIEnregistrable(args, new CouleurNuancier(EnumTypeCouleur.Palette, 5).Identifiant, false, "CouleurMarqueur");
            GroupePersistantList groupeCouleurs = ancien.AjouterGroupeList("ColorGroup");
            groupeCouleurs.AjouterIEnregistrable(args, new CouleurNuancier(EnumTypeCouleur.Tendance, 1).Identifiant);
            groupeCouleurs.AjouterIEnregistrable(args, new CouleurNuancier(EnumTypeCouleur.Palette, 2).Identifiant);
            var carte = new ProprieteChampCarte();

            Assert.True(carte.Charger(ancien, args, false).IsOperationReussie);

            Assert.Equal(new CouleurNuancier(EnumTypeCouleur.Palette, 5), carte.CouleurMarqueur);
            Assert.Equal(new CouleurNuancier(EnumTypeCouleur.Palette, 0), carte.CouleurPrincipale);
            Assert.Equal([new CouleurNuancier(EnumTypeCouleur.Tendance, 1), new CouleurNuancier(EnumTypeCouleur.Palette, 2)], carte.Couleurs);
        }
    }
}
