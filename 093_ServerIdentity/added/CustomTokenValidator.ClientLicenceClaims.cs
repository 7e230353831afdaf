// The extension repository that CustomTokenValidator reads is the licence store, which holds the extensions by client.
global using IExtensionRepository = MyIdentity.Server.ServicePersistanceLicence.IPersistanceLicenceSimple;
using System.Security.Claims;
using Duende.IdentityServer.Validation;
using MyIdentity.Server.ServicePersistanceLicence;
using Newtonsoft.Json;

/// <summary>
/// The other half of CustomTokenValidator: a token request takes, as licence claims of its client, the licences of the
/// extensions active inside for that client (the claim that the Center's controllers read).
/// </summary>
internal sealed partial class CustomTokenValidator
{
    public static readonly string ClaimsLicences = $"{ClaimTypes.Role}/{nameof(ClaimsLicences)}";

    public Task ValidateAsync(CustomTokenRequestValidationContext context)
    {
        ValidatedTokenRequest requete = context.Result.ValidatedRequest;
        using IPersistanceLicenceSimple persistanceLicence = FabriquePersistanceLicence.Fabriquer();
        foreach (var licence in GetExtensionLicences(persistanceLicence, requete.ClientId))
        {
            requete.ClientClaims.Add(new Claim(ClaimsLicences, JsonConvert.SerializeObject(licence)));
        }

        return Task.CompletedTask;
    }
}
