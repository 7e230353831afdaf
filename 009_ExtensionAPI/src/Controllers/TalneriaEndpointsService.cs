/*
 * Exposes three operations for the Talneria settings of a project/extension pair: read them,
 * update them and test the connection. Each method first validates the filter with
 * FluentValidation and then sends MediatR requests through ISender. Each RetourAvecErreur outcome
 * is turned into a typed HTTP result. Read and update also confirm that the pair exists before the
 * main request, while the test goes straight to its query.
 */
using Extension.API.DTO;
using Extension.API.Helper;
using Extension.Domain.Commun;
using Extension.Domain.ExtensionTalneria;
using Extension.Event.MediatR.Extensions.Checks;
using Extension.Event.MediatR.ExtensionTalneria.Command;
using Extension.Event.MediatR.ExtensionTalneria.Queries;
using FluentValidation;
using FluentValidation.Results;
using MediatR;
using Microsoft.AspNetCore.Http.HttpResults;
using MyException.FW.Classe;
using MyException.FW.Interface;

namespace Extension.API.Controllers;

public sealed class TalneriaEndpointsService
{
    private readonly ILogger<TalneriaEndpointsService> logger;
    /// <summary>
    /// Used only by SetTalneriaAsync, to validate the submitted URL and basic-auth credentials
    /// before any mediator call.
    /// </summary>
    private readonly TalneriaProprietes.Factory factory;
    private readonly ISender mediator;
    private readonly IValidator<ProjectFilterDto> filterValidator;

    public TalneriaEndpointsService(ISender mediator, IValidator<ProjectFilterDto> projectFilterValidator, ILogger<TalneriaEndpointsService> logger, TalneriaProprietes.Factory TalneriaFactory)
    {
        this.mediator = mediator;
        this.filterValidator = projectFilterValidator;
        this.logger = logger;
        this.factory = TalneriaFactory;
    }

    /// <summary>
    /// Flow: validate the filter, check that the pair exists, run TalneriaQuery, then map the
    /// domain object to the API DTO.
    /// </summary>
    public async Task<Results<Ok<TalneriaProprietesDtoApi>, BadRequest<IDictionary<string, string[]>>, NotFound<string>, ProblemHttpResult>> GetTalneriaAsync(ProjectFilterDto filter, CancellationToken cancellationToken)
    {
        this.logger.LogInformation("{WsCallerCaller}", "GetTalneriaAsync() Called");
        // 1 - Validation request
        ValidationResult validationResult = await this.filterValidator.ValidateAsync(filter, cancellationToken);
        // An invalid filter returns before any mediator call; errors go out as a dictionary of
        // field names to message arrays.
        if (!validationResult.IsValid)
        {
            return TypedResults.BadRequest(validationResult.ToDictionary());
        }
        // 2 - Verification existence du projet = extension
        RetourAvecErreur<bool> checkExtension = await this.mediator.Send(new CheckExtensionQuery(filter.IdProject, filter.IdExtension), cancellationToken);
        // When the helper cannot extract a value, the check itself failed and a Problem response
        // is returned, with the message and detail joined by " - ".
        if (!RetourAvecErreurHelper.TryGetRetour(checkExtension, out bool testCheck))
        {
            return TypedResults.Problem(checkExtension.MessageErreur + " - " + checkExtension.DetailErreur);
        }
        // The check ran but answered false, so the pair is reported as not found rather than as a
        // server problem.
        if (!testCheck)
        {
            return TypedResults.NotFound($"Le triplé Projet = {filter.IdProject} - Extension = {filter.IdExtension}");
        }
        var query = await this.mediator.Send(new TalneriaQuery(filter.IdProject, filter.IdExtension), cancellationToken);
        // Same failure mapping as the existence check: message and detail joined into a Problem
        // response.
        if (!RetourAvecErreurHelper.TryGetRetour(query, out TalneriaProprietes? result))
        {
            return TypedResults.Problem(query.MessageErreur + " - " + query.DetailErreur);
        }
        var response = result.ConvertObjetDto();
        return TypedResults.Ok(response);
    }

    /// <summary>
    /// Flow: validate the filter, validate the body through the factory, check that the pair
    /// exists, then send the update command, whose result carries a connection test.
    /// </summary>
    public async Task<Results<Ok<TestExtensionDto>, BadRequest<IDictionary<string, IList<ErrorInfoDto>>>, NotFound<string>, ProblemHttpResult, UnprocessableEntity<TestExtensionDto>>> SetTalneriaAsync(ProjectFilterDto filter, TalneriaProprietesDtoApi request, CancellationToken cancellationToken)
    {
        this.logger.LogInformation("{WsCallerCaller}", "SetTalneriaAsync() Called");
        // 1 - Validation request
        ValidationResult validationResult = await this.filterValidator.ValidateAsync(filter, cancellationToken);
        if (!validationResult.IsValid)
        {
            return TypedResults.BadRequest(validationResult.ToErrorInfoDictionary());
        }
        // 4 - Construction TalneriaProprieties a partir DTO
        var resultCreation = this.factory.ValiderEtCreer(request.Url, new Domain.Propriete.ProprieteODataBasicAuth(request.Login, request.Password));
        if (!resultCreation.IsOperationReussie)
        {
            // Errors use the ErrorInfoDto list form, unlike the string-array dictionaries returned
            // by the other two methods.
            return TypedResults.BadRequest(resultCreation.ToErrorInfoDictionary<TalneriaProprietes, TalneriaProprietesDtoApi>());
        }
        // 2 - Verification existence du projet = extension
        RetourAvecErreur<bool> checkExtension = await this.mediator.Send(new CheckExtensionQuery(filter.IdProject, filter.IdExtension), cancellationToken);
        if (!RetourAvecErreurHelper.TryGetRetour(checkExtension, out bool testCheck))
        {
            return TypedResults.Problem($"{checkExtension.MessageErreur} - {checkExtension.DetailErreur}");
        }
        if (!testCheck)
        {
            return TypedResults.NotFound($"Le triplé Projet = {filter.IdProject} - Extension = {filter.IdExtension}");
        }
        var command = new UpdateTalneriaPropertyCommand(filter.IdProject, filter.IdExtension, new TalneriaProprietesDTO(request.Url, request.Login, request.Password));
        var result = await this.mediator.Send(command, cancellationToken);
        if (!RetourAvecErreurHelper.TryGetRetour(result, out TestExtensionResult? queryResult))
        {
            // Unlike the other Problem responses, only MessageErreur is returned here, without the
            // detail.
            return TypedResults.Problem(result.MessageErreur);
        }
        // A result that reports it cannot connect returns 422 with the same DTO shape that a
        // success would carry.
        if (!queryResult.CanConnect)
        {
            return TypedResults.UnprocessableEntity(queryResult.ConvertObjetDto());
        }
        return TypedResults.Ok(queryResult.ConvertObjetDto());
    }

    /// <summary>
    /// No existence check runs here, so an unknown pair surfaces only through the outcome of the
    /// test query.
    /// </summary>
    public async Task<Results<Ok<TestExtensionDto>, BadRequest<IDictionary<string, string[]>>, ProblemHttpResult>> TestTalneriaAsync(ProjectFilterDto filter, CancellationToken cancellationToken)
    {
        this.logger.LogInformation("{WsCallerCaller}", "TestTalneriaAsync() Called");
        // 1 - Validation request
        ValidationResult validationResult = await this.filterValidator.ValidateAsync(filter, cancellationToken);
        if (!validationResult.IsValid)
        {
            return TypedResults.BadRequest(validationResult.ToDictionary());
        }
        // 2 - Test de la connexion de l'extension
        var result = await this.mediator.Send(new TalneriaTestExtensionQuery(filter.IdProject, filter.IdExtension), cancellationToken);
        if (!RetourAvecErreurHelper.TryGetRetour(result, out TestExtensionResult? queryResult))
        {
            // Query failures return the message and detail joined by " - ", as in
            // GetTalneriaAsync.
            return TypedResults.Problem(result.MessageErreur + " - " + result.DetailErreur);
        }
        return TypedResults.Ok(queryResult.ConvertObjetDto());
    }
}
