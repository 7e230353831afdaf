/*
 * Passes each XRPFlexQuery received through MediatR, along with its cancellation token, to
 * XRPFlexService.GetAsync and returns that RetourAvecErreur<XRPFlexProprietes> unchanged, with no
 * validation in between.
 */
using Extension.Domain.Commun;
using Extension.Domain.ExtensionXRPFlex;
using Extension.Event.MediatR.Extensions.Requests;
using MediatR;
using MyException.FW.Classe;
using MyException.FW.Interface;
using MyResources;

namespace Extension.Event.MediatR.ExtensionXRPFlex.Queries;

public sealed class XRPFlexQueryHandler(XRPFlexService service) : IRequestHandler<XRPFlexQuery, RetourAvecErreur<XRPFlexProprietes>>
{    
    public async Task<RetourAvecErreur<XRPFlexProprietes>> Handle(XRPFlexQuery request, CancellationToken cancellationToken)
    {
        return await service.GetAsync(request, cancellationToken);
    }
}
