/*
 * Resolves a TalneriaQuery dispatched by MediatR by awaiting the injected TalneriaService's
 * GetAsync with the request and cancellation token, then returning the
 * RetourAvecErreur<TalneriaProprietes> it yields with no extra checks.
 */
using Extension.Domain.Commun;
using Extension.Domain.ExtensionTalneria;
using Extension.Event.MediatR.Extensions.Requests;
using MediatR;
using MyException.FW.Classe;
using MyException.FW.Interface;
using MyResources;

namespace Extension.Event.MediatR.ExtensionTalneria.Queries;

public sealed class TalneriaQueryHandler(TalneriaService service) : IRequestHandler<TalneriaQuery, RetourAvecErreur<TalneriaProprietes>>
{    
    public async Task<RetourAvecErreur<TalneriaProprietes>> Handle(TalneriaQuery request, CancellationToken cancellationToken)
    {
        return await service.GetAsync(request, cancellationToken);
    }
}
