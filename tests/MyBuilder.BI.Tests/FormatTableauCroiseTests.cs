using System.Drawing;
using System.Text;
using MyBuilder.BI.BI.Classe;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using MyTableur.FW.FW.MyEnum;
using Xunit;

namespace MyBuilder.BI.Tests
{
    public class FormatTableauCroiseTests
    {
        [Fact]
        public void FormatTableauCroise_EnregistreEtRecharge_LesSparklinesPrennentLaBordureDesValeursIndicateur()
        {
            var format = new FormatTableauCroise { NomModeleFormat = "Bleu" };
            format.IndicValeur.BorderColor = Color.FromArgb(255, 10, 20, 30);
            format.IndicValeur.IsGras = true;
            var groupe = new GroupePersistantDico(format.Cle);
            format.Enregistrer(groupe, EnumEnregistrerArgs.Defaut);
            string xml = ConvertisseurToXML.ToStringXML(groupe);

            var relu = (FormatTableauCroise)format.CreerInstance();
            var retour = relu.Charger(ConvertisseurFromXML.GroupeFromXML(new MemoryStream(Encoding.UTF8.GetBytes(xml)), null, false), EnumEnregistrerArgs.Defaut, false);

            Assert.True(retour.IsOperationReussie);
            Assert.Equal("Bleu", relu.NomModeleFormat);
            Assert.True(relu.IndicValeur.IsGras);
            Assert.Equal(Color.FromArgb(255, 10, 20, 30).ToArgb(), relu.GetFormat(EnumDisposition.LigneIndicateurSparkline).BorderColor?.ToArgb());
            Assert.Equal(Color.FromArgb(255, 10, 20, 30).ToArgb(), relu.GetFormat(EnumDisposition.ColonneIndicateurSparkline).BorderColor?.ToArgb());
        }
    }
}
