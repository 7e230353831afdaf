/*
 * Serves TalneriaTestExtensionQuery requests routed by MediatR. The internal handler delegates to
 * TalneriaService.TestConnectionAsync with the query and cancellation token and returns the
 * RetourAvecErreur<TestExtensionResult> from that call without changing it.
 */
using Extension.Domain.Commun;
using Extension.Domain.ExtensionTalneria;
using Extension.Domain.Propriete;
using Extension.Event.MediatR.ExtensionTalneria.Queries;
using Extension.Event.MediatR.Extensions.Requests;
using MediatR;
using MyException.FW.Classe;
using MyException.FW.Interface;
using System.Threading;
using System.Threading.Tasks;

internal sealed class TalneriaTestExtensionHandler(TalneriaService service) : IRequestHandler<TalneriaTestExtensionQuery, RetourAvecErreur<TestExtensionResult>>
{    
    public async Task<RetourAvecErreur<TestExtensionResult>> Handle(TalneriaTestExtensionQuery request, CancellationToken cancellationToken)
    {        
        return await service.TestConnectionAsync(request, cancellationToken);
    }
}
