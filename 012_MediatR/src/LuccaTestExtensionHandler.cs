/*
 * Runs the connection test for a LuccaTestExtensionQuery. MediatR hands the query to this internal
 * handler, which awaits LuccaService.TestConnectionAsync with the query and cancellation token and
 * returns its RetourAvecErreur<TestExtensionResult> as is.
 */
using Extension.Domain.Commun;
using Extension.Domain.ExtensionLucca;
using Extension.Domain.Propriete;
using Extension.Event.MediatR.ExtensionLucca.Queries;
using Extension.Event.MediatR.Extensions.Requests;
using MediatR;
using MyException.FW.Classe;
using MyException.FW.Interface;

internal sealed class LuccaTestExtensionHandler(LuccaService service) : IRequestHandler<LuccaTestExtensionQuery, RetourAvecErreur<TestExtensionResult>>
{    
    public async Task<RetourAvecErreur<TestExtensionResult>> Handle(LuccaTestExtensionQuery request, CancellationToken cancellationToken)
    {        
        return await service.TestConnectionAsync(request, cancellationToken);
    }
}
