using MyKernel.BI.BI.Classe;
using MyKernel.BI.MyManager.Classe;
using MyKernel.BI.Service.Authentification;
using MyKernel.BI.Service.Persistance.Interface;

namespace MyKernel.RUI.Commun
{
    public static partial class ProcessusAuthentification
    {
        /// <summary>
        /// Signs in to the project (saved credentials first, then the login window) and returns the
        /// result without showing any error: the caller decides what to tell the user.
        /// </summary>
        public static RetourAuthentification ProcederAuthentificationSilencieux(SourceProjetClient sourceProjet, ManagerProjetClient manager, bool isCreation,
            Func<SourceProjetClient, Projet, IAuthentificationPersistanceMySystemCallback> constructeur, bool isAuthorizedForViewer, Action actionAvantOuvertureFenetre = null, string message = "")
        {
            return InitialiserEtAuthentifier(sourceProjet, manager, message, isCreation, constructeur, isAuthorizedForViewer, actionAvantOuvertureFenetre);
        }
    }

    /// <summary>
    /// Opens the sign-in window of a server as a dialog with no owner window (none may be open yet),
    /// registered under its view model, which closes it once signed in.
    /// </summary>
    internal static class WindowFactory
    {
        internal static bool AfficherFenetreHorsLigne(AjoutServeurVM vueModele)
        {
            return GalroVik.RUI.Vue.WindowManager.ShowWindow(new App.Views.LoginWindow(vueModele), vueModele, false, true);
        }
    }
}
