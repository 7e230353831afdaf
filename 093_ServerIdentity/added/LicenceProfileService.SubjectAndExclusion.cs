using Duende.IdentityServer.Extensions;
using Duende.IdentityServer.Models;
using MyException.FW.Classe;
using MyIdentity.BI.Classe;
using MyIdentity.BI.DTO;
using System.Security.Claims;

/// <summary>The other half of LicenceProfileService: the user of a token's subject, and the requests that take no Center licence.</summary>
internal sealed partial class LicenceProfileService
{
    private RetourAvecErreur<UserLicenceDTO> GetSubject(ClaimsPrincipal subject) => _userRepository.FindBySubjectId(subject.GetSubjectId(), false);

    /// <summary>The embedded dashboards' back end shows its dashboards to users under its account's embedded access.</summary>
    private static bool IsExcluded(ProfileDataRequestContext context) => context.Client?.ClientId == ConstantesEmbedded.GetClientIdBe();
}
