using System;
using System.IO;
using GalroVik.FW.Helper;
using MyIdentity.BI.MyEditeur.MyEnum;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Helper;
using MyTranslation.FW;
using Xunit;

namespace MyKernel.BI.Tests
{
    /// <summary>
    /// A program's start (InitialiserAppHelperBI.Initialiser): a client program, whose error layer translates through
    /// the translation resources; its journal goes to the "shadow" AppData, a temporary folder.
    /// </summary>
    [Collection(nameof(ModeShadow))]
    public sealed class InitialiserAppHelperBITests : IDisposable
    {
        private readonly string _dossierShadowPrecedent = TelbeZaShadowGlobalHelper.DossierShadow;
        private readonly string _dossier = Path.Combine(Path.GetTempPath(), "kernel-start-" + Guid.NewGuid().ToString("N"));

        public InitialiserAppHelperBITests()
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
        public void LeDemarrageBrancheLaTraductionDesErreurs()
        {
            MyApplication.IsServeur = true;

            InitialiserAppHelperBI.Initialiser(EnumProduit.Builder, Array.Empty<string>());

            Assert.False(MyApplication.IsServeur);
            Assert.Equal(Traduction.rs_0EstDevenuObsolete, MyException.FW.Classe.InjecteurDependance.Traduire(nameof(Traduction.rs_0EstDevenuObsolete)));
        }
    }
}
