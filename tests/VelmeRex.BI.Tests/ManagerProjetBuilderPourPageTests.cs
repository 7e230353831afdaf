using System;
using System.IO;
using GalroVik.FW.Helper;
using MyCore.FW.Classe;
using MyIdentity.BI.MyEditeur.MyEnum;
using MyKernel.BI.BI.Classe;
using VelmeRex.BI.Classe;
using Xunit;

namespace VelmeRex.BI.Tests
{
    /// <summary>The "shadow" mode is a process-wide setting (Editeur reads it too): these tests run alone.</summary>
    [CollectionDefinition(nameof(ModeShadow), DisableParallelization = true)]
    public sealed class ModeShadow
    {
    }

    /// <summary>
    /// The page's report manager: the one client source it is given, served under a project server, and the
    /// sources it offers for a choice (the builder managers' base), over a configuration folder in a temporary folder.
    /// </summary>
    [Collection(nameof(ModeShadow))]
    public sealed class ManagerProjetBuilderPourPageTests : IDisposable
    {
        private readonly string _dossierShadowPrecedent = TelbeZaShadowGlobalHelper.DossierShadow;
        private readonly string _dossier = Path.Combine(Path.GetTempPath(), "page-manager-" + Guid.NewGuid().ToString("N"));

        public ManagerProjetBuilderPourPageTests()
        {
            Directory.CreateDirectory(_dossier);
            TelbeZaShadowGlobalHelper.DossierShadow = _dossier;
        }

        public void Dispose()
        {
            TelbeZaShadowGlobalHelper.DossierShadow = _dossierShadowPrecedent;
            Directory.Delete(_dossier, true);
        }

        [Fact]
        public void LaSourceDuServeurEstServieEtOfferteSelonLeChoix()
        {
            var source = new SourceProjetClient(EnumProduit.MyRecordCli, new ServeurProjet(new ConfigurationServeur("serveur-pages")), "Ventes");
            var manager = new ManagerProjetBuilderPourPage(EnumProduit.MyRecordCli, source, false);

            Assert.Same(source, manager.GetSource("Autre", "autre-serveur", true));
            Assert.Same(source, Assert.Single(manager.GetSources()));
            Assert.Equal("serveur-pages", manager.GetServeurProjet(source).Nom);
            Assert.Same(source, Assert.Single(manager.GetSourcesChoisissables(true, false)));
            Assert.Empty(manager.GetSourcesChoisissables(false, true));
            Assert.Throws<InterneException>(() => manager.ChargerServeurs());
        }
    }
}
