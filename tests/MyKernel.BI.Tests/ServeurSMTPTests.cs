using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using Xunit;

namespace MyKernel.BI.Tests
{
    public class ServeurSMTPTests
    {
        [Fact]
        public void ModifierLeServeurDUneCopieLaisseLOriginalTelQuel()
        {
            var original = new ServeurSMTP();
            original.AuthentificationParametres.Serveur = "smtp.exemple.fr";
            var copie = (ServeurSMTP)original.CreerInstance();
            copie.Copy(original, new CopyArgs());

            copie.AuthentificationParametres.Port = 465;

            Assert.Equal("smtp.exemple.fr", copie.AuthentificationParametres.Serveur);
            Assert.Equal(587, original.AuthentificationParametres.Port);
        }
    }
}
