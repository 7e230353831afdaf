using MyException.FW.Classe;
using GalroVik.FW.Classe;
using GalroVik.FW.MyEnum;
using MyKernel.BI.MyPreference;
using MyKernel.RUI.UndoRedo;
using MyTranslation.FW;
using MyTranslation.FW.Erreurs;

namespace MyKernel.RUI.VueModele
{
    /// <summary>
    /// Regle qui affiche un message de confirmation avant d'agir
    /// </summary>
    public abstract class RegleAvecConfirmationBase : RegleBase
    {
        protected readonly PreferenceBase _Preference;

        /// <summary>
        /// Message affiché a l'utilisateur dans la boite de dialogue de confirmation
        /// </summary>
        protected abstract string MessageConfirmation { get; }
        /// <summary>
        /// Action effectuée suite à confirmation de l'utilisateur
        /// </summary>
        /// <returns>L'action a rollback si on recupere l'atomic undo count le nombre d'item a undo</returns>
        protected abstract UndoRedoBase? Agir();
        /// <summary>
        /// Signale que l'utilisateur a demandé a retirer l'avertissement de confirmation par défaut
        /// </summary>
        /// <param name="userWantsToStop">Si l'utilisateur souhaite arrêter les messages de confirmation</param>
        protected abstract void RetirerIsConfirmerAvertissement(bool userWantsToStop);

        /// <summary>
        /// The preference decides whether the confirmation dialog is shown at all.
        /// </summary>
        protected RegleAvecConfirmationBase(PreferenceBase preference)
        {
            _Preference = preference;
        }

        /// <summary>
        /// Action a effectuer après confirmation de l'utilisateur
        /// </summary>
        /// <returns>UndoRedo de l'action effectué</returns>
        public RetourAvecErreur<UndoRedoBase?> Confirmer()
        {

            // Stays false when the dialog is skipped, so the callback then receives false.
            bool doGoNextTime = false;
            // Short-circuit: when confirmation is turned off the dialog is never shown and Agir
            // runs directly.
            if (!_Preference.IsConfirmerAvertissement
                || EnumDialogResult.Yes == Prompt.ShowMessageWithCheckBox(this.MessageConfirmation, EnumCustomDialogIcons.Question,
                ref doGoNextTime, Traduction.rs_NePlusAfficherCeMessage, EnumBoutonsDialog.YesNo))
            {
                // Called on both paths, so ticking the box also counts when the user answers No.
                RetirerIsConfirmerAvertissement(doGoNextTime);
                return RetourAvecErreurHelper.Create(Agir());
            }

            RetirerIsConfirmerAvertissement(doGoNextTime);
            // Cancellation is reported as an error result with a null value, not as an exception.
            return RetourAvecErreurHelper.CreateAvecErreur<UndoRedoBase?>(null, "Confirmer annulé");
        }
    }
}
