/*
 * Exposes minimal API handlers that read, save and connection-test the XRPFlex settings of one
 * project extension. Every handler first validates the ProjectFilterDto, then talks to the domain
 * only through MediatR requests, and maps each outcome to one case of its typed Results union. Get
 * and Set confirm that the extension exists with CheckExtensionQuery before acting, while Test
 * goes straight to its query. Mediator replies are unwrapped with TryGetRetour, and a failed reply
 * becomes a Problem response built from its error text.
 */
using Extension.API.DTO;
using Extension.API.Utility;
using Extension.Domain.ExtensionXRPFlex;
using Extension.Event.MediatR.ExtensionXRPFlex.Command;
using Extension.Event.MediatR.ExtensionXRPFlex.Queries;
using FluentValidation;
using MediatR;
using Microsoft.AspNetCore.Http.HttpResults;
using MyException.FW.Classe;
using static MyException.FW.rFactoryErreur;
using IResult = Microsoft.AspNetCore.Http.IResult;

namespace Extension.API.Controllers;

public sealed class XRPFlexEndpointsService
{
    private readonly ILogger<XRPFlexEndpointsService> _logger;
    /// <summary>
    /// Used by SetXRPFlexAsync to check the URL and credentials in the body before any mediator
    /// request is sent.
    /// </summary>
    private readonly XRPFlexProprietes.Factory _xrpFlexFactory;

    private readonly ISender _mediator;
    private readonly IValidator<ProjectFilterDto> _projectFilterValidator;
    private readonly ExtensionsEndpointsService _extensionEndpointsService;

    public XRPFlexEndpointsService(ISender mediator, IValidator<ProjectFilterDto> projectFilterValidator, ILogger<XRPFlexEndpointsService> logger, XRPFlexProprietes.Factory xrpFlexFactory)
    {
        _mediator = mediator;
        _projectFilterValidator = projectFilterValidator;
        _logger = logger;
        _xrpFlexFactory = xrpFlexFactory;
    }

    /// <summary>
    /// Order of checks: an invalid filter gives 400 with field-to-messages entries, a failed
    /// existence check gives Problem, an absent extension gives 404, and a failed read gives
    /// Problem with message and detail joined by "/".
    /// </summary>
    public async Task<Results<Ok<XRPFlexProprietesDtoApi>, BadRequest<IDictionary<string, string[]>>, NotFound<string>, ProblemHttpResult>> GetXRPFlexAsync([AsParameters] ProjectFilterDto filter, CancellationToken cancellationToken)
    {
        _logger.LogInformation(CstFlux.BECALLINTERNE, CstFlux.GETXRPFLEX);

        var validationResult = await _projectFilterValidator.ValidateAsync(filter, cancellationToken);
        if (!validationResult.IsValid)
            return TypedResults.BadRequest(validationResult.ToDictionary());


        var resultVerifExtensionExist = await _mediator.Send(new Extension.Event.MediatR.Extensions.Checks.CheckExtensionQuery(filter.IdProject, filter.IdExtension), cancellationToken);
        // A false return here means the check itself failed, which differs from resultatOk being
        // false, meaning the extension is not available for this project.
        if (!resultVerifExtensionExist.TryGetRetour(out bool resultatOk))
            return TypedResults.Problem(resultVerifExtensionExist.MessageErreur + "/" + resultVerifExtensionExist.DetailErreur);
        if (!resultatOk)
            return TypedResults.NotFound($"L'extension n'est pas disponible pour le projet {filter.IdProject} et l'extension {filter.IdExtension}");


        var xrpflex = await _mediator.Send(new XRPFlexQuery(filter.IdProject, filter.IdExtension), cancellationToken);
        if (!xrpflex.TryGetRetour(out var retourXrpFlex))
            return TypedResults.Problem(xrpflex.MessageErreur + "/" + xrpflex.DetailErreur);

        var resultXrpflex = retourXrpFlex.ToDto();
        return TypedResults.Ok(resultXrpflex);
    }


    /// <summary>
    /// Both the filter and the body are validated before the existence check, so a malformed
    /// request gets 400 without any mediator call; its errors use the ErrorInfoDto dictionary shape
    /// rather than string arrays.
    /// </summary>
    public async Task<Results<Ok<TestExtensionDto>, BadRequest<IDictionary<string, IList<ErrorInfoDto>>>, NotFound<string>, ProblemHttpResult, UnprocessableEntity<TestExtensionDto>>> SetXRPFlexAsync([AsParameters] ProjectFilterDto filter, XRPFlexProprietesDtoApi request, CancellationToken cancellationToken)
    {
        _logger.LogInformation(CstFlux.BECALLINTERNE, CstFlux.SETXRPFLEX);

        var validationResult = await _projectFilterValidator.ValidateAsync(filter, cancellationToken);
        if (!validationResult.IsValid)
            return TypedResults.BadRequest(validationResult.ToErrorInfoDictionary());


        // The value built here serves only this check; the command below is built again from the
        // raw request fields.
        var proprieteResult = _xrpFlexFactory.ValiderEtCreer(request.Url, new Extension.Domain.Propriete.ProprieteODataBasicAuth(request.Login, request.Password, false));
        if (!proprieteResult.IsOperationReussie)
            return TypedResults.BadRequest(proprieteResult.ToErrorInfoDictionary<XRPFlexProprietes, XRPFlexProprietesDtoApi>());


        var resultVerifExtensionExist = await _mediator.Send(new Extension.Event.MediatR.Extensions.Checks.CheckExtensionQuery(filter.IdProject, filter.IdExtension), cancellationToken);
        if (!resultVerifExtensionExist.TryGetRetour(out bool resultatOk))
            return TypedResults.Problem(resultVerifExtensionExist.MessageErreur + "/" + resultVerifExtensionExist.DetailErreur);
        if (!resultatOk)
            return TypedResults.NotFound($"L'extension n'est pas disponible pour le projet {filter.IdProject} et l'extension {filter.IdExtension}");


        UpdateXRPFlexPropertyCommand commande = new UpdateXRPFlexPropertyCommand(filter.IdProject, filter.IdExtension, new Extension.Domain.ExtensionXRPFlex.XRPFlexProprietesDTO(request.Url, request.Login, request.Password));

        var xrpflex = await _mediator.Send(commande, cancellationToken);
        if (!xrpflex.TryGetRetour(out var resultAvecTest))
            return TypedResults.Problem(xrpflex.MessageErreur);


        // A save whose connection test fails returns 422 with the same test DTO that a success
        // returns with 200, so the client can read the test result in both cases.
        if (!resultAvecTest.CanConnect)
            return TypedResults.UnprocessableEntity(resultAvecTest.ToDto());


        return TypedResults.Ok(resultAvecTest.ToDto());
    }


    /// <summary>
    /// No existence check is done here, so the union has no NotFound case and any failure from the
    /// test query surfaces as Problem.
    /// </summary>
    public async Task<Results<Ok<TestExtensionDto>, BadRequest<IDictionary<string, string[]>>, ProblemHttpResult>> TestXRPFlexAsync([AsParameters] ProjectFilterDto filter, CancellationToken cancellationToken)
    {
        _logger.LogInformation(CstFlux.BECALLINTERNE, CstFlux.TESTXRPFLEX);

        var validationResult = await _projectFilterValidator.ValidateAsync(filter, cancellationToken);
        if (!validationResult.IsValid)
            return TypedResults.BadRequest(validationResult.ToDictionary());


        var xrpflex = await _mediator.Send(new XRPFlexTestExtensionQuery(filter.IdProject, filter.IdExtension), cancellationToken);
        if (!xrpflex.TryGetRetour(out var resultAvecTest))
            return TypedResults.Problem(xrpflex.MessageErreur + "/" + xrpflex.DetailErreur);


        return TypedResults.Ok(resultAvecTest.ToDto());

    }


}
