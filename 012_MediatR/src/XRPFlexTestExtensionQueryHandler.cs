/*
 * Handles an XRPFlex connection test by handing the query and the cancellation token to
 * XRPFlexService.TestConnectionAsync and returning its result, success or error, unchanged.
 */
using Extension.Domain.Commun;
using Extension.Domain.ExtensionXRPFlex;
using Extension.Event.MediatR.ExtensionXRPFlex.Queries;
using MediatR;
using MyException.FW.Classe;

internal sealed class XRPFlexTestExtensionQueryHandler : IRequestHandler<XRPFlexTestExtensionQuery, RetourAvecErreur<TestExtensionResult>>
{
    private readonly XRPFlexService _ibodService;
    public XRPFlexTestExtensionQueryHandler(XRPFlexService ibodService)
    {
        _ibodService = ibodService;
    }
    public async Task<RetourAvecErreur<TestExtensionResult>> Handle(XRPFlexTestExtensionQuery request, CancellationToken cancellationToken)
    {
        return await _ibodService.TestConnectionAsync(request, cancellationToken);
    }
}
