using MyKernel.BI.BI.Classe;
using MyKernel.BI.Classe;
using MyKernel.BI.Helper;
using MyKernel.BI.PersistanceConfiguration.Classe;
using MyTranslation.FW;
namespace MyKernel.BI.Service.Authentification;

/// <summary>
/// Client wrapper over the authentication service; Dispose disconnects, so each instance should be
/// disposed once it is no longer used.
/// </summary>
public sealed class ServiceAuthentificationClient : IDisposable
{
    private readonly MyIdentity.BI.Interface.IAuthentificationSimple _authentificationSimple;

    private readonly ConfigurationMySystemBase _configuration;

    private readonly MyIdentity.BI.MyEditeur.MyEnum.EnumProduit _produit;

    /// <summary>
    /// Uses the no-op callback, so disconnect and keep-alive notifications from the server are
    /// ignored.
    /// </summary>
    public ServiceAuthentificationClient(ConfigurationMySystemBase configuration, MyIdentity.BI.MyEditeur.MyEnum.EnumProduit produit)
        : this(configuration, new ServiceAuthentificationCallBackBouchon(), produit)
    {
    }

    public ServiceAuthentificationClient(ConfigurationMySystemBase configuration, MyIdentity.BI.Service.Interface.IServiceAuthentificationCallBack callback, MyIdentity.BI.MyEditeur.MyEnum.EnumProduit produit)
    {
        // Requires FabriqueAuthentificationSimple.Initialiser to have been called first.
        _authentificationSimple = FabriqueAuthentificationSimple.Fabriquer(configuration, callback);
        _configuration = configuration;
        _produit = produit;
    }

    public MyException.FW.Classe.RetourAvecErreurEtWarning Initialiser(bool isVerifierCompatiblite = true)
    {
        return Initialiser(CancellationToken.None, isVerifierCompatiblite);
    }

    public MyException.FW.Classe.RetourAvecErreurEtWarning Initialiser(CancellationToken cancelToken, bool isVerifierCompatiblite = true)
    {
        MyException.FW.Classe.RetourAvecErreur retourAvecErreur = _authentificationSimple.Initialiser(cancelToken);
        if (!retourAvecErreur.IsOperationReussie)
        {
            return new MyException.FW.Classe.RetourAvecErreurEtWarning(retourAvecErreur);
        }
        // A cancelled initialisation is reported as success, and the version check is skipped.
        if (retourAvecErreur.IsAnnuled)
        {
            return MyException.FW.Classe.RetourAvecErreurEtWarning.OperationReussie;
        }
        // The version check only applies to server configurations; any other configuration returns
        // success right after initialisation.
        if (isVerifierCompatiblite && _configuration is MyKernel.BI.BI.Classe.ConfigurationServeur configurationServeur)
        {
            // The compatibility check uses a token with empty identifiers, holding only the
            // product.
            Jeton jeton = new Jeton(string.Empty, string.Empty, _produit);
            return _authentificationSimple.ValiderCompatibiliteVersion(jeton, configurationServeur.Serveur, cancelToken);
        }
        return MyException.FW.Classe.RetourAvecErreurEtWarning.OperationReussie;
    }

    public MyException.FW.Classe.RetourAvecErreurEtWarning<string> ValiderCompatibiliteVersion()
    {
        if (_configuration is MyKernel.BI.BI.Classe.ConfigurationServeur configurationServeur)
        {
            Jeton jeton = new Jeton(string.Empty, string.Empty, _produit);
            MyException.FW.Classe.RetourAvecErreurEtWarning retourAvecErreurEtWarning = _authentificationSimple.ValiderCompatibiliteVersion(jeton, configurationServeur.Serveur);
            // The server version is returned alongside the compatibility result, even when the
            // check fails.
            return new MyException.FW.Classe.RetourAvecErreurEtWarning<string>(_authentificationSimple.GetVersion(), retourAvecErreurEtWarning.Resultat, retourAvecErreurEtWarning.Message, retourAvecErreurEtWarning.Detail);
        }
        // For a configuration that is not a server, the version is returned with no compatibility
        // check.
        return MyException.FW.Classe.RetourAvecErreurEtWarningHelper.Create(_authentificationSimple.GetVersion());
    }

    /// <summary>
    /// Sign-in pipeline, in this order: authenticate, load user info, save the e-mail locally,
    /// reject a not-for-resale licence on a non-local server, then load projects if asked. The
    /// first failure returns a translated message, and every exception is turned into a failed
    /// result.
    /// </summary>
    public RetourAuthentificationClient Authentifier(string compte, string login, string motDePassCrypted, bool isDroitProduitCreation, Jeton jeton, bool isPourConnexion, bool isRecupererProjet, bool isVerifierDroit, bool isVerifierSession, bool isAuthorizedInViewer)
    {
        try
        {

            MyException.FW.Classe.RetourAvecErreur<System.Tuple<MyIdentity.BI.MyEnum.EnumErreurLicence, MyIdentity.BI.DTO.AuthUserDTO>> rae = _authentificationSimple.Authentifier(compte, login, motDePassCrypted, isDroitProduitCreation, jeton, isPourConnexion, isVerifierDroit, isVerifierSession, isAuthorizedInViewer);

            if (!MyException.FW.Classe.RetourAvecErreurHelper.TryGetRetour(rae, out var retour))
            {
                // On failure the licence error code picks the user message, and the server name is
                // filled in only for server configurations.
                return new RetourAuthentificationClient(TraduireErreur(rae.Retour.Item1, rae.MessageErreur, login, GetNomServeur(_configuration), compte), rae.DetailErreur);
            }


            // Only the success of this lookup is checked; its data is not used here, but a failure
            // stops the sign-in.
            var retourInfo = _authentificationSimple.GetInfoUserLicence(compte, login, false);
            if (!retourInfo.IsOperationReussie)
            {          
                return new RetourAuthentificationClient(retourInfo.MessageErreur, retourInfo.DetailErreur);
            }


            // The user's e-mail is written to the local configuration file under group "COURRIEL",
            // key "EMA", before the not-for-resale check, so it is saved even when that check then
            // rejects the sign-in.
            PersistanceConfigurationFichier persistanceConfigurationFichier = new PersistanceConfigurationFichier(jeton.Produit);
            MyPersistance.FW.Persistance.Classe.GroupePersistantDico groupePersistant = new MyPersistance.FW.Persistance.Classe.GroupePersistantDico("COURRIEL");
            groupePersistant.AjouterValeur(retour.Item2.Email, "EMA", string.Empty);
            persistanceConfigurationFichier.SaveWireInfos(groupePersistant);

            var retourIsLicencePourNFR = _authentificationSimple.GetIsNFR();

            if (!retourIsLicencePourNFR.IsOperationReussie)
            {
                return new RetourAuthentificationClient(retourIsLicencePourNFR.MessageErreur, retourIsLicencePourNFR.DetailErreur);
            }

            // A not-for-resale licence is only allowed when the server configuration points at the
            // local machine; configurations that are not server configurations skip this rule.
            if(retourIsLicencePourNFR.Retour && _configuration is ConfigurationServeur cs1 && !cs1.IsConfigurationLocalhost())
            {
                return new RetourAuthentificationClient(TraduireErreur(MyIdentity.BI.MyEnum.EnumErreurLicence.ServeurNfrQueLocalhost, string.Empty, login, cs1.Serveur, compte));
            }

            // Si on le récupère pas, on retourne une liste vide
            if (!isRecupererProjet)
            {
                // When projects are not requested, the list is empty rather than null, so callers
                // can enumerate it without a check.
                return new RetourAuthentificationClient(retour.Item2, new List<MyIdentity.BI.DTO.ProjetDTO>(), retourIsLicencePourNFR.Retour);
            }

            var retourProjets = _authentificationSimple.GetProjets();
            if (!retourProjets.IsOperationReussie)
            {
                return new RetourAuthentificationClient(retourProjets.MessageErreur, retourProjets.DetailErreur);
            }


            return new RetourAuthentificationClient(retour.Item2, retourProjets.Retour, retourIsLicencePourNFR.Retour);
        }
        catch (Exception e)
        {
            // Catching here means an exception, including one from the file save, never reaches
            // the caller and becomes a failed result.
            return new RetourAuthentificationClient(e);
        }
    }

    public MyException.FW.Classe.RetourAvecErreur<MyIdentity.BI.DTO.InfosCenterDTO> GetInfosCenter()
    {
        return _authentificationSimple.GetInfosCenter();
    }

    public MyException.FW.Classe.RetourAvecErreur<string> GenererEtGetClientIdEmbedded(int idCompte, string nomProjet)
    {
        return _authentificationSimple.GenererEtGetClientIdEmbedded(idCompte, nomProjet);
    }

    public MyException.FW.Classe.RetourAvecErreur<string> GenererEtGetClientSecretEmbedded(int idCompte, string nomProjet, bool isReinitialiser)
    {
        return _authentificationSimple.GenererEtGetClientSecretEmbedded(idCompte, nomProjet, isReinitialiser);
    }

    public MyException.FW.Classe.RetourAvecErreur<string> GetClientSecretEmbedded(int idCompte, string nomProjet)
    {
        return _authentificationSimple.GetClientSecretEmbedded(idCompte, nomProjet);
    }
    /// <summary>
    ///     Permet de traduire dynamiquement selon les informations système les erreurs qu'on peut avoir à la connexion
    /// </summary>
    /// <param name="erreur">Erreur à transformer en message d'erreur métier</param>
    /// <param name="messageErreur">Message d'erreur métier</param>
    /// <param name="login">login actuel</param>
    /// <param name="serveur">nom actuel du serveur</param>
    /// <param name="compte">nom du compte dans lequel l'utilisateur souhaite spécifier </param>
    public static string TraduireErreur(MyIdentity.BI.MyEnum.EnumErreurLicence erreur, string messageErreur, string login, string serveur, string compte)
    {
        // Every licence error must have a case here; an unhandled value throws
        // ArgumentOutOfRangeException, so new enum members need a branch.
        switch (erreur)
        {
#if ERREURS_LICENCE_AUTRE_VERSION
            case MyIdentity.BI.MyEnum.EnumErreurLicence.MessageErreurRecu:
                // The server's message is passed through as it is, with no translation.
                return messageErreur;
#endif
            //Retour normal
            case MyIdentity.BI.MyEnum.EnumErreurLicence.Reussie:
#if ERREURS_LICENCE_AUTRE_VERSION
            case MyIdentity.BI.MyEnum.EnumErreurLicence.ConnexionManuelle:
            case MyIdentity.BI.MyEnum.EnumErreurLicence.LicenceEnModeAdDemoPasDansListeAutorisee:
#endif
                return messageErreur;
#if ERREURS_LICENCE_AUTRE_VERSION
            case MyIdentity.BI.MyEnum.EnumErreurLicence.LaVersionServeurPasActiveeContactezAdministrateur:
                return Traduction.rs_LaVersionServeurPasActiveeContactezAdministrateur;
#endif
            case MyIdentity.BI.MyEnum.EnumErreurLicence.LoginMdpIncorrect:
                return Traduction.rs_LoginMdpIncorrect;
#if ERREURS_LICENCE_AUTRE_VERSION
            case MyIdentity.BI.MyEnum.EnumErreurLicence.AucuneLicenceAttribuee:
                return Traduction.rs_AucuneLicenceAttribuee;
            case MyIdentity.BI.MyEnum.EnumErreurLicence.UtilisateurNonRenseigne:
                return string.Format(Traduction.rs_XNestPasRenseigneServeur, login);
            case MyIdentity.BI.MyEnum.EnumErreurLicence.ErreurProduiteConnexionServeur:
                return string.Format(Traduction.rs_UneErreurProduiteConnexionServeurX, serveur);
            case MyIdentity.BI.MyEnum.EnumErreurLicence.UtilisateurXNExistePasPourCompteY:
                return 
                string.Format(Traduction.rs_UtilisateurXExistePasPourCompteY, login, compte);
#endif
            case MyIdentity.BI.MyEnum.EnumErreurLicence.LicenceBloqued:
                return Traduction.rs_VotreLicenceActuellementBloque;
#if ERREURS_LICENCE_AUTRE_VERSION
            case MyIdentity.BI.MyEnum.EnumErreurLicence.UserBloque:
                return Traduction.rs_UtilisateurInactif;
#endif
            case MyIdentity.BI.MyEnum.EnumErreurLicence.LicenceDejaUtilised:
                return string.Format(Traduction.rs_LaLicenceXEstDejaUtilise, login);
#if ERREURS_LICENCE_AUTRE_VERSION
            case MyIdentity.BI.MyEnum.EnumErreurLicence.NbMaxSessionLicenceAtteint:
                return Traduction.rs_CetteLicenceEstUtiliseeNombreMaximalAutorisees;
            case MyIdentity.BI.MyEnum.EnumErreurLicence.LicenceLectureBuilder:
                return Traduction.rs_LicenceLectureBuilder;
#endif
            case MyIdentity.BI.MyEnum.EnumErreurLicence.IdpNonAccessible:
                return Traduction.rs_IdpNonAccessible;
            case MyIdentity.BI.MyEnum.EnumErreurLicence.ServeurNfrQueLocalhost:
                return Traduction.rs_ServeurNfrQueLocalhost;
#if ERREURS_LICENCE_AUTRE_VERSION
            case MyIdentity.BI.MyEnum.EnumErreurLicence.BridageProjetsStarter:
                // The product name is always that of the server product in the Starter range,
                // whatever product signed in.
                return string.Format(Traduction.rs_BridageProjetsStarterAvecNomProduitServer, MyIdentity.BI.MyEditeur.Editeur.GetNomProduit(MyIdentity.BI.MyEditeur.MyEnum.EnumProduit.TelbeZaServer,true,MyIdentity.BI.MyEditeur.MyEnum.EnumGamme.Starter));
#endif
            case MyIdentity.BI.MyEnum.EnumErreurLicence.LoginInconnu:
                return string.Format(Traduction.rs_LoginIntrouvable, login);
            case MyIdentity.BI.MyEnum.EnumErreurLicence.ServeurLicenceInaccessible:
                return Traduction.rs_ServeurLicenceInaccessibleVerificationImpossible;
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    public MyException.FW.Classe.RetourAvecErreur CreerProjetDistant(string nom, int idCompte)
    {
        return _authentificationSimple.CreerProjetDistant(nom, idCompte);
    }

    public MyException.FW.Classe.RetourAvecErreur CreerProjetDistantNew(string nom, int idCompte, MyIdentity.BI.DTO.InfoUserLicenceDTO infoCreateur)
    {
        return _authentificationSimple.CreerProjetDistantNew(nom,idCompte,infoCreateur);
    }

    public MyException.FW.Classe.RetourAvecErreur<MyIdentity.BI.DTO.InfoUserLicenceDTO> GetInfoUserLicence(string nomCompte, string login, bool isChargementIdPHorsCacheAutorise=false)
    {
        return _authentificationSimple.GetInfoUserLicence(nomCompte, login, isChargementIdPHorsCacheAutorise);
    }

    public MyException.FW.Classe.RetourAvecErreur<System.Collections.Generic.List<MyIdentity.BI.DTO.ProjetDTO>> GetProjets()
    {
        return _authentificationSimple.GetProjets();
    }

    public MyException.FW.Classe.RetourAvecErreur<bool> IsMultiCompte()
    {
        return _authentificationSimple.IsMultiCompte();
    }

    public MyException.FW.Classe.RetourAvecErreur<string> GetNomCompte()
    {
        return _authentificationSimple.GetNomCompte();
    }

    public MyException.FW.Classe.RetourAvecErreur<MyKernel.BI.BI.Classe.InfoCompte> GetInfoCompteByName(string nomCompte)
    {
        var retour = _authentificationSimple.GetCompteByName(nomCompte);

            if (!retour.IsOperationReussie)
        {
            return new MyException.FW.Classe.RetourAvecErreur<MyKernel.BI.BI.Classe.InfoCompte>(retour);
        }
        // The DTO is converted into the kernel's account type; the converted value is returned as
        // the success result.
        return retour.Retour.ToCompte();
    }

    public MyException.FW.Classe.RetourAvecErreur<MyKernel.BI.BI.Classe.InfoCompte> GetInfoCompte(string nomCompte,string login)
    {
        var retour = _authentificationSimple.GetInfoCompte(nomCompte, login);

        if (!retour.IsOperationReussie)
        {
            return new MyException.FW.Classe.RetourAvecErreur<MyKernel.BI.BI.Classe.InfoCompte>(retour);
        }
        return retour.Retour.ToCompte();
    }

    /// <summary>
    /// Stores the credentials that succeeded into the server configuration so later connections
    /// reuse them; any other configuration is left unchanged.
    /// </summary>
    public void MettreAJourConfigurationServeurApresConnected(string loginConnected, string passwordCryptedConnected)
    {
        if (_configuration is not MyKernel.BI.BI.Classe.ConfigurationServeur configurationServeur)
        {
           return;
        }
        configurationServeur.Login = loginConnected;
        configurationServeur.PasswordCrypted = passwordCryptedConnected;
    }

    public MyException.FW.Classe.RetourAvecErreur<System.Collections.Generic.List<MyIdentity.BI.DTO.ExtensionDTO>> GetExtensions(string nomProjet)
    {
        return _authentificationSimple.GetExtensions(nomProjet);
    }

    public MyException.FW.Classe.RetourAvecErreur<string> VerifierCleProduit(string cleProduit)
    {
        var retour = _authentificationSimple.VerifierCleProduit(cleProduit);
        if (!MyException.FW.Classe.RetourAvecErreurHelper.TryGetRetour(retour, out var sortie))
        {
            return MyException.FW.Classe.RetourAvecErreurHelper.ToRetour<string>(retour);
        }
        // A service call that succeeded can still report a key error; it is turned into a failed
        // result with a translated message (the service's codes: 0 none, 1 the key could not be
        // decrypted, 2 no extension for the key); other codes are shown as their number.
        if (sortie.Erreur != 0)
        {
            string item = sortie.Erreur switch
            {
                1 => Traduction.rs_ErreurLorsDuDecryptage,
                2 => Traduction.rs_AucuneExtensionPourCleProduit,
                _ => sortie.Erreur.ToString(),
            };
            return MyException.FW.Classe.RetourAvecErreurHelper.CreateAvecErreur<string>(null, item);
        }
        return MyException.FW.Classe.RetourAvecErreurHelper.Create(sortie.NomExtension);
    }

#if ERREURS_LICENCE_AUTRE_VERSION
    public MyException.FW.Classe.RetourAvecErreur ExporterInfosExtension((string NomProjet, string SessionId, string Identifiant, string LibelleDatabaseCataloguePropriete) info, IEnumerable<MyKernel.BI.BI.Classe.ItemProjetBase> items)
    {
        // The export tree has a fixed "MODELE" root of type Bool, whose children are built from
        // the project items.
        MyIdentity.BI.Service.EntreeItemExport racine = new MyIdentity.BI.Service.EntreeItemExport("MODELE", "MODELE", MyIdentity.BI.Service.EnumTypeItem.Bool, new List<MyIdentity.BI.Service.EntreeItemExport>()).DefinirEnfants(items);
        MyException.FW.Classe.RetourAvecErreur<MyIdentity.BI.Service.SortieCheckExtensionExport> retour = _authentificationSimple.ExporterInfosExtension(new MyIdentity.BI.Service.EntreeCheckExtensionExport(info.NomProjet, info.SessionId, info.Identifiant, info.LibelleDatabaseCataloguePropriete, racine));

        if (!retour.IsOperationReussie)
        {
            return MyException.FW.Classe.RetourAvecErreurHelper.ToRetourAvecErreur(retour);
        }
        // The call itself succeeded, so an extension error is reported as a plain failure that is
        // not an exception and has no detail.
        if (retour.Retour.Erreur != MyIdentity.BI.Service.EnumErreurExtension.Ok)
        {
            string message = retour.Retour.Erreur switch
            {
                MyIdentity.BI.Service.EnumErreurExtension.CleProduitNonRetrouvee => Traduction.rs_CleProduitPasRetrouveeOuErreurEnvoiDesDonneesDeLExtension,
                MyIdentity.BI.Service.EnumErreurExtension.ExtensionNonDefinie => Traduction.rs_AucuneExtensionPourCleProduit,
                MyIdentity.BI.Service.EnumErreurExtension.ExtensionInactive => Traduction.rs_ExtensionLieeCleProduitEstPasActive,
                _ => retour.Retour.Erreur.ToString(),
            };
            return new MyException.FW.Classe.RetourAvecErreur(false, message, null, false, null);
        }
        return MyException.FW.Classe.RetourAvecErreur.OperationReussie;
    }

#endif

    public MyException.FW.Classe.RetourAvecErreur ModifierMotDePasse(int idCompte, string loginUser, string nouveauMotDePasse)
    {
        return _authentificationSimple.ModifierMotDePasse(idCompte, loginUser, nouveauMotDePasse);
    }

    public MyException.FW.Classe.RetourAvecErreur<System.Collections.Generic.List<string>> GetProjetsSansAdmin(int compteId)
    {
        return _authentificationSimple.GetProjetsSansAdmin(compteId);
    }

    public MyException.FW.Classe.RetourAvecErreur DefinirAdminsProjet(string nomProjet, System.Collections.Generic.List<MyIdentity.BI.DTO.UserLicenceDTO> admins, int accountId)
    {
        return _authentificationSimple.DefinirAdminsProjet(nomProjet, admins,accountId);
    }

    public MyException.FW.Classe.RetourAvecErreur<System.Collections.Generic.List<MyIdentity.BI.DTO.UserLicenceDTO>> GetUsersCompteEligiblesAdmin(int idCompte)
    {
        return _authentificationSimple.GetUsersCompteEligiblesAdmin(idCompte);
    }

    private static string GetNomServeur(ConfigurationMySystemBase configuration)
    {
        if (configuration is ConfigurationServeur { Serveur: var serveur })
        {
            return serveur;
        }
        return string.Empty;
    }

    public void Dispose()
    {
        // Disconnects from the server; the underlying service object is not released here.
        _authentificationSimple.Deconnecter();
    }
}
