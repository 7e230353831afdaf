/*
 * Handles UpdateXRPFlexPropertyCommand by building OData basic-auth properties from the submitted
 * URL, login and password, fetching the target extension through a nested MediatR ExtensionQuery,
 * and passing both to XRPFlexService.TryUpdateConnectionAsync; a failed query or a non-XRPFlex
 * extension ends the call early.
 */
using Extension.Domain.Commun;
using Extension.Domain.ExtensionXRPFlex;
using Extension.Domain.Propriete;
using Extension.Event.MediatR.ExtensionXRPFlex.Command;
using Extension.Event.MediatR.Extensions.Requests;
using MediatR;
using MyResources;
using MyException.FW.Classe;
using MyException.FW.Interface;

internal sealed class XRPFlexPropertyUpdateHandler(XRPFlexProprietes.Factory factory, XRPFlexService service, ISender mediator) : IRequestHandler<UpdateXRPFlexPropertyCommand, RetourAvecErreur<TestExtensionResult>>
{    
    public async Task<RetourAvecErreur<TestExtensionResult>> Handle(UpdateXRPFlexPropertyCommand request, CancellationToken cancellationToken)
    {      
        string motDePasse;
        // The password goes through DeCrypter with the login as its second argument; if that call
        // throws, the password is used exactly as submitted.
        try
        {
            motDePasse = MyDES.DeCrypter(request.Proprietes.MotDePasse, request.Proprietes.Login);
        }
        catch (Exception)
        {
            motDePasse = request.Proprietes.MotDePasse;
        }


        var proprieteOData = factory.Creer(request.Proprietes.Url, new ProprieteODataBasicAuth(request.Proprietes.Login, motDePasse, false));

        var exRetour = await mediator.Send(new ExtensionQuery(request), cancellationToken);

        // A failed extension lookup is passed back through ToRetour before any update is tried.
        if (!exRetour.IsOperationReussie)
            return exRetour.ToRetour<TestExtensionResult>();

        // A null result, a null extension or any other extension type all lead to the not-found
        // error.
        if (exRetour.Retour?.Extension is not ExtensionXRPFlex ex)
            return new RetourAvecErreur<TestExtensionResult>(null, false, false, MessagesExtensions.ErreurExtensionNonExistant);

        return await service.TryUpdateConnectionAsync(request, ex, proprieteOData, cancellationToken);
    }

}
