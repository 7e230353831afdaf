using MyKernel.BI.BI.Classe;
using MyKernel.RUI.VueModele;
using MyTranslation.FW;
using IxbeRix.RUI.VueModele.Interface;

namespace IxbeRix.RUI.VueModele
{
    /// <summary>
    /// Extension state of a model in a run screen: besides its own licence, a model is refused when it
    /// uses a model whose commercial licence is invalid.
    /// </summary>
    public sealed class ItemExtensionModeleVM : ItemExtensionVM
    {
        private Modele _modeleSansLicence;

        public ItemExtensionModeleVM(InfoExtension infoExtension, ModeleExecutionETLVM modeleVM) : base(infoExtension, () => modeleVM.Nom) { }

        public override bool IsLicenceCommercialeInvalide => _modeleSansLicence != null || base.IsLicenceCommercialeInvalide;

        public override string MessageLicenceCommercialeInvalide => _modeleSansLicence == null ? base.MessageLicenceCommercialeInvalide : MessageModeleSansLicence;

        public override string MessageLicenceCommercialeInvalideReduit => _modeleSansLicence == null ? base.MessageLicenceCommercialeInvalideReduit : MessageModeleSansLicence;

        private string MessageModeleSansLicence => string.Format(Traduction.rs_LicenceExtension0NonActivePourElement1, _modeleSansLicence.InfoExtension.NomExtension, _modeleSansLicence.Nom);

        /// <summary>
        /// Marks the model as refused because it uses <paramref name="modeleSansLicence"/>.
        /// </summary>
        internal void SetLicenceCommercialeInvalide(Modele modeleSansLicence)
        {
            _modeleSansLicence = modeleSansLicence;
            UpdateAllProperty();
        }
    }
}
