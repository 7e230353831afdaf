/*
 * Updates the connection settings of a Lucca extension. It builds Lucca properties from the
 * request's domain and access token, then sends an ExtensionQuery built from the request through
 * MediatR to load the extension. A failed lookup is converted into a failure of the command's own
 * result type. A loaded ExtensionLucca is handed, with the properties, to LuccaService for the
 * update. Any other outcome yields a not-configured error.
 */
using Extension.Domain.Commun;
using Extension.Domain.ExtensionLucca;
using static Extension.Domain.ExtensionLucca.LuccaProprietes;
using Extension.Event.MediatR.ExtensionLucca.Command;
using Extension.Event.MediatR.Extensions.Requests;
using MediatR;
using MyException.FW.Classe;
using System.Threading;
using System.Threading.Tasks;

internal sealed class UpdateLuccaPropertyCommandHandler : IRequestHandler<UpdateLuccaPropertyCommand, RetourAvecErreur<TestExtensionResult>>
{
    private readonly LuccaProprietes.Factory _LuccaProprietesFactory;
    private readonly LuccaService _LuccaService;
    private readonly ISender _Sender;

    public UpdateLuccaPropertyCommandHandler(LuccaProprietes.Factory luccaProprietesFactory, LuccaService luccaService, ISender sender)
    {
        _LuccaProprietesFactory = luccaProprietesFactory;
        _LuccaService = luccaService;
        _Sender = sender;
    }

    public async Task<RetourAvecErreur<TestExtensionResult>> Handle(UpdateLuccaPropertyCommand request, CancellationToken cancellationToken)
    {

        LuccaProprietes Propriete = _LuccaProprietesFactory.Creer(request.Proprietes.Domaine, request.Proprietes.AccessToken);
        var extensionResult = await _Sender.Send(new ExtensionQuery(request), cancellationToken);
        if (!extensionResult.IsOperationReussie)
            return extensionResult.ToRetour<TestExtensionResult>();

        // The null-conditional sends a successful lookup that returned no response or no extension
        // to the error branch, as it does an extension of another kind.
        if (extensionResult.Retour?.Extension is ExtensionLucca extension)
            return await _LuccaService.TryUpdateConnectionAsync(request, extension, Propriete, cancellationToken);
        else
            return new RetourAvecErreur<TestExtensionResult>(default, false, false, "OPE_EVT_ERREUR_ConnecteurMalConfigure");

    }
}
