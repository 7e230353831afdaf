/*
 * Initialises the client project database on a background task and then loads the resulting
 * project into the assistant view model. When no database comes back, a project chooser window is
 * shown and the project picked there is loaded instead. Cancellation, a failed load or a closed
 * chooser each end the process through Environment.Exit.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using MyException.FW.Classe;
using GalroVik.FW.Events;
using MyIdentity.BI.MyEditeur;

internal static partial class DiffusionCenterLauncher
{
    private static MyMessenger.RUI.VueModele.MessengerDC? _MessengerDC;
    private static string? ConfigurationJsonFolder;
    private static string? ConfigurationJsonName;
    private static MyKernel.BI.MyManager.Classe.ManagerProjetClient? _ManagerProjetClient;
    private static MyMessenger.RUI.Vue.Fenetres.FormAssistantDiffusionCenter? _FormAssistantDiffusionCenter;

    /// <summary>
    /// Callers cannot await this async void method. It returns at the first await, and the
    /// remaining steps run after the background task finishes, on the caller's synchronization
    /// context if one exists.
    /// </summary>
    private static async void _InitialiserDatabase(MyKernel.BI.MyManager.Classe.ManagerProjetClient managerProjetClient, MyMessenger.RUI.VueModele.AssistantDiffusionCenterDC vueModele, object owner)
    {
        // InitialiserDatabase runs on a thread-pool thread, so the calling thread is not blocked
        // while it works.
        var retour = await Task.Run(() =>
        {
            return managerProjetClient.InitialiserDatabase();
        });
        // The call must succeed and also return a non-null value; a successful call with a null
        // value falls through to the chooser branch.
        if ((retour.IsOperationReussie) && (retour.Retour != null))
        {
            var retour2 = _ChargerProjet(vueModele, retour.Retour);
            if (!retour2.IsOperationReussie)
            {
                GalroVik.FW.Classe.Prompt.ShowRetourAvecErreur(retour2);
                System.Environment.Exit(0);
            }
        }
        else
        {
            // A cancelled result shows its error and exits rather than offering the chooser.
            if (retour.IsAnnuled)
            {
                GalroVik.FW.Classe.Prompt.ShowRetourAvecErreur(retour);
                System.Environment.Exit(0);
            }

            var assistantChoixProjet = new MyMessenger.RUI.VueModele.AssistantDiffusionCenterChoixProjetDC(managerProjetClient);
            var formAssistantDiffusionCenterChoixProjet = new MyMessenger.RUI.Vue.Fenetres.FormAssistantDiffusionCenterChoixProjet(assistantChoixProjet);
            formAssistantDiffusionCenterChoixProjet.Loaded += _FormAssistantDiffusionCenterChoixProjetLoaded;
            // Only a true result from ShowWindow leads to loading the chosen project; any other
            // result exits.
            if (GalroVik.RUI.Vue.WindowManager.ShowWindow(formAssistantDiffusionCenterChoixProjet, assistantChoixProjet, true, true))
            {
                ((MyMessenger.RUI.Vue.Fenetres.FormAssistantDiffusionCenter)owner).Activate();
                // The selected item's Valeur becomes the project to load, and owner must be a
                // FormAssistantDiffusionCenter or the cast above throws.
                var retour3 = _ChargerProjet(vueModele, assistantChoixProjet.SelecteurSource.SelectedItem.Valeur);
                if (!retour3.IsOperationReussie)
                {
                    GalroVik.FW.Classe.Prompt.ShowRetourAvecErreur(retour3);
                    System.Environment.Exit(0);
                }
            }
            else
            {
                System.Environment.Exit(0);
            }
        }
    }
}
