/*
 * Checks resource-owner password grants against the license user store. The token request must
 * carry a custom nomCompte field naming the account. The user is looked up in that account first
 * and the credentials are checked next; only when both succeed is a grant issued, with the user's
 * license id as subject and "Local" as provider. Each failure becomes invalid_grant carrying the
 * store's message or a translated one.
 */
using System.Security.Claims;

using Duende.IdentityServer.Models;
using Duende.IdentityServer.Validation;
using IdentityModel;
using MyKernel.BI.Classe;

namespace ServerIdentity.CustomUsers
{
    public sealed class ResourceOwnerPasswordValidator : IResourceOwnerPasswordValidator
    {
        private readonly IUserRepository _userRepository;

        public ResourceOwnerPasswordValidator(IUserRepository userRepository)
        {
            _userRepository = userRepository;
        }

        public Task ValidateAsync(ResourceOwnerPasswordValidationContext context)
        {
            string? nomCompte = context.Request.Raw.Get("nomCompte");

            if (nomCompte == null)
            {
                context.Result = new GrantValidationResult(TokenRequestErrors.InvalidGrant, string.Format(MyTranslation.FW.Traduction.rs_ParametreXAbsentRequete, "nomCompte"));
                return Task.FromResult(context.Result);
            }

            // Doing the lookup before validation gives a distinct message when the login does not
            // exist in the account.
            var user = _userRepository.GetInfoUser(nomCompte, context.UserName!);

            if (user.IsOperationReussie)
            {
                // The final true selects preview mode, in which authentication runs with product
                // Inconnu.
                var retour = _userRepository.ValiderCredentials(nomCompte!, context.UserName!, context.Password!, true);

                if (retour.IsOperationReussie)
                {
                    context.Result = new GrantValidationResult(user.Retour!.IdUtilisateurLicence.ToString(), JwtClaimTypes.AuthenticationMethod, null, "Local", null);
                }
                else
                {
                    context.Result = new GrantValidationResult(TokenRequestErrors.InvalidGrant, retour.MessageErreur);
                }

                return Task.FromResult(context.Result);

            }

            context.Result = new GrantValidationResult(TokenRequestErrors.InvalidGrant, user.MessageErreur);
            return Task.FromResult(context.Result);


        }

    }
}
