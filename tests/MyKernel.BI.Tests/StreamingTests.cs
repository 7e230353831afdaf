using System;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using MyIdentity.BI.MyEditeur.MyEnum;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Service.Streaming;
using Xunit;

namespace MyKernel.BI.Tests
{
    /// <summary>
    /// Un fichier envoyé au dossier du Messenger par le service de fichiers du serveur (StreamingHelper) et relu par
    /// son nom, et la lecture d'un fichier absent.
    /// </summary>
    public sealed class StreamingTests : IDisposable
    {
        private readonly string _dossier = Directory.CreateTempSubdirectory("kernel-streaming-").FullName;

        public void Dispose() => Directory.Delete(_dossier, true);

        private StreamingHelper Service() => new StreamingHelper(new ConfigurationMySystemLocal(_dossier, EnumProduit.MyRecord));

        [Fact]
        public async Task UnFichierEnvoyeEstReluParSonNom()
        {
            var envoi = await Service().EnvoyerFichier(new MyStreamMessage("Diffusions", "ventes.csv", EnumEmplacementFichier.Messenger, new MemoryStream(Encoding.UTF8.GetBytes("Client;Montant"))));
            Assert.True(envoi.IsOperationReussie, envoi.MessageErreur);

            var recu = await Service().RecevoirFichierAvecNom(new MyMessageParametre("Diffusions", "ventes.csv", EnumEmplacementFichier.Messenger));

            Assert.True(recu.IsOperationReussie, recu.MessageErreur);
            using var lecteur = new StreamReader(recu.Stream);
            Assert.Equal("Client;Montant", lecteur.ReadToEnd());
        }

        [Fact]
        public async Task UnFichierAbsentEstRenduEnErreur()
        {
            var recu = await Service().RecevoirFichierAvecNom(new MyMessageParametre("Diffusions", "absent.csv", EnumEmplacementFichier.Messenger));

            Assert.False(recu.IsOperationReussie);
        }
    }
}
