/*
 * Forwards each LuccaQuery that MediatR dispatches, with its cancellation token, to
 * LuccaService.GetAsync and returns the resulting RetourAvecErreur<LuccaProprietes> unchanged,
 * adding no checks of its own.
 */
using Extension.Domain.Commun;
using Extension.Domain.ExtensionLucca;
using Extension.Event.MediatR.Extensions.Requests;
using MediatR;
using MyException.FW.Classe;
using MyException.FW.Interface;
using MyResources;

namespace Extension.Event.MediatR.ExtensionLucca.Queries;

public sealed class LuccaQueryHandler(LuccaService service) : IRequestHandler<LuccaQuery, RetourAvecErreur<LuccaProprietes>>
{    
    public async Task<RetourAvecErreur<LuccaProprietes>> Handle(LuccaQuery request, CancellationToken cancellationToken)
    {
        return await service.GetAsync(request, cancellationToken);
    }
}
