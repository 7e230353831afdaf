using System.CommandLine.IO;
using GalroVik.FW.MyEnum;
using MyKernel.BI.Helper;
using Xunit;

namespace MyKernel.BI.Tests
{
    /// <summary>
    /// Le service de messages de la ligne de commande : le message et son détail écrits sur la console, et la réponse
    /// qu'aucun utilisateur ne peut donner (annuler l'emporte sur non, sinon OK).
    /// </summary>
    public sealed class MyMessageBoxCommandLineTests
    {
        [Fact]
        public void ShowMessage_EcritLeMessageEtRepondAnnuler()
        {
            var console = new TestConsole();
            var service = new MyMessageBoxCommandLine(null, console);

            var retour = service.ShowMessage("message", default, EnumBoutonsDialog.YesNoCancel, "titre", false, "détail",
                false, false, null, null, null);

            Assert.Equal(EnumDialogResult.Cancel, retour);
            Assert.Contains("message", console.Out.ToString());
            Assert.Contains("détail", console.Out.ToString());
        }

        [Fact]
        public void ShowMessage_OuiNon_RepondNon()
        {
            var service = new MyMessageBoxCommandLine(null, new TestConsole());

            Assert.Equal(EnumDialogResult.No, service.ShowMessage("m", default, EnumBoutonsDialog.YesNo, null, false, null,
                false, false, null, null, null));
        }
    }
}
