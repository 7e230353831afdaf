using System;
using MyKernel.BI.Authentification;
using MyKernel.BI.BI.Interface;
using Xunit;

namespace MyKernel.BI.Tests
{
    public class AuthentificationParametresTests
    {
        [Fact]
        public void LaCopieDesParametresSMTPGardeLeServeurEtLExpediteur()
        {
            var loginMotDePasse = new AuthentificationLoginMotDePasseParametres { Serveur = "smtp.exemple.fr", Port = 587 };
            var source = new AuthentificationLoginMotDePasseParametresSMTP(loginMotDePasse, "rapports@exemple.fr");

            var copie = (AuthentificationLoginMotDePasseParametresSMTP)source.CreerInstance();
            copie.Copy(source, new CopyArgs());

            Assert.Equal(new Uri("http://smtp.exemple.fr:587/"), copie.ServeurURI);
            Assert.Equal("rapports@exemple.fr", copie.EmailExpediteur);
        }
    }
}
