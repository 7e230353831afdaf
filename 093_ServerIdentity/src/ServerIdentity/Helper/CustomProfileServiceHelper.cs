/*
 * Resolves a Graph user identifier to a login and then authenticates that login against the
 * account store. AuthenticateUserAsync picks the account name if none is given and calls
 * LoadUserInfoFromIdPGraph, which reads the account's Graph identity-provider settings, builds a
 * Graph client from them and reads the user's identities. GetSignIdentity picks one
 * issuer-assigned id from those identities by sign-in type. That id is passed to
 * AuthenticateLicenceCenter, which is retried on failure. The private helpers accept an optional
 * Authentification connection and dispose it only when they created it.
 */
using Azure.Identity;
using MyException.FW.Classe;
using GalroVik.FW.Cryptage;
using GalroVik.FW.Helper;
using GalroVik.FW.Helper.Retry;
using MyKernel.BI.Classe;
using MyIdentity.BI.DTO;
using MyIdentity.BI.MyEditeur.MyEnum;
using MyIdentity.BI.MyEnum;
using MyIdentity.Server;
using MyIdentityProvider.Abstraction.Interface;
using MyTranslation.FW;
using Microsoft.Graph;
using Microsoft.Graph.Models;
using ServerIdentity.CustomUsers;

namespace ServerIdentity.Helper;

/// <summary>
/// Helper pour le profile service personnalisé
/// </summary>
public static class CustomProfileServiceHelper
{

    #region Methods

    /// <summary>
    /// Charger les informations de l'utilisateur depuis l'IdP Graph
    /// </summary>
    /// <param name="nomCompte">Nom du compte</param>
    /// <param name="identifiantUtilisateur">Identifiant de l'utilisateur</param>
    /// <returns>Email ou login retourné par Graph</returns>
    public static async Task<RetourAvecErreur<string>> LoadUserInfoFromIdPGraph(string nomCompte, string identifiantUtilisateur)
    {
        try
        {
            // Récupérer la configuration Graph
            RetourAvecErreur<IConfigurationIdentityProviderGraph> retour = GetConfigIdPFromName(nomCompte, null);
            IConfigurationIdentityProviderGraph? configParametres;
            // A failed configuration lookup is passed on as a string result and keeps its original
            // error.
            if (!retour.TryGetRetour(out configParametres)) return retour.ToRetour<string>();

            using GraphServiceClient graphClient = GetGraphHelper(configParametres);

            // Appel Graph API
            Logger.Log.Verbose("LoadUserInfoFromIdPGraph - Request user '{0}'", identifiantUtilisateur);
            try
            {
                // Only a failure inside the Graph call is logged and turned into the generic "user
                // not found" result below. Any other exception reaches the outer catch and is
                // returned as the exception itself.
                User? userGraph = await graphClient.Users[identifiantUtilisateur].GetAsync(options =>
                {
                    // The select limits the response to these three properties. Identities is the
                    // only one read below.
                    options.QueryParameters.Select = new[] { "id", "displayName", "identities" };
                });

                // A missing user, a null identities list and an empty one all give the same "not
                // found" message.
                if(userGraph?.Identities?.Any() != true)
                    return new RetourAvecErreur<string>(string.Format(Traduction.rs_UtilisateurPortantIdentifiantXNonRetrouved, identifiantUtilisateur), null);

                // Extraire l'email des identities
                RetourAvecErreur<(string signInType, string issuerAssignedId)> retourIdentities = GetSignIdentity(userGraph.Identities);
                if (retourIdentities.TryGetRetour(out (string signInType, string issuerAssignedId) signInType))
                    return signInType.issuerAssignedId;
                else
                    return new RetourAvecErreur<string>(string.Format(Traduction.rs_UtilisateurPortantIdentifiantXNonRetrouved, identifiantUtilisateur), null);

            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
            }

            // Reached only after the inner catch has logged a Graph failure.
            return new RetourAvecErreur<string>(string.Format(Traduction.rs_UtilisateurPortantIdentifiantXNonRetrouved, identifiantUtilisateur), null);

        }
        catch (Exception ex)
        {

            return new RetourAvecErreur<string>(ex);
        }

    }

    /// <summary>
    /// Authentifier l'utilisateur à partir de son identifiant dans l'IdP Graph
    /// </summary>
    /// <param name="identifiantUtilisateur">Identifiant de l'utilisateur</param>
    /// <param name="nomCompte">Nom du compte</param>
    /// <returns>Utilisateur authentifié</returns>
    internal static async Task<RetourAvecErreur<AuthUserDTO>> AuthenticateUserAsync(string identifiantUtilisateur, string? nomCompte)
    {
        // With no account name given, a temporary connection resolves it. The using declaration
        // disposes that connection at the end of this if block, before the Graph call.
        if (string.IsNullOrWhiteSpace(nomCompte))
        {
            using Authentification dbSecurity = UserRepository.CreateAuthentication();
            RetourAvecErreur<string> retourAvecErreurCompte = GetNomCompte(dbSecurity);
            if (!retourAvecErreurCompte.TryGetRetour(out nomCompte))
                return retourAvecErreurCompte.ToRetour<AuthUserDTO>();
            if (string.IsNullOrWhiteSpace(nomCompte))
                return new RetourAvecErreur<AuthUserDTO>(Traduction.rs_LeComptePasRetrouve, null);
        }

        RetourAvecErreur<string> retourLogin = await LoadUserInfoFromIdPGraph(nomCompte, identifiantUtilisateur);
        if (!retourLogin.TryGetRetour(out string? login))
            return retourLogin.ToRetour<AuthUserDTO>();

        // Each retry calls AuthenticateLicenceCenter with a null connection, so every attempt
        // opens and disposes its own.
        return RetryHelper.RetryRetourAvecErreur(() => AuthenticateLicenceCenter(login, nomCompte, null), EnumModeRetry.Exponentiel);
    }

    #endregion Methods


    #region Private Method

    /// <summary>
    /// The stored client secret is decrypted with MyDES, passing the client id as the second
    /// argument, before it is given to the client-secret credential.
    /// </summary>
    private static GraphServiceClient GetGraphHelper(IConfigurationIdentityProviderGraph config)
    {
        // Client secret flow
        var clientSecretCredential = new ClientSecretCredential(
            config.TenantId,
            config.ClientId,
            MyDES.DeCrypter(config.ClientSecret, config.ClientId));
       
        // The second argument is the scope list. It holds one looked-up entry.
        return new GraphServiceClient(clientSecretCredential, [StringLookup.ResolveString(722780795)]);
    }

    internal static RetourAvecErreur<AuthUserDTO> AuthenticateLicenceCenter(string loginEmail, string? nomCompte, Authentification? dbSecurity)
    {
        // Ownership flag: the connection is disposed in finally only when this method created it.
        // A connection supplied by the caller stays open for the caller.
        bool isInitDatabase = dbSecurity == null;
        try
        {
            dbSecurity ??= UserRepository.CreateAuthentication();
            if (string.IsNullOrWhiteSpace(nomCompte))
            {
                // The method's own connection is passed on, so GetNomCompte neither opens nor
                // disposes another one.
                RetourAvecErreur<string> retourAvecErreurCompte = GetNomCompte(dbSecurity);
                if (!retourAvecErreurCompte.TryGetRetour(out nomCompte))
                    return retourAvecErreurCompte.ToRetour<AuthUserDTO>();
            }
            // The Authentifier call below reads the account, login and encrypted password back
            // from this object rather than from the parameters.
            var authentificationLicenceCenter = new AuthentificationLicenceCenter(nomCompte, loginEmail);

            Jeton jeton = new Jeton(produit: EnumProduit.GlobalAuthentification);
            RetourAvecErreur<Tuple<EnumErreurLicence, AuthUserDTO?>> retour = dbSecurity.Authentifier(authentificationLicenceCenter.Compte, authentificationLicenceCenter.Login, authentificationLicenceCenter.MotDePasseCrypted, false, jeton, false, false, false, true);
            // When the call fails without a result, the error code falls back to
            // Exception so that translation always has a value.
            if (!retour.TryGetRetour(out Tuple<EnumErreurLicence, AuthUserDTO?>? authentification))
                return new RetourAvecErreur<AuthUserDTO>(MyKernel.BI.Service.Authentification.ServiceAuthentificationClient.TraduireErreur(retour.Retour?.Item1 ?? EnumErreurLicence.Exception, retour.MessageErreur, login: authentificationLicenceCenter.Login, serveur: string.Empty, compte: authentificationLicenceCenter.Compte));

            // On success only the user DTO in Item2 is passed back. It goes through the same
            // implicit conversion used elsewhere in the file for plain values.
            return authentification.Item2;
        }
        finally
        {
            if (isInitDatabase)
                dbSecurity?.Dispose();
        }
    }


    /// <summary>
    /// Fails when the account lookup fails, or when the account's provider configuration is not the
    /// Graph kind or IsValide returns false.
    /// </summary>
    private static RetourAvecErreur<IConfigurationIdentityProviderGraph> GetConfigIdPFromName(string nomCompte, Authentification? dbSecurity)
    {
        bool isInitDatabase = dbSecurity == null;
        try
        {
            dbSecurity ??= UserRepository.CreateAuthentication();
            RetourAvecErreur<InfoCompteDTO> retourCompteInfo = dbSecurity.GetCompteByName(nomCompte);
            if (!retourCompteInfo.TryGetRetour(out InfoCompteDTO compteInfo))
                return retourCompteInfo.ToRetour<IConfigurationIdentityProviderGraph>();

            IConfigurationIdentityProviderGraph? config = compteInfo.ConfigurationIdentityProvider as IConfigurationIdentityProviderGraph;
            if (config == null || !config.IsValide())
                return new RetourAvecErreur<IConfigurationIdentityProviderGraph>(StringLookup.ResolveString(722780942), null);

            return new RetourAvecErreur<IConfigurationIdentityProviderGraph>(config, true, null);
        }
        finally
        {
            if (isInitDatabase)
                dbSecurity?.Dispose();
        }

    }

    /// <summary>
    /// Yields a name only for a single-account store. In a multi-account store no account can be
    /// chosen, so an error is returned. A successful lookup that gives a blank name is also turned
    /// into an error.
    /// </summary>
    private static RetourAvecErreur<string> GetNomCompte(Authentification? dbSecurity)
    {
        bool isInitDatabase = dbSecurity == null;
        try
        {
            dbSecurity ??= UserRepository.CreateAuthentication();
            RetourAvecErreur<bool> retourMultiCompte = dbSecurity.IsMultiCompte();
            if (!retourMultiCompte.TryGetRetour(out bool isMultiCompte))
                return retourMultiCompte.ToRetour<string>();

            if (isMultiCompte)
                return new RetourAvecErreur<string>(null, false, StringLookup.ResolveString(722781684));

            RetourAvecErreur<string> retourNomCompte = dbSecurity.GetNomCompte();
            if (!retourNomCompte.TryGetRetour(out string? nomCompte))
                return retourNomCompte;

            if (string.IsNullOrWhiteSpace(nomCompte))
                return new RetourAvecErreur<string>(null, false, Traduction.rs_LeComptePasRetrouve);

            return nomCompte;
        }
        finally
        {
            if (isInitDatabase)
                dbSecurity?.Dispose();
        }
    }

    /// <summary>
    /// The priority order is Email, then UserPrincipalName, then AzureAdSignInName. For example,
    /// identities with an unknown type and a UserPrincipalName type but no Email give the
    /// UserPrincipalName identity's id. The signInType returned is the looked-up name for the kind,
    /// not Graph's own casing.
    /// </summary>
    private static RetourAvecErreur<(string signInType, string issuerAssignedId)> GetSignIdentity(IList<ObjectIdentity>? identities)
    {
        RetourAvecErreur<IList<(SignInKind kind, string? issuerAssignedId)>> retourIdentities = GetIdentities(identities);
        // GetIdentities fails only when identities is null, so this branch covers the null list.
        if (!retourIdentities.TryGetRetour(out IList<(SignInKind kind, string? issuerAssignedId)>? identitiesValides))
            return new RetourAvecErreur<(string signInType, string issuerAssignedId)>(Traduction.rs_AucuneIdentiteValidePourUtilisateur);

        if (!identitiesValides.Any())
        {
            // When no sign-in type is recognised, the first identity with a non-blank issuer id is
            // used, with its raw SignInType (empty if null).
            ObjectIdentity? identityConnexion = identities?.FirstOrDefault(identity => !string.IsNullOrWhiteSpace(identity.IssuerAssignedId));
            if (identityConnexion != null)
                return new RetourAvecErreur<(string signInType, string issuerAssignedId)>((identityConnexion.SignInType ?? string.Empty, identityConnexion.IssuerAssignedId ?? string.Empty), true, null);

            return new RetourAvecErreur<(string signInType, string issuerAssignedId)>(Traduction.rs_AucuneIdentiteValidePourUtilisateur);
        }

        if (identitiesValides.Any(identify => identify.kind == SignInKind.Email))
        {
            return new RetourAvecErreur<(string signInType, string issuerAssignedId)>((StringLookup.ResolveString(722780822), identitiesValides.FirstOrDefault(identify => identify.kind == SignInKind.Email).issuerAssignedId!), true, null);
        }
        else if (identitiesValides.Any(identify => identify.kind == SignInKind.UserPrincipalName))
        {
            return new RetourAvecErreur<(string signInType, string issuerAssignedId)>((StringLookup.ResolveString(722780837), identitiesValides.FirstOrDefault(identify => identify.kind == SignInKind.UserPrincipalName).issuerAssignedId!), true, null);
        }
        else if (identitiesValides.Any(identify => identify.kind == SignInKind.AzureAdSignInName))
        {
            return new RetourAvecErreur<(string signInType, string issuerAssignedId)>((StringLookup.ResolveString(722780852), identitiesValides.FirstOrDefault(identify => identify.kind == SignInKind.AzureAdSignInName).issuerAssignedId!), true, null);
        }
        else
        {
            return new RetourAvecErreur<(string signInType, string issuerAssignedId)>(Traduction.rs_AucuneIdentiteValidePourUtilisateur);
        }
    }

    /// <summary>
    /// Keeps the recognised identities in their original order, pairing each with its kind. The
    /// result is an empty list, not an error, when none are recognised.
    /// </summary>
    private static RetourAvecErreur<IList<(SignInKind kind, string? issuerAssignedId)>> GetIdentities(IList<ObjectIdentity>? identities)
    {
        if (identities == null)
            return new RetourAvecErreur<IList<(SignInKind kind, string? issuerAssignedId)>>(Traduction.rs_AucuneIdentiteValidePourUtilisateur, null);

        IList<(SignInKind kind, string? issuerAssignedId)> identitiesValides = identities
            .Select(identity => (kind: identity.SignInType.TryGetAuthenticationLogin(), issuerAssignedId: identity.IssuerAssignedId))
            .Where(identity => identity.kind.TryGetRetour(out _))
            .Select(identity => (kind: identity.kind.Retour, identity.issuerAssignedId))
            .ToList();
        return new RetourAvecErreur<IList<(SignInKind kind, string? issuerAssignedId)>>(identitiesValides, true, null);
    }

    /// <summary>
    /// Compares the input with three looked-up names, ordinal and ignoring case. Null or any other
    /// value gives an error that embeds the input between two looked-up fragments.
    /// </summary>
    private static RetourAvecErreur<SignInKind> TryGetAuthenticationLogin(this string? input)
    {
        if (string.Equals(input, StringLookup.ResolveString(722780822), StringComparison.OrdinalIgnoreCase))
            return SignInKind.Email;
        else if (string.Equals(input, StringLookup.ResolveString(722780837), StringComparison.OrdinalIgnoreCase))
            return SignInKind.UserPrincipalName;
        else if (string.Equals(input, StringLookup.ResolveString(722780852), StringComparison.OrdinalIgnoreCase))
            return SignInKind.AzureAdSignInName;
        else
            return new RetourAvecErreur<SignInKind>(StringLookup.ResolveString(722780892) + input + StringLookup.ResolveString(722780902), null);
    }

    /// <summary>
    /// The member order plays no part in the choice; the if chain in GetSignIdentity sets the
    /// priority.
    /// </summary>
    private enum SignInKind
    {
        Email,
        UserPrincipalName,
        AzureAdSignInName
    }

    #endregion Private Method
}
