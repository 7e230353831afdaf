using System.Drawing;
using MyBuilder.BI.BI.Classe;
using MyBuilder.Engine.Moteur.Helper;
using Xunit;

namespace MyBuilder.Engine.Moteur.Tests
{
    public class FusionneurFormatTests
    {
        [Fact]
        public void Fusionner_LeFormatSpecifiqueGagneQuandIlEstRenseigne()
        {
            var general = new Format { BackColor = Color.Red, ForeColor = Color.Blue, IdentifiantPourExecution = "G" };
            var specifique = new Format { BackColor = Color.Green, IdentifiantPourExecution = "S" };

            Format fusion = new FusionneurFormat().Fusionner(general, specifique, true);

            Assert.Equal(Color.Green.ToArgb(), fusion.BackColor!.Value.ToArgb());
            Assert.Equal(Color.Blue.ToArgb(), fusion.ForeColor!.Value.ToArgb());
            Assert.Equal("GS", fusion.IdentifiantPourExecution);
        }

        [Fact]
        public void Fusionner_HorsModeAvance_LaPoliceVientDuFormatGeneral()
        {
            var general = new Format { FontName = "Arial" };
            var specifique = new Format { FontName = "Calibri" };
            var fusionneur = new FusionneurFormat();

            Assert.Equal("Arial", fusionneur.Fusionner(general, specifique, false).FontName);
            Assert.Equal("Calibri", fusionneur.Fusionner(general, specifique, true).FontName);
        }

        [Fact]
        public void Fusionner_UneMemePaire_DonneLeMemeFormat()
        {
            var general = new Format { IsGras = true };
            var specifique = new Format { IsItalic = true };
            var fusionneur = new FusionneurFormat();

            Assert.Same(fusionneur.Fusionner(general, specifique, true), fusionneur.Fusionner(new Format { IsGras = true }, new Format { IsItalic = true }, true));
        }
    }
}
