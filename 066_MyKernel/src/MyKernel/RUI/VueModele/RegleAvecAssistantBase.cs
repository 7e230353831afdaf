using GalroVik.FW.Classe;
using GalroVik.FW.MyEnum;
using MyTranslation.FW;
using MyTranslation.FW.Erreurs;

namespace MyKernel.RUI.VueModele
{
    /// <summary>
    /// Rule whose message dialog offers an assistant action, such as converting the offending
    /// element.
    /// </summary>
    public abstract class RegleAvecAssistantBase : RegleBase
    {
        /// <summary>
        /// libelle du bouton de l'assistant
        /// </summary>
        /// <remarque>Exemple : "Convertir"</remarque>
        /// <remarque>Libelle commence par un verbe a l'infinitif</remarque><seealso>LibelleAssistant</seealso>
        protected abstract string LibelleAssistant { get; }
        /// <summary>
        /// Si vrai affiche l'assistant lors de l'appuie sur le message de la regle
        /// </summary>
        protected abstract bool IsAfficherAssistant { get; }
        /// <summary>
        /// Effectue une action suite à un clic sur le bouton assistant de la règle
        /// </summary>
        protected abstract void Assister();

        protected override void AfficherMessageExecute()
        {
            // With the assistant shown, Assister only runs when the custom button is clicked;
            // otherwise it runs as soon as the dialog is closed.
            if(IsAfficherAssistant)
            {
                var retour = Prompt.ShowMessage(Description, EnumCustomDialogIcons.Warning, EnumBoutonsDialog.Fermer | EnumBoutonsDialog.BoutonPerso,
                    Traduction.rs_Description, Detail, optionCaption: LibelleAssistant); 
                if (retour == EnumDialogResult.BoutonPerso) //Bouton personnalisé
                    Assister();
            }
            else
            {
                Prompt.ShowMessage(Description, EnumCustomDialogIcons.Warning, EnumBoutonsDialog.Fermer,
                    Traduction.rs_Description, Detail);
                Assister();
            }
        }
    }
}
