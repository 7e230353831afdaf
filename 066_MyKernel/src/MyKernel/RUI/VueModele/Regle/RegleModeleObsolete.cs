/*
 * Warns, with an orange triangle icon, when a model is obsolete, and on execution opens the
 * replacement window for that model.
 */
using GalroVik.RUI.Vue;
using MyKernel.BI.BI.Classe;
using MyKernel.RUI.Vue.Fenetres;
using MyKernel.RUI.VueModele.MyEnum;
using MyKernel.RUI.VueModele.Services;
using MyTranslation.FW;

namespace MyKernel.RUI.VueModele.Regle
{
    public sealed class RegleModeleObsolete : RegleBase
    {
        private readonly Modele _ModeleObsolete;

        public RegleModeleObsolete(Modele modeleObsolete)
        {
            _ModeleObsolete = modeleObsolete;
            RegleIcone = EnumRegleIcone.WarningTrianglePleinOrange;

            // Called once the model that InternalVerifier reads has been stored.
            Verifier();
        }

        protected override void InternalVerifier()
        {
            IsRespected = true;
            Description = string.Empty;

            if (_ModeleObsolete.Obsolescence.IsObsolete)
            {
                IsRespected = false;
                Description = Traduction.rs_ModeleObsolete;
            }
        }

        protected override void AfficherMessageExecute()
        {
            // The model itself is passed with no element and no undo manager, unlike the field
            // rules, which pass both.
            var remplacerDC = new RemplacerChampObsoleteDC(_ModeleObsolete, null, null, true);
            WindowManager.ShowWindow(new FormRemplacerElementObsolete(remplacerDC), remplacerDC);
        }
    }
}
