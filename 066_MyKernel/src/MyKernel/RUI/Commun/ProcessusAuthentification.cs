/*
 * Authenticates a client project against its server and asks the user through a login window when
 * needed. InitialiserEtAuthentifier creates the project and the authentication callback if they
 * are missing, initialises authentication, checks version compatibility and hands the result to
 * the update handling. It then tries an automatic login with the saved encrypted password before
 * falling back to the window. Authentifier shows the window on the dispatcher, copies the
 * confirmed settings into the project configuration and, when the login changes, rebuilds the
 * server's project list before saving all servers. ProcederAuthentification wraps the silent
 * variant and only adds an error prompt.
 */
using MyCore.FW.Classe;
using MyException.FW.Classe;
using GalroVik.FW.Classe;
using GalroVik.RUI.Helper;
using MyIdentity.BI.DTO;
using MyIdentity.BI.MyEditeur;
using MyIdentity.BI.MyEditeur.MyEnum;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.MyManager.Classe;
using MyKernel.BI.Service.Authentification;
using MyKernel.BI.Service.Persistance.Interface;
using MyKernel.RUI.Commun.Fenetre;
using MyKernel.RUI.Helper;
using MyTranslation.FW;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Windows.Threading;
using MyKernel.BI.Authentification.Helper;

namespace MyKernel.RUI.Commun
{
    public static partial class ProcessusAuthentification
    {
        /// <summary>
        /// Delegates the whole flow to ProcederAuthentificationSilencieux and returns its result
        /// unchanged. A cancelled result or an Ok result shows nothing; any other outcome,
        /// including Information, is first shown in an error prompt.
        /// </summary>
        public static RetourAuthentification ProcederAuthentification(SourceProjetClient sourceProjet, ManagerProjetClient manager, bool isCreation,
            Func<SourceProjetClient, Projet, IAuthentificationPersistanceMySystemCallback> constructeur, bool isAuthorizedForViewer, Action actionAvantOuvertureFenetre = null, string message = "")
        {
            var result = ProcederAuthentificationSilencieux(sourceProjet, manager, isCreation, constructeur, isAuthorizedForViewer, actionAvantOuvertureFenetre, message);
            if (!result.IsAnnuled && result.Resultat != EnumRetour.Ok)
            {
                Prompt.ShowRetourAvecErreur(new RetourAvecErreur(false, result.Message, result.Detail, result.IsException, result.PileAppel));
            }
            return result;
        }

        private static RetourAuthentification InitialiserEtAuthentifier(SourceProjetClient sourceProjet, ManagerProjetClient manager, string message, bool isCreation,
            Func<SourceProjetClient, Projet, IAuthentificationPersistanceMySystemCallback> constructeur, bool isAuthorizedForViewer, Action actionAvantOuvertureFenetre)
        {
            // Holds the server account name, which is passed to the automatic login below.
            string nomProjet = sourceProjet.Serveur.Compte.Nom;
            string messageAuth = message;
            // The project and the callback are created only when missing, so later calls reuse the
            // ones already stored on the source.
            if (sourceProjet.PersistanceProjet.Projet == null)
            {
                sourceProjet.PersistanceProjet.Projet = Fabrique<EnumProduit, Projet>.Fabriquer(EditeurRUI.Produit);
            }
            if (sourceProjet.AuthentificationCallback == null)
            {
                sourceProjet.AuthentificationCallback = constructeur(sourceProjet, sourceProjet.PersistanceProjet.Projet);
            }
            var retour = sourceProjet.PersistanceProjet.InitialiserAuthentification(sourceProjet.Configuration, sourceProjet.AuthentificationCallback, EditeurRUI.Produit);
            // An Echec stops here with the error converted. An Information result replaces the
            // caller's message, so the login window shows that message instead.
            if (retour.Resultat == EnumRetour.Echec)
            {
                return new RetourAuthentification(retour.ToRetourAvecErreur(), false, false);
            }
            else if (retour.Resultat == EnumRetour.Information)
            {
                messageAuth = retour.Message;
            }
            // The compatibility result goes to the update handling before it is tested, so that
            // handling also runs when the versions are incompatible. On Echec the compatibility
            // result itself is returned.
            var retourCompat = sourceProjet.PersistanceProjet.GetAuthentification().ValiderCompatibiliteVersion();
            var retourMaj = UpdaterManagerRUIHelper.HandleUpdatePrompt(sourceProjet.Configuration.Serveur, sourceProjet.Serveur.Compte.Id.ToString(), sourceProjet.Nom, sourceProjet.Configuration.Login, retourCompat);

            if (retourCompat.Resultat == EnumRetour.Echec)
            {
                return new RetourAuthentification(retourCompat, false, true);
            }
            else
            {
                if (sourceProjet.UtilisateurLogged == null)
                {
                    RetourAuthentification conAuto = null;
                    // Automatic login is tried only when stay-connected is set, and it uses the
                    // saved login and encrypted password.
                    if (sourceProjet.Configuration.IsResterConnected)
                    {
                        conAuto = ProcessusAuthentificationHelper.ValiderLogin(sourceProjet, nomProjet, sourceProjet.Configuration.Login, sourceProjet.Configuration.PasswordCrypted, EditeurRUI.Produit, isCreation, constructeur, isAuthorizedForViewer);
                    }
                    // A failure to reach the server is returned as is. Ok returns the
                    // update-handling result instead. Any other non-Echec result is returned as
                    // is. An Echec disconnects the source and passes its message on to the window.
                    if (conAuto != null)
                    {
                        if (!conAuto.IsConnectedToServeur)
                        {
                            return conAuto;
                        }
                        else if (conAuto.Resultat != EnumRetour.Echec)
                        {
                            if (conAuto.Resultat == EnumRetour.Ok)
                                return new RetourAuthentification(retourMaj, false, false);
                            else
                                return conAuto;
                        }
                        else
                        {
                            sourceProjet.Deconnecter();
                            messageAuth = conAuto.Message;
                        }
                    }
                    // In command-line mode no window can be shown, so reaching this point is
                    // reported as an incorrect login for the project.
                    if (MyApplication.IsLigneDeCommande)
                    {
                        return new RetourAuthentification(EnumRetour.Echec, string.Format(Traduction.rs_ProblemeConnexionProjet0LoginIncorrect, sourceProjet.Nom), string.Empty, true, false);
                    }

                    // Creation and initialisation are repeated so that the window starts from an
                    // initialised authentication, also after the disconnect above.
                    if (sourceProjet.PersistanceProjet.Projet == null)
                    {
                        sourceProjet.PersistanceProjet.Projet = Fabrique<EnumProduit, Projet>.Fabriquer(EditeurRUI.Produit);
                    }
                    if (sourceProjet.AuthentificationCallback == null)
                    {
                        sourceProjet.AuthentificationCallback = constructeur(sourceProjet, sourceProjet.PersistanceProjet.Projet);
                    }
                    var retour2 = sourceProjet.PersistanceProjet.InitialiserAuthentification(sourceProjet.Configuration, sourceProjet.AuthentificationCallback, EditeurRUI.Produit);
                    if (retour2.Resultat == EnumRetour.Echec)
                    {
                        return new RetourAuthentification(retour2.ToRetourAvecErreur(), false, false);
                    }
                    else
                    {
                        return Authentifier(sourceProjet, manager, messageAuth, isCreation, constructeur, isAuthorizedForViewer, actionAvantOuvertureFenetre);
                    }
                }
                else
                {
                    // A user who is already logged in needs no login, so Ok is returned without
                    // opening the window.
                    return new RetourAuthentification(EnumRetour.Ok, string.Empty, string.Empty, true, false);
                }
            }
        }

        /// <summary>
        /// Shows the server login window on the dispatcher thread and applies the user's choices. A
        /// changed login, a changed password or a changed stay-connected setting triggers saving of
        /// all server settings.
        /// </summary>
        private static RetourAuthentification Authentifier(SourceProjetClient sourceProjet, ManagerProjetClient manager, string messageAuth, bool isCreation,
            Func<SourceProjetClient, Projet, IAuthentificationPersistanceMySystemCallback> constructeur, bool isAuthorizedForViewer, Action actionAvantOuvertureFenetre = null)
        {
            // The caller's action runs first, before the window's view model is even built.
            if (actionAvantOuvertureFenetre != null)
            {
                actionAvantOuvertureFenetre();
            }

            // A successful sign-in in the window writes the password into the configuration, so the
            // saved one is read before the window opens.
            var passwordAvantFenetre = sourceProjet.Configuration.PasswordCrypted;
            var vueModeleFenetre = new AjoutServeurVM(sourceProjet, messageAuth, isCreation, constructeur, isAuthorizedForViewer);
            // The window is shown synchronously on the application dispatcher at Send priority.
            // Only an explicit true counts as confirmed, so false or null both cancel.
            var isConfirmed = MyAppDispatcherHelper.Invoquer(() =>
            {
                return WindowFactory.AfficherFenetreHorsLigne(vueModeleFenetre) == true;
            }, DispatcherPriority.Send);

            if (isConfirmed)
            {
                // isReconnecter collects every change that requires the server settings to be
                // saved, starting with a change of the stay-connected setting.
                bool isReconnecter = sourceProjet.Configuration.IsResterConnected != vueModeleFenetre.IsResterConnected;
                if (isReconnecter)
                {
                    sourceProjet.Configuration.IsResterConnected = vueModeleFenetre.IsResterConnected;
                }
                // isProjetOuvert is true when the login changed, and it is also returned to the
                // caller in the final result.
                bool isProjetOuvert = sourceProjet.Configuration.Login != vueModeleFenetre.Login;
                // A new password on its own is taken only when the login is unchanged; with a new
                // login, the password is copied together with it below.
                if (!isProjetOuvert && passwordAvantFenetre != vueModeleFenetre.PasswordCrypted)
                {
                    sourceProjet.Configuration.PasswordCrypted = vueModeleFenetre.PasswordCrypted;
                    isReconnecter = true;
                }
                if (isProjetOuvert)
                {
                    sourceProjet.Configuration.Login = vueModeleFenetre.Login;
                    sourceProjet.Configuration.PasswordCrypted = vueModeleFenetre.PasswordCrypted;
                    isReconnecter = true;
                    // The server's source list is rebuilt from the projects the window returns.
                    // Existing sources are matched by exact, case-sensitive name and kept, and the
                    // others are created. Any source absent from the window's list is dropped by
                    // the Clear and AddRange below.
                    ServeurProjet serv = manager.GetServeurProjet(sourceProjet);
                    List<SourceProjetClient> sources = serv.SourceProjets.ToList();
                    List<SourceProjetClient> nSources = new List<SourceProjetClient>();
                    foreach (ProjetDTO item in vueModeleFenetre.GetProjets())
                    {
                        var source = sources.FirstOrDefault(m => string.Compare(m.Nom, item.Nom, false) == 0);
                        if (source == null)
                        {
                            source = FabriqueSourceProjet.CreerAvecNomProjet(serv, item.Nom);
                            // The GUID makes the persistence file name unique: project "Ventes"
                            // gets "Ventes.myProjet_" followed by a new GUID.
                            source.NomFichierPersistance = item.Nom + ".myProjet" + "_" + Guid.NewGuid().ToString();
                        }

                        // Role flags come from the window for both reused and new sources.
                        source.IsMessenger = item.IsMessenger;
                        source.IsAdministrator = item.IsAdministrator;
                        source.IsBuilder = item.IsBuilder;
                        source.IsData = item.IsData;
                        source.IsCyritia = item.IsCyritia;
                        source.IsPage = item.IsPage;
                        nSources.Add(source);
                    }
                    serv.SourceProjets.Clear();
                    serv.SourceProjets.AddRange(nSources);
                }
                if (isReconnecter)
                {
                    // A save failure is returned as the result, so the caller does not receive Ok
                    // even though the window was confirmed.
                    var retourEnreg = manager.EnregistrerServeursProjets();
                    if (!retourEnreg.IsOperationReussie)
                    {
                        return new RetourAuthentification(retourEnreg, true, false);
                    }
                }

                return new RetourAuthentification(EnumRetour.Ok, string.Empty, string.Empty, true, false, isProjetOuvert);
            }
            else
            {
                // Cancelling the window disconnects the source and returns Echec with a
                // cancellation message naming the project.
                sourceProjet.Deconnecter();
                return new RetourAuthentification(EnumRetour.Echec, string.Format(Traduction.rs_LAuthentificationProjetXEteAnnule, sourceProjet.Nom), string.Empty, false, true);
            }
        }
    }
}
