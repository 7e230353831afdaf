/*
 * Serves HTTP requests to read, save and test the Lucca settings of one project extension. Each
 * handler first checks the project and extension identifiers with the injected validator and
 * returns 400 with the errors if they fail. It then sends MediatR queries or commands and maps
 * each RetourAvecErreur outcome to a typed result: a failed call gives a Problem response, which
 * is 500 by default, a missing project and extension pair gives 404, and a success gives 200.
 * SetLuccaAsync also builds the settings from the request body before any mediator call and
 * returns 422 when the connection result is negative.
 */
using Extension.API.DTO;
using Extension.Domain.Commun;
using Extension.Domain.ExtensionLucca;
using FluentValidation;
using MediatR;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.HttpResults;
using Microsoft.Extensions.Logging;
using MyException.FW.Classe;

namespace Extension.API.Controllers;

public sealed class LuccaEndpointsService
{
    private readonly ILogger<LuccaEndpointsService> _logger;
    /// <summary>
    /// Only SetLuccaAsync uses this, to check the domain and encrypted token from the body.
    /// </summary>
    private readonly LuccaProprietes.Factory _luccaFactory;
    private readonly ISender _mediator;
    private readonly IValidator<ProjectFilterDto> _projectFilterValidator;

    public LuccaEndpointsService(
        ISender mediator,
        IValidator<ProjectFilterDto> projectFilterValidator,
        ILogger<LuccaEndpointsService> logger,
        LuccaProprietes.Factory luccaFactory)
    {
        _mediator = mediator;
        _projectFilterValidator = projectFilterValidator;
        _logger = logger;
        _luccaFactory = luccaFactory;
    }

    public async Task<Results<Ok<LuccaProprietesDtoApi>, BadRequest<IDictionary<string, string[]>>, NotFound<string>, ProblemHttpResult>> GetLuccaAsync(ProjectFilterDto filter, CancellationToken cancellationToken)
    {
        _logger.LogInformation("Début recuperation Config Lucca");

        var validationResult = await _projectFilterValidator.ValidateAsync(filter, cancellationToken);
        if (!validationResult.IsValid)
        {
            return TypedResults.BadRequest(validationResult.ToDictionary());
        }

        // Checking existence first means a missing pair returns a 404 with a readable message
        // instead of whatever the Lucca query would report.
        RetourAvecErreur<bool> retourExist = await _mediator.Send(new Event.MediatR.Extensions.Checks.CheckExtensionQuery(filter.IdProject, filter.IdExtension), cancellationToken);
        if (!retourExist.TryGetRetour(out var exist))
        {
            // The message and its detail are joined with "/" into one problem text, for example
            // "msg/detail".
            return TypedResults.Problem(retourExist.MessageErreur + "/" + retourExist.DetailErreur);
        }

        if (!exist)
            return TypedResults.NotFound($"Le projet : {filter.IdProject} et l'extension : {filter.IdExtension} n'existe pas.");


        RetourAvecErreur<LuccaProprietes> retour = await _mediator.Send(new Event.MediatR.ExtensionLucca.Queries.LuccaQuery(filter.IdProject, filter.IdExtension), cancellationToken);
        if (!retour.TryGetRetour(out var lucca))
        {
            return TypedResults.Problem(retour.MessageErreur + "/" + retour.DetailErreur);
        }
        return TypedResults.Ok(lucca.ToApi());
    }

    public async Task<Results<Ok<TestExtensionDto>, BadRequest<IDictionary<string, IList<ErrorInfoDto>>>, NotFound<string>, ProblemHttpResult, UnprocessableEntity<TestExtensionDto>>> SetLuccaAsync(ProjectFilterDto filter, LuccaProprietesDtoApi request, CancellationToken cancellationToken)
    {
        _logger.LogInformation("Début création Confi Lucca");

        var validationResult = await _projectFilterValidator.ValidateAsync(filter, cancellationToken);
        if (!validationResult.IsValid)
        {
            // Unlike the get and test handlers, which return string arrays, this handler reports
            // errors as ErrorInfoDto lists, so clients see a different error shape here.
            return TypedResults.BadRequest(validationResult.ToErrorInfoDictionary());

        }

        // The body is checked before the existence check, so an invalid body returns 400 even when
        // the project or extension does not exist.
        var retourBuilder = _luccaFactory.ValiderEtCreer(request.Domaine, request.AccessTokenEncrypted);
        if (!retourBuilder.IsOperationReussie)
        {
            return TypedResults.BadRequest(retourBuilder.ToErrorInfoDictionary<LuccaProprietes, LuccaProprietesDtoApi>());
        }

        RetourAvecErreur<bool> retourExist = await _mediator.Send(new Event.MediatR.Extensions.Checks.CheckExtensionQuery(filter.IdProject, filter.IdExtension), cancellationToken);
        if (!retourExist.TryGetRetour(out var exist))
        {
            return TypedResults.Problem(retourExist.MessageErreur + "/" + retourExist.DetailErreur);
        }

        if (!exist)
            return TypedResults.NotFound($"Le projet : {filter.IdProject} et l'extension : {filter.IdExtension} n'existe pas.");

        // The command is given the request's domain and still-encrypted token, and its result
        // carries the connection outcome used below.
        var cmd = new Event.MediatR.ExtensionLucca.Command.UpdateLuccaPropertyCommand(filter.IdProject,filter.IdExtension, new LuccaProprietesDTO(request.Domaine, request.AccessTokenEncrypted));
        RetourAvecErreur<TestExtensionResult> retour = await _mediator.Send(cmd, cancellationToken);
        if (!retour.TryGetRetour(out var result))
        {
            // Only MessageErreur is returned here, without the detail that the other handlers
            // append.
            return TypedResults.Problem(retour.MessageErreur);
        }

        // A false CanConnect returns 422 with the same DTO body that a success would carry, so
        // clients must read the status code to tell them apart.
        if (!result.CanConnect)
        {
            return TypedResults.UnprocessableEntity(result.ToDto());
        }


        return TypedResults.Ok(result.ToDto());
    }

    public async Task<Results<Ok<TestExtensionDto>, BadRequest<IDictionary<string, string[]>>, ProblemHttpResult>> TestLuccaAsync(ProjectFilterDto filter, CancellationToken cancellationToken)
    {
        _logger.LogInformation("Début test Lucca");

        var validationResult = await _projectFilterValidator.ValidateAsync(filter, cancellationToken);
        if (!validationResult.IsValid)
        {
            return TypedResults.BadRequest(validationResult.ToDictionary());
        }

        // This handler has no existence check, so a missing project or extension can only show up
        // as a query failure and therefore a Problem response, never a 404.
        RetourAvecErreur<TestExtensionResult> retour = await _mediator.Send(new Event.MediatR.ExtensionLucca.Queries.LuccaTestExtensionQuery(filter.IdProject, filter.IdExtension), cancellationToken);
        if (!retour.TryGetRetour(out var result))
        {
            return TypedResults.Problem(retour.MessageErreur + "/" + retour.DetailErreur);
        }

        return TypedResults.Ok(result.ToDto());
    }
}
