using System.Drawing;
using System.Text;
using MyBuilder.BI.BI.Classe;
using MyCore.FW.Classe;
using MyKernel.BI.BI.Interface;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using MyTableur.FW.FW.MyEnum;
using Xunit;

namespace MyBuilder.BI.Tests
{
    public class ProprieteJaugeTests
    {
        private static ProprieteJauge CreerJauge() => (ProprieteJauge)Activator.CreateInstance(typeof(ProprieteJauge), nonPublic: true);

        internal static GroupePersistantDico Relire(GroupePersistantDico groupe)
        {
            string xml = ConvertisseurToXML.ToStringXML(groupe);
            return ConvertisseurFromXML.GroupeFromXML(new MemoryStream(Encoding.UTF8.GetBytes(xml)), null, false);
        }

        [Fact]
        public void Jauge_EnregistreeEnXmlEtRechargee_GardeSesTranchesSaTailleEtSonTitre()
        {
            var jauge = CreerJauge();
            jauge.Tranches.Clear();
            jauge.Tranches.Add(new Tranche(10, Color.FromArgb(255, 200, 10, 20)));
            jauge.Tranches.Add(new Tranche(90, Color.FromArgb(255, 5, 6, 7)));
            jauge.LargeurGraphe = 300;
            jauge.HauteurGraphe = 150;
            jauge.IsConserverProportion = true;
            jauge.TitreGraphe = "Ventes";
            var groupe = new GroupePersistantDico("GaugeProperty");
            jauge.Enregistrer(groupe, EnumEnregistrerArgs.Defaut);

            var relue = CreerJauge();
            var retour = relue.Charger(Relire(groupe), EnumEnregistrerArgs.Defaut, false);

            Assert.True(retour.IsOperationReussie);
            Assert.Equal(new[] { 10, 90 }, relue.Tranches.Select(t => t.Valeur));
            Assert.Equal(Color.FromArgb(255, 5, 6, 7).ToArgb(), relue.Tranches[1].Couleur.Value.ToArgb());
            Assert.Equal(300, relue.LargeurGraphe);
            Assert.Equal(2.0, relue.Proportion);
            Assert.Equal("Ventes", relue.TitreGraphe);
        }

        [Fact]
        public void Jauge_RechargeeDeSonAncienneCleDeTitre_PlaceLeTitreAGauche()
        {
            var groupe = new GroupePersistantDico("GaugeProperty");
            groupe.AjouterValeur("Ventes", "TitreGraphe");

            var relue = CreerJauge();
            relue.Charger(Relire(groupe), EnumEnregistrerArgs.Defaut, true);

            Assert.Equal("Ventes", relue.TitreGraphe);
            Assert.Equal(EnumPositionTitreGraphique.Gauche, relue.PositionTitreGraphe);
        }

        [Fact]
        public void Jauge_RechargeeDUnGroupeSansTranche_ReprendLesQuatreTranchesParDefaut()
        {
            var jauge = CreerJauge();
            jauge.Tranches.Clear();
            var groupe = new GroupePersistantDico("GaugeProperty");
            jauge.Enregistrer(groupe, EnumEnregistrerArgs.Defaut);

            var relue = CreerJauge();
            relue.Charger(Relire(groupe), EnumEnregistrerArgs.Defaut, false);

            Assert.Equal(new[] { 0, 33, 66, 100 }, relue.Tranches.Select(t => t.Valeur));
            Assert.Equal(ProprieteJauge.LARGEUR_COMPTEUR / (double)(float)ProprieteJauge.HAUTEUR_COMPTEUR, relue.Proportion, 5);
        }

        [Fact]
        public void Tranche_CopieDUnAutreType_Refusee()
        {
            var tranche = new Tranche(1);

            Assert.Throws<InterneException>(() => tranche.Copy(CreerJauge(), new CopyArgs()));
        }
    }
}
