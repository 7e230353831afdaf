/*
 * Extension methods that run a client login for a SourceProjetClient. ValiderLogin makes sure the
 * project and authentication callback exist, initializes authentication in persistence, and
 * authenticates with the service. It then hands over to
 * InitialiserPersistanceAvecLoginEtCreerProjet. That method copies account info, initializes
 * persistence, creates the project, loads the user with groups and the connection identifier, then
 * applies user and licence. Each step stops at the first failure and returns a
 * RetourAuthentification. Its isConnectedToServeur flag shows whether the server had been reached
 * at that point.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MyException.FW.Classe;
using MyException.FW.Interface;
using MyIdentity.BI.DTO;
using MyIdentity.BI.MyEditeur.MyEnum;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.Classe;
using MyKernel.BI.Securite.Classe;
using MyKernel.BI.Service.Authentification;
using MyKernel.BI.Service.Persistance.Interface;
using MyCore.FW.Classe;
using MyTranslation.FW;

namespace MyKernel.BI.Authentification.Helper;
public static class ProcessusAuthentificationHelper
{
    public static RetourAuthentification ValiderLogin(this SourceProjetClient source, string compte, string login, string password, EnumProduit produit, bool isDroitProduitCreation, Func<SourceProjetClient, Projet, IAuthentificationPersistanceMySystemCallback> constructeur, bool isAuthorizedForViewer, bool isVerifierCompatiblite = true)
    {
        // The token, built from the source name, login and product, is passed to the service's
        // Authentifier.
        Jeton jeton = new Jeton(source.Nom, login, produit);
        // These are static flags on ProjetHelper, so every login resets them for the whole process
        // before anything else runs.
        ProjetHelper.IsQualiteElite = false;
        ProjetHelper.IsTopDownQualifiable = false;
        PersistanceProjetClient persProjet = source.PersistanceProjet;
        // The project and callback are created only when missing, so a repeated login reuses the
        // existing ones.
        if (persProjet.Projet == null)
        {
            persProjet.Projet = Fabrique<EnumProduit, Projet>.Fabriquer(produit);
        }
        SourceProjetClient sourceProjet = source;
        if (sourceProjet.AuthentificationCallback == null)
        {
            sourceProjet.AuthentificationCallback = constructeur(source, source.PersistanceProjet.Projet);
        }
        RetourAvecErreurEtWarning retourAvecErreurEtWarning = source.PersistanceProjet.InitialiserAuthentification(source.Configuration, source.AuthentificationCallback, produit, isVerifierCompatiblite);
        // An initialization error is reported as not connected to the server.
        if (retourAvecErreurEtWarning.Resultat == EnumRetour.Erreur)
        {
            return new RetourAuthentification(RetourAvecErreurHelper.ToRetourAvecErreur(retourAvecErreurEtWarning), isConnectedToServeur: false, isAnnuled: false, isMettreAJourProjets: false);
        }
        ServiceAuthentificationClient authentification = source.PersistanceProjet.GetAuthentification();
        // This call verifies rights and session and is flagged as a connection; it does not
        // retrieve the project.
        RetourAuthentificationClient retourAuthentificationClient = authentification.Authentifier(compte, login, password, isDroitProduitCreation, jeton, isPourConnexion: true, isRecupererProjet: false, isVerifierDroit: true, isVerifierSession: true, isAuthorizedForViewer);
        if (!retourAuthentificationClient.IsOperationReussie)
        {
            // A rejected login disconnects the source, and the result still says the server was
            // reached.
            source.Deconnecter(true);
            return new RetourAuthentification(retourAuthentificationClient, isConnectedToServeur: true, isAnnuled: false, isMettreAJourProjets: false);
        }
        return source.InitialiserPersistanceAvecLoginEtCreerProjet(authentification, retourAuthentificationClient, login);
    }

    public static RetourAuthentification InitialiserPersistanceAvecLoginEtCreerProjet(this SourceProjetClient source, ServiceAuthentificationClient serviceAuthentification, RetourAuthentificationClient retourAuthentification, string login)
    {
        // This method is public, so it can be reached without ValiderLogin having set the
        // callback; a missing callback is reported as an authentication error.
        if (source.AuthentificationCallback == null)
        {
            return new RetourAuthentification(EnumRetour.Erreur, Traduction.rs_ErreurLorsDeLAuthentification, Traduction.rs_AuthentificationCallbackNonInstancieConnexionProjet, isConnectedToServeur: true, isAnnuled: false, isMettreAJourProjets: false);
        }
        // Account info is looked up by the name already held locally, then copied onto that same
        // InfoCompte object.
        RetourAvecErreur<InfoCompte> retourAvecErreur = serviceAuthentification.GetInfoCompteByName(source.PersistanceProjet.InfoCompte.Nom);
        if (!retourAvecErreur.TryGetRetour(out var retour))
        {
            return new RetourAuthentification(retourAvecErreur, isConnectedToServeur: false, isAnnuled: false, isMettreAJourProjets: false);
        }
        source.PersistanceProjet.InfoCompte.Copy(retour, CopyArgs.Defaut);
        RetourAvecErreur retourAvecErreur2 = source.PersistanceProjet.InitialiserPersistance(source.AuthentificationCallback, login);
        if (!retourAvecErreur2.IsOperationReussie)
        {
            return new RetourAuthentification(retourAvecErreur2, isConnectedToServeur: false, isAnnuled: false, isMettreAJourProjets: false);
        }
        RetourAvecErreur<Projet> retourAvecErreur3 = source.CreerProjet();
        if (!retourAvecErreur3.IsOperationReussie)
        {
            return new RetourAuthentification(retourAvecErreur3, isConnectedToServeur: true, isAnnuled: false, isMettreAJourProjets: false);
        }
        // The licence Id and SidUser from the authentication result select the user whose groups
        // are loaded.
        RetourAvecListErreurEtWarnings retourAvecListErreur = source.PersistanceProjet.ChargerUtilisateurAvecGroupes(source.PersistanceProjet.GetPersistance(), login, retourAuthentification.Licence.Id, retourAuthentification.Licence.SidUser);
        if (!retourAvecListErreur.IsOperationReussie)
        {
            return new RetourAuthentification(retourAvecListErreur, isConnectedToServeur: true, isAnnuled: false, isMettreAJourProjets: false);
        }
        IRetourAvecErreur retourAvecErreur4 = source.PersistanceProjet.ChargerIdentifiantConnexion();
        if (!retourAvecErreur4.IsOperationReussie)
        {
            return new RetourAuthentification(retourAvecErreur4, isConnectedToServeur: true, isAnnuled: false, isMettreAJourProjets: false);
        }
        // The user is looked up by login among the users just loaded. The extensions list is taken
        // from Retour without checking the call's success.
        Utilisateur byLogin = UtilisateurHelper.GetByLogin(source.PersistanceProjet.Projet.GestionUtilisateurs.Utilisateurs, login);
        RetourAvecErreur<List<ExtensionDTO>> extensions = serviceAuthentification.GetExtensions(source.Nom);

        RetourAvecListErreurEtWarnings retourApresTraitementLicence = source.SetUtilisateurEtLicence(byLogin, retourAuthentification.Licence, retourAuthentification.IsNFR, extensions.Retour);
        // The user is added to management and the base group before the licence errors are
        // checked, so this happens even when an error is returned below.
        source.PersistanceProjet.Projet.GestionUtilisateurs.AjouterUtilisateurAGestionEtGroupeBase(byLogin);
        
        // Errors take priority over warnings: any error returns Erreur, otherwise any warning
        // returns Avertissement, and only a clean licence result returns the authentication result
        // as success.
        if (retourApresTraitementLicence.Erreurs.Any())
        {
            return new RetourAuthentification(EnumRetour.Erreur, retourApresTraitementLicence.MessageErreur, retourApresTraitementLicence.DetailErreur, isConnectedToServeur: true, isAnnuled: false, isMettreAJourProjets: false);
        }
        if (retourApresTraitementLicence.Warnings.Any())
        {
            return new RetourAuthentification(EnumRetour.Avertissement, retourApresTraitementLicence.MessageWarnings, retourApresTraitementLicence.DetailWarnings, isConnectedToServeur: true, isAnnuled: false, isMettreAJourProjets: false);
        }
        return new RetourAuthentification(retourAuthentification, isConnectedToServeur: true, isAnnuled: false, isMettreAJourProjets: false);
    }

}
