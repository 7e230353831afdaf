using System;
using System.Collections.Generic;
using System.Linq;
using MyException.FW.Classe;
using GalroVik.FW.Helper;
using MyIdentity.BI.DTO;
using MyIdentity.BI.Interface;
using MyIdentity.Server.ServicePersistanceLicence;
using MyIdentityProvider.Service.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Helper;
using MyTranslation.FW;

namespace MyIdentity.Server;

/// <summary>
/// Holds a licence-store connection and at most one identity provider client, so instances are not
/// shared across accounts and must be disposed after use.
/// </summary>
public class AuthentificationSimple : IDisposable
{
    #region Propriétés

    /// <summary>
    /// Built on first use and reused for every later call on this instance, whatever account name
    /// is passed then.
    /// </summary>
    private MyIdentityProvider.Service.Classe.ServiceIdentityProviderClient? _cacheServiceIdentityProvider = null;
    protected IPersistanceLicenceSimple _LicenceAuthentification = null!;

    #endregion

    #region Constructeur

    public AuthentificationSimple()
    {
    }

    #endregion

    #region Méthodes publiques

    public virtual RetourAvecErreur Initialiser()
    {
        // Must run before any other method, since every public method reads the licence store
        // through this field.
        _LicenceAuthentification = FabriquePersistanceLicence.Fabriquer();
        return RetourAvecErreur.OperationReussie;
    }

    /// <summary>
    /// Cette méthode permet de fabriquer le client du serveur identity provider
    /// Ici le compte est nécessaire car il peut y avoir plusieurs identity provider
    /// avec éventuellement des urls différentes suivant l'entreprise c'est pour cela qu'
    /// on en fabrique qu'un seul à la fois.
    /// </summary>
    /// <param name="nomCompte"></param>
    /// <returns></returns>
    protected RetourAvecErreur<
        MyIdentityProvider.Service.Classe.ServiceIdentityProviderClient> GetServiceIdentityProviderClient(
        string nomCompte)
    {
        //Si le client identity provider est déjà fabriqué alors on le retourne
        if (_cacheServiceIdentityProvider is not null)
        {
            // The cache is returned before nomCompte is checked, so a second account on the same
            // instance gets the first account's provider client.
            return _cacheServiceIdentityProvider;
        }

        //on récupère l'url du serveur identity provider
        if (string.IsNullOrEmpty(nomCompte))
        {
            return new RetourAvecErreur<
                MyIdentityProvider.Service.Classe.ServiceIdentityProviderClient>(
                string.Format(Traduction.rs_CompteIntrouvable0!, nomCompte), null);
        }

        // Read before the account lookup so the client is built with the server configuration plus
        // the account's own provider settings.
        var conf = ApplicationServeurDedieIdentity.GetConfiguration();
        if (_LicenceAuthentification.GetCompteByNom(nomCompte).TryGetRetour(out var compte) == false)
        {
            return new RetourAvecErreur<
                MyIdentityProvider.Service.Classe.ServiceIdentityProviderClient>(
                Traduction.rs_PasDeCompte, null);
        }

        // A placeholder callback is passed because this caller only issues requests to the
        // provider and receives no callbacks.
        _cacheServiceIdentityProvider = new(conf,
            compte.ConfigurationIdentityProvider,
            new MyIdentityProvider.Service.Classe.ServiceIdentityProviderCallBackBouchon());

        return new RetourAvecErreur<MyIdentityProvider.Service.Classe.ServiceIdentityProviderClient>(
            _cacheServiceIdentityProvider, _cacheServiceIdentityProvider is not null);
    }

    #endregion

    #region IDisposable

    public virtual void Dispose()
    {
        // The connection is closed before the cached client is disposed, and the store object
        // itself is disposed last.
        _LicenceAuthentification.FermerConnexion();
        _cacheServiceIdentityProvider?.Dispose();
        _LicenceAuthentification.Dispose();
    }

    #endregion

    /// <summary>
    /// Cette méthode permet de savoir si la base de données est configurée pour plusieur compte.
    /// Auquel cas il faudra que le login prennent aussi en compte le compte
    /// </summary>
    /// <returns></returns>
    public RetourAvecErreur<bool> IsMultiCompte()
    {
        var comptes = _LicenceAuthentification.GetComptes();
        if (comptes.TryGetRetour(out var comptesListe) == false)
        {
            return new RetourAvecErreur<bool>(false, comptes);
        }

        // True only with two or more accounts; an empty list or a single account gives false.
        return comptesListe!.Count > 1;
    }

    /// <summary>
    /// Cette méthode permet de retourner la liste des comptes
    /// </summary>
    public RetourAvecErreur<List<MyIdentity.BI.DTO.InfoCompteDTO>> GetComptes()
    {
        var comptes = _LicenceAuthentification.GetComptes();
        if (comptes.TryGetRetour(out var comptesListe) == false)
        {
            // The store's failure is passed on as is, so the caller sees the original error rather
            // than a generic message.
            return comptes.ToRetour<List<MyIdentity.BI.DTO.InfoCompteDTO>>();
        }

        return new RetourAvecErreur<List<MyIdentity.BI.DTO.InfoCompteDTO>>(
            comptesListe!.Select(mc => mc.ToInfoCompteDTO())
                .ToList(), true);
    }

    public RetourAvecErreur InitialiserBase()
    {
        return _LicenceAuthentification.InitialiserBase();
    }

    /// <summary>
    /// Retourner le nom du compte de la base de données
    /// </summary>
    /// <returns></returns>
    public RetourAvecErreur<string?> GetNomCompte()
    {
        return _LicenceAuthentification.GetNomCompte();
    }

    /// <summary>
    /// Cette méthode  permet de retourner un user par son login
    /// </summary>
    /// <param name="login"></param>
    /// <param name="isChargementIdPHorsCacheAutorise">Si le chargement hors cache est autorisé alors le chargement d'un utilisateur
    /// ne passe pas nécessairement par le cache de manière systématique.
    /// </param>
    /// <returns></returns>
    public RetourAvecErreur<InfoUserLicenceDTO> GetInfoUserLicence(string nomCompte, string login,
        bool isChargementIdPHorsCacheAutorise = false)
    {
        //Tout d'abord il faut aller chercher l'utilisateur dans la table des utilisateurs
        //Il aura toutes les informations dont on a besoin dans cette table
        //Ainsi que son nom qui peut être identique dans le IDP
        //
        //Attention le nom de compte est oblitatoire
        var retourUserLicence = _LicenceAuthentification.GetUserByCompteLogin(nomCompte, login);
        // A failed local lookup, not only an error, sends the search on to the account's external
        // provider.
        if (retourUserLicence.TryGetRetour(out var userLicence) == false)
        {
            //Si l'utilisateur n'existe pas dans le repository alors on le cherche dans le IDProvider
            if (_LicenceAuthentification.GetCompteByNom(nomCompte).TryGetRetour(out var compte) == false)
            {
                // If the account cannot be found, the original "user not found" result is
                // returned, not the account error.
                return retourUserLicence.ToRetour<InfoUserLicenceDTO>();
            }

            // MySoft accounts keep their users only in the licence store, so there is nothing
            // further to ask and the local failure stands.
            if (compte!.ConfigurationIdentityProvider.Type ==
                MyIdentityProvider.Abstraction.MyEnum.EnumIdentityProviderType.Aucun)
            {
                return retourUserLicence.ToRetour<InfoUserLicenceDTO>();
            }

            var retourServiceIdentityProviderClient =
                this.GetServiceIdentityProviderClient(compte!.NomCompte);
            if (retourServiceIdentityProviderClient.TryGetRetour(out var serviceIdentityProviderClient) ==
                false)
            {
                return retourServiceIdentityProviderClient.ToRetour<InfoUserLicenceDTO>();
            }

            // When the provider lookup fails, the local lookup's result is returned so callers see
            // the same error as for a missing local user.
            if (serviceIdentityProviderClient!.GetInfoUtilisateurByLogin(login!,
                    isChargementIdPHorsCacheAutorise).TryGetRetour(out var userInfo) == false)
            {
                return retourUserLicence.ToRetour<InfoUserLicenceDTO>();
            }

            // Id -1 marks a user known only to the provider, with no licence row; it is never a
            // project creator or locked, and is always flagged as AD.
            return new InfoUserLicenceDTO(-1, userInfo.Nom, userInfo.Prenom, false,
                true, userInfo.Sid, userInfo.Login, userInfo.Email, userInfo.IsActif, false);
        }

        return new InfoUserLicenceDTO(userLicence.Id, userLicence.Nom, userLicence.Prenom,
            userLicence.IsProjectCreator, userLicence.IsAD, userLicence.Sid,
            userLicence.Login, userLicence.Email, userLicence.IsActive, userLicence.IsLocked);
    }

    /// <summary>
    /// Retourne les infos d'un compte (light) Compte du server Websocket
    /// </summary>
    /// <param name="idCompte"></param>
    /// <returns></returns>
    public RetourAvecErreur<InfoCompteDTO?> GetCompteLightById(int idCompte)
    {
        try
        {
            // A missing account and a store failure both come back as "account not found", without
            // telling the two apart.
            if (_LicenceAuthentification.GetCompteLightById(idCompte).TryGetRetour(out var compte) ==
                false)
            {
                return new
                    RetourAvecErreur<InfoCompteDTO?>(Traduction.rs_LeComptePasRetrouve, null);
            }

            return compte!.ToInfoCompteDTO();
        }
        catch (Exception exception)
        {
            // Exceptions are logged and turned into a failed result, so callers only ever get a
            // return value and never a thrown error.
            Journal.EcrireException(exception);
            return new RetourAvecErreur<InfoCompteDTO?>(exception);
        }
    }

    /// <summary>
    /// Cette méthode permet de retourner le compte via le nom
    /// </summary>
    /// <param name="nomCompte"></param>
    /// <returns></returns>
    public RetourAvecErreur<InfoCompteDTO> GetCompteByName(string nomCompte)
    {
        try
        {
            if (_LicenceAuthentification.GetCompteByNom(nomCompte).TryGetRetour(out var compte) ==
                false)
            {
                return new RetourAvecErreur<InfoCompteDTO>(Traduction.rs_PasDeCompte, null);
            }

            return compte!.ToInfoCompteDTO();
        }
        catch (Exception exception)
        {
            Journal.EcrireException(exception);
            return new RetourAvecErreur<InfoCompteDTO>(exception);
        }
    }

    /// <summary>
    /// Cette méthode  permet de retourner un user par son identifiant
    /// </summary>
    /// <returns></returns>
    public RetourAvecErreur<UserLicenceDTO> GetUserById(int id)
    {
        var retourUserLicence = _LicenceAuthentification.GetUserById(id);
        // Only a store failure is passed on here; a successful call with no user is handled just
        // below.
        if (retourUserLicence.IsOperationReussie == false)
        {
            return new RetourAvecErreur<UserLicenceDTO>(retourUserLicence);
        }

        // The store can report success with a null user, and that case becomes an explicit "user
        // does not exist" error.
        if (retourUserLicence.Retour is null)
        {
            return new RetourAvecErreur<UserLicenceDTO>(Traduction.rs_UtilisateurInexistant, null);
        }

        return retourUserLicence;
    }

    /// <summary>
    /// Cette méthode  permet de retourner un user par son sid
    /// </summary>
    /// <param name="sid"></param>
    /// <returns></returns>
    public RetourAvecErreur<UserLicenceDTO> GetUserBySid(string sid)
    {
        var retour = _LicenceAuthentification.GetUserBySid(sid);
        if (retour.TryGetRetour(out var utilisateur) == false)
        {
            return retour.ToRetour<UserLicenceDTO>();
        }

        // As with GetUserById, success without a user is turned into a failure, so callers never
        // receive a null user.
        if (utilisateur is null)
        {
            return new RetourAvecErreur<UserLicenceDTO>(Traduction.rs_UtilisateurInexistant, null);
        }

        return utilisateur;
    }

    /// <summary>
    /// Cette méthode permet de savoir si l'on est autoriser de se connecter depuis une iframe ou
    /// en direct
    /// </summary>
    /// <returns></returns>
    public RetourAvecErreur<bool> GetIsAutoriserIframeCenter()
    {
        // The answer comes straight from the licence store, with no per-account rule applied here.
        return _LicenceAuthentification.GetIsAutoriserIframeCenter();
    }
}
