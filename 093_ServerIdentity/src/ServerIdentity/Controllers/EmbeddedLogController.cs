/*
 * Exposes endpoints under /embedded/log to callers that satisfy the "embedded.policy"
 * authorization policy: a hello probe, a query that returns a log count for one account and month,
 * and a POST that records one log entry. Both data endpoints create a licence persistence service
 * from FabriquePersistanceLicence and dispose it when the request ends. Each turns a failed
 * RetourAvecErreur into a problem response. GetLog finds the account from a client id (from the
 * query, or else from the token's claim) or from accountId. Log takes client, account, grant type,
 * secret and JWT id from the caller's claims, looks up the project and account for that client,
 * and passes a DTO to EmbeddedHelper.AjouterLog.
 */
using Duende.IdentityServer;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Cors;
using Microsoft.AspNetCore.Mvc;
using MyException.FW.Classe;
using MyException.FW.Helper;
using MyIdentity.BI.Classe;
using MyIdentity.BI.DTO;
using MyIdentity.Server.Embedded.Service;
using MyIdentity.Server.ServicePersistanceLicence;
using ServerIdentity.Helper;
using System.ComponentModel.DataAnnotations;
using System.Security.Claims;

namespace ServerIdentity.Controllers;

[Authorize ("embedded.policy")]
[ApiController]
public sealed class EmbeddedLogController : ControllerBase
{
    public EmbeddedLogController () { }

    [HttpGet, Route ("/embedded/log/hello/")]
    [EnableCors]
    public ActionResult<string> Hello ()
    {
        return new OkObjectResult ("go fetch the logs / data !");
    }

    /// <summary>
    /// accountId is not required and binds to 0 when absent. Example: no clientId, no accountId and
    /// a token whose client id claim equals the backend client id ends with the 400 below.
    /// </summary>
    [HttpGet, Route ("/embedded/log/")]
    [EnableCors]
    public ActionResult<NombreLog> GetLog (
        [FromQuery] int accountId,
        [FromQuery] string? clientId,
        [FromQuery, Required] int month,
        [FromQuery, Required] int year)
    {
        // Every branch assigns resultat and jumps to etAlors, so the method has a single return at
        // the end of the using scope.
        ActionResult<NombreLog> resultat;
        using IPersistanceLicenceSimple persistanceLicence =
            FabriquePersistanceLicence.Fabriquer ();
        // The claim is consulted only when the query gave no usable clientId.
        if (string.IsNullOrWhiteSpace (clientId))
        {
            // Rechercher le clientId dans le claim
            Claim? claimClientId =
                User.Claims.FirstOrDefault (
                    c => c.Type == Asset.JetonManager.Constantes.CLAIM_CLIENTID);
            // Both tests are null checks. The claim value is adopted unless it equals
            // ConstantesEmbedded.GetClientIdBe() under an ordinal, case-sensitive comparison; in
            // that case clientId stays empty and the account must come from accountId.
            if (claimClientId is not null and { } &&
                                    !string.Equals (claimClientId.Value,
                            ConstantesEmbedded.GetClientIdBe(),
                        StringComparison.Ordinal)
            )
            {
                clientId = claimClientId.Value;
            }
        }

        // With no client id and accountId 0, there is no account to count for.
        if (string.IsNullOrWhiteSpace (clientId) &&
            accountId == 0)
        {
            resultat = (ActionResult<NombreLog>) BadRequest (
                    "Vous devez spécifier un ClientId ou un AccountId");

            // Nous avons fini
            goto etAlors;
        }

        // A client id takes precedence: any accountId from the query is replaced by the one stored
        // for that client.
        if (!string.IsNullOrWhiteSpace (clientId))
        {
            // Retrouver le clientID
            RetourAvecErreur<InfoAccountEmbedded> infoAccount =
                persistanceLicence.GetAccountEmbedded (clientId);

            // Vérifier le résultat de l'appel
            if (!infoAccount.TryGetRetour (out InfoAccountEmbedded? infoAccountResultat))
            {
                // Problem's first argument is the detail, so the service's error message becomes
                // the detail of a default 500 response.
                resultat = (ActionResult<NombreLog>) Problem (
                    infoAccount.MessageErreur,
                    default, default, default, default);

                // Nous avons fini
                goto etAlors;
            }

            accountId = infoAccountResultat.AccountId;
        }

        // Appeler la méthode
        RetourAvecErreur<NombreLog> retour =
            EmbeddedLogService.GetNombreLog (persistanceLicence,
            accountId, month, year);

        // Vérifier le résultat de l'appel
        if (!retour.TryGetRetour (out NombreLog? outValue))
        {
            // Same shape as the lookup failure: the count service's message becomes the detail of
            // a 500 problem response.
            resultat = (ActionResult<NombreLog>) Problem (
                                retour.MessageErreur,
                                default, default, default, default);

            // Nous avons fini
            goto etAlors;
        }

        // Retourner le résultat
        resultat = outValue;

    etAlors:
        return resultat;
    }

    /// <summary>
    /// Under ApiController, the complex ParametersLog parameter is bound from the request body.
    /// </summary>
    [HttpPost, Route ("/embedded/log/")]
    [EnableCors]
    public ActionResult Log (ParametersLog parameters)
    {
        ActionResult resultat;

        string errorMessage = string.Empty;
        try
        {
            // The caller's error message starts errorMessage. Lookup failures append to it, and on
            // success it is stored in the log entry.
            errorMessage = parameters.ErrorMessage;
            string id = parameters.DashboardName;
            bool isSuccess = parameters.IsSuccess;

            // Only a missing claims collection yields 401. Missing individual claims just leave
            // the matching value empty.
            if (User?.Claims is null)
            {
                resultat = new UnauthorizedResult ();

                // Nous avons fini
                return resultat;
            }

            // Récupérer l'identifiant du client et de projet
            string clientId = string.Empty;
            string accountName = string.Empty;
            string grantType = string.Empty;
            bool isResourceOwnerPassword = false;

            // Récupérer toutes les informations
            Claim? clientIdClaim =
                User.Claims.FirstOrDefault (
                    c => c.Type == $"{Asset.JetonManager.Constantes.CLAIM_CLIENTID}");
            Claim? accountClaim =
                User.Claims.FirstOrDefault (
                    c => c.Type == $"{Constants.ClaimTypes.AccountName}");
            Claim? grantTypeClaim =
                User.Claims.FirstOrDefault (
                    c => c.Type == $"{Constants.ClaimTypes.GrantType}");

            // récupérer la valeur de chacun des claims
            if (clientIdClaim != null)
            {
                clientId = clientIdClaim.Value;
            }

            if (accountClaim != null)
            {
                accountName = accountClaim.Value;
            }

            if (grantTypeClaim != null)
            {
                grantType = grantTypeClaim.Value;
            }

            // isResourceOwnerPassword becomes true when the grant type equals either constant,
            // ignoring case. An empty or missing grant type leaves it false.
            if (!string.IsNullOrEmpty (grantType))
            {
                if (grantType.Equals (GrantType.ResourceOwnerPassword,
                        StringComparison.OrdinalIgnoreCase) ||
                    grantType.Equals (GrantType.Password, StringComparison.OrdinalIgnoreCase)
                )
                {
                    isResourceOwnerPassword = true;
                }
            }

            // The client secret and JWT id claims are optional. Each defaults to an empty string
            // and is written as-is into the log entry.
            Claim? claimClientSecret =
                User.Claims.FirstOrDefault (c => c.Type == Asset.JetonManager.Constantes
                                                        .CLAIM_CLIENT_SECRET);
            Claim? claimJwt = User.Claims.FirstOrDefault (c => c.Type ==
                                                            Constants.ClaimTypes.JwtId);

            // Lire les claims
            string clientSecret = string.Empty;
            if (claimClientSecret != null)
            {
                clientSecret = claimClientSecret.Value;
            }

            string jwt = string.Empty;
            if (claimJwt != null)
            {
                jwt = claimJwt.Value;
            }

            // Instancier le service de persistance des licences
            using IPersistanceLicenceSimple persistanceLicence =
                FabriquePersistanceLicence.Fabriquer ();

            // Récupérer le client
            RetourAvecErreur<InfoProjetEmbedded> infoProjet =
                persistanceLicence.GetProjetEmbedded (clientId);
            // The project lookup runs even when clientId is empty, because no claim was found.
            if (!infoProjet.IsOperationReussie)
            {
                // Example: "timeout" becomes "timeout", a newline, the message, a newline, then
                // the detail. The whole text is sent as both title and detail.
                errorMessage += Environment.NewLine + infoProjet.MessageErreur;
                errorMessage += Environment.NewLine + infoProjet.DetailErreur;

                // Retourner le résultat
                resultat = Problem (title: errorMessage, statusCode: 500,
                    detail: errorMessage);

                // Nous avons terminé
                goto etAlors;
            }

            // Acquérir le nom du projet
            string projectName = infoProjet.Retour.Nom;

            // Acquérir les infos du compte associé
            RetourAvecErreur<InfoAccountEmbedded> infoAccount =
                persistanceLicence.GetAccountEmbedded (clientId);
            if (!infoAccount.IsOperationReussie)
            {
                errorMessage += Environment.NewLine + infoAccount.MessageErreur;
                errorMessage += Environment.NewLine + infoAccount.DetailErreur;

                // Retourner le résultat
                resultat = Problem (title: errorMessage, statusCode: 500,
                    detail: errorMessage);

                // Nous avons terminé
                goto etAlors;
            }

            // Acquérir les valeurs
            string accountNameEmbedded = infoAccount.Retour.AccountName;
            // The account id and name written to the log come from the stored account for
            // clientId, not from the token.
            int accountId = infoAccount.Retour.AccountId;

            // Journaliser l'appel
            EmbeddedLogDTO dto =
                new (DateTime.Now, accountId, accountNameEmbedded, clientId, projectName,
                accountName, id, clientSecret, jwt,
                isResourceOwnerPassword, isSuccess, errorMessage, false);
            // The entry is stamped with local server time from DateTime.Now.
            EmbeddedHelper.AjouterLog (dto);

            // Retourner le résultat
            resultat = new OkResult ();
        }
        catch (Exception e)
        {
            // Any exception in the try block, including one from the lookups or AjouterLog,
            // becomes a 500 problem whose title and detail are both ExceptionHelper.GetMessage(e,
            // true).
            resultat = Problem (title: ExceptionHelper.GetMessage (e, true),
                statusCode: 500,
                detail: ExceptionHelper.GetMessage (e, true));

            // On termine
            goto etAlors;
        }

    // Jumping here from inside the try leaves the using scope, so the persistence service is
    // disposed before the return.
    etAlors:
        return resultat;
    }
}
