/*
 * Serves two project-scoped HTTP endpoints by sending MediatR requests through the injected
 * ISender and turning their outcomes into typed results. Both methods follow the same guard order:
 * reject a blank project id with 400, send CheckProjectQuery, return a problem result if that
 * check failed, and return 404 if the check returns false. The main query is sent only after these
 * guards pass. Apart from its injected dependencies, the service keeps no state between calls.
 */
using System.Security.Claims;
using Extension.API.DTO;
using Extension.Event.MediatR.Extensions.Checks;
using Extension.Event.MediatR.Extensions.Requests;
using FluentValidation;
using MediatR;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.HttpResults;
using Microsoft.Extensions.Logging;
using MyException.FW.Classe;
using static Extension.API.ApiHelpers;

namespace Extension.API.Controllers
{
    public class ExtensionsEndpointsService
    {
        #region Props

        private readonly ILogger<ExtensionsEndpointsService> _logger;
        private readonly ISender _mediator;
        private readonly IValidator<ProjectFilterDto> _projectFilterValidator;

        #endregion

        #region Ctors
        public ExtensionsEndpointsService(
                            ISender mediator,
                            IValidator<ProjectFilterDto> projectFilterValidator,
                            ILogger<ExtensionsEndpointsService> logger)
        {
            _mediator = mediator;
            _logger = logger;
        }
        #endregion

        #region GetExtensions
        public async Task<Results<Ok<IEnumerable<ExtensionDto>>,
                                        BadRequest<string>,
                                        NotFound<string>,
                                        ProblemHttpResult>>
                GetExtensionsAsync(string idProject,
                                        CancellationToken cancellationToken)
        {
            _logger.LogInformation(TYPE_TRACE, TYPEM_API_EXTENSION);

            if (string.IsNullOrWhiteSpace(idProject))
                return TypedResults.BadRequest(ERREUR_PARAMS);

            var resultCheck = await _mediator.Send(
                    new CheckProjectQuery(idProject),
                    cancellationToken);

            // TryGetRetour unwraps the check result. When it returns false, the check itself
            // failed, and the error message and detail are joined with " - " into a problem
            // response.
            if (!RetourAvecErreurHelper.TryGetRetour(resultCheck, out var enabledProject))
                return TypedResults.Problem(resultCheck.MessageErreur + " - "
                                    + resultCheck.DetailErreur);

            // A successful check that returns false yields 404 with the requested id, so the
            // extension list is never queried.
            if (!enabledProject)
                return TypedResults.NotFound("ID :" + idProject);

            var query = new ListExtensionsQuery(idProject);
            var result = await _mediator.Send(
                                 query,
                                 cancellationToken);


            // A failed list query becomes a problem response using the same message and detail
            // joining as the check.
            if (!result.IsOperationReussie)
                return TypedResults.Problem(result.MessageErreur + " - "
                                    + result.DetailErreur);

            IEnumerable<ExtensionDto>? listeExtensions = null;

            // When Retour is null, the endpoint still answers 200, but with a null body rather
            // than an empty list. Mapping through Select is deferred until the result is
            // serialized.
            if (result.Retour != null)
                listeExtensions = result.Retour.Extensions
                            .Select(x => x.AsExtensionDto());

            return TypedResults.Ok(listeExtensions);
        }

        #endregion

        #region GetAuthorizations
        public async Task<Results<Ok<List<string>>,
                                BadRequest<string>,
                                NotFound<string>,
                                ProblemHttpResult>>
                GetAuthorizations(HttpContext context,
                                    string idProject,
                                    CancellationToken cancellationToken)
        {
            _logger.LogInformation(TYPE_TRACE, TYPEM_AUTH);

            if (string.IsNullOrWhiteSpace(idProject))
                return TypedResults.BadRequest(ERREUR_PARAMS);

            var resultCheck = await _mediator.Send(
                    new CheckProjectQuery(idProject),
                    cancellationToken);

            if (!RetourAvecErreurHelper.TryGetRetour(resultCheck, out var enabledProject))
                return TypedResults.Problem(resultCheck.MessageErreur + " - "
                                    + resultCheck.DetailErreur);

            if (!enabledProject)
                return TypedResults.NotFound("ID :" + idProject);

            // The caller's id comes from the NameIdentifier claim. If the claim is missing, the
            // endpoint answers 404 rather than an authentication error.
            var currentUserId = context.User.FindFirst(ClaimTypes.NameIdentifier)?.Value;

            if (currentUserId == null)
                return TypedResults.NotFound("ClaimTypes.NameIdentifier is null");

            var query = new AuthorizationsQuery(idProject, currentUserId);
            var list = await _mediator.Send(
                                 query,
                                 cancellationToken);

            // Only the Email of each returned entry is kept, in the order the handler returned
            // them.
            return TypedResults.Ok(list.Select(x => x.Email).ToList());
        }

        #endregion
    }
}
