/*
 * Builds the claims and the active status that the identity server gets for a signed-in user,
 * based on licences from the user repository. GetProfileDataAsync resolves the subject to a user
 * and looks up licences. When there is no licence, it counts the remaining evaluation days. For an
 * excluded context with an empty licence list, it adds a placeholder licence before issuing the
 * claims. IsActiveAsync repeats the same lookup to decide whether the user is active, and falls
 * back to the evaluation date only when the lookup itself failed.
 */
using Duende.IdentityServer.Models;
using Duende.IdentityServer.Services;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Http;
using MyException.FW.Classe;
using MyException.FW.Interface;
using MyIdentity.BI.BI.Classe;
using MyIdentity.BI.DTO;
using MyIdentity.BI.Interface;
using MyIdentity.BI.MyEnum;
using MyKernel.BI.BI.Classe;
using ServerIdentity.CustomUsers;
using System.Diagnostics.CodeAnalysis;
using System.Security.Claims;

internal sealed partial class LicenceProfileService : IProfileService
{

    private readonly IUserRepository _userRepository;
    private readonly IHttpContextAccessor _httpContextAccessor;
    /// <summary>
    /// Keeps the repository and HTTP context accessor that both profile methods use.
    /// </summary>
    public LicenceProfileService(IUserRepository userRepository, IConfiguration config
        , IHttpContextAccessor httpContextAccessor
        ) :
    base()
    {
        _userRepository = userRepository;
        _httpContextAccessor = httpContextAccessor;

    }

    public Task GetProfileDataAsync(ProfileDataRequestContext context)
    {
        // If the subject does not resolve to a user, no claims are issued.
        RetourAvecErreur<UserLicenceDTO> retUser = GetSubject(context.Subject);
        if (!retUser.TryGetRetour(out UserLicenceDTO user))
        {
            return Task.CompletedTask;
        }
        // Stays 0 when a licence exists or the user has no evaluation end date.
        int PeriodEvaluationDays = 0;

        (List<IAuthLicencePermissions>? lstLicences, bool isOperationReussie, _, _) = _userRepository.GetLicenceCenterByUserId(user.Id.ToString());

        // True only when the lookup succeeded and returned at least one licence. An empty list
        // counts as unlicensed.
        var HasLicence = isOperationReussie && (lstLicences?.Any() == true);

        if (!HasLicence)
        {

            DateTime? dtFin = user.EndEvaluationDate;
            var dtRef = DateTime.Now;
            // Days truncates toward zero. An end date 10.5 days ahead gives 10. One 2.5 days past
            // gives -2, so the claim can be negative.
            var delai = (dtFin is null) ? null : dtFin - dtRef;
            if (delai is not null)
            {
                TimeSpan journee = (TimeSpan)delai;
                PeriodEvaluationDays = journee.Days;
            }
        }

        // This also covers a failed lookup that returned null, so excluded contexts still get a
        // licence.
        if((lstLicences is null || !lstLicences.Any()) )
        {
            if (IsExcluded(context))
            {
                // Creates the list when the repository returned null, so the placeholder can be
                // added.
                lstLicences ??= new List<IAuthLicencePermissions>();
                lstLicences.Add(new AuthLicenceToken(idLicence: "Excluded" , dateActivation: default , dateDebutOffline: default
                    , type: EnumLicence.AUCUN , inside: EnumInside.LocalNetwork , cleEditeurInside: string.Empty , nomEditeurInside: string.Empty
                    , etatLicence: EnumErreurLicenceLocatives.Reussie ));
                HasLicence = true;
            }

        }


        // The claim types for the IdCompte, IsAD, Id, HasLicence and PeriodEvaluationDays claims
        // are the member or variable names taken through nameof.
        List<Claim> claims = new List<Claim>
        {
            new Claim("name", user.Prenom + " " + user.Nom),
            new Claim("username", user.Login),
            new Claim(nameof(user.IdCompte), user.IdCompte.ToString()),
            new(nameof(user.IsAD), user.IsAD.ToString()),
            new(nameof(user.Id), user.Id.ToString()),
            new(nameof(HasLicence), HasLicence.ToString()),
            new(nameof(PeriodEvaluationDays), PeriodEvaluationDays.ToString()),
        };

if (HasLicence)
        {
            // Adds one WLicence claim per licence, holding its Type. The list is non-null here,
            // because HasLicence is only true after a non-empty lookup or after the placeholder
            // was added.
            var lst = lstLicences!.Select((l, i) => new Claim("WLicence", $"{l.Type}"))!;
            claims.AddRange(lst);
        }

        context.IssuedClaims.AddRange(claims);

        return Task.CompletedTask;
    }

    public Task IsActiveAsync(IsActiveContext context)
    {
        var retUser = GetSubject(context.Subject);
        // The user starts inactive, so an unresolved subject stays inactive.
        context.IsActive = false;

        if (retUser.TryGetRetour(out UserLicenceDTO user))
        {
            // si le client est actif
            var retLicence = _userRepository.GetLicenceCenterByUserId(user.Id.ToString());

            // A successful lookup with any licence makes the user active.
            if(retLicence.TryGetRetour(out List<IAuthLicencePermissions> lstLicences) && lstLicences.Any())
            {
                    context.IsActive = true;
            }
            else if(!retLicence.IsOperationReussie && user.EndEvaluationDate > DateTime.Now)
            {
                // Reached only when the lookup failed and the evaluation end date is still in the
                // future. A successful lookup with an empty list, or a null date, ends up
                // inactive.
                context.IsActive = true;
            }
            else
            {
                context.IsActive= false;
            }
        }
        return Task.CompletedTask;
    }
}
