/*
 * Updates the connection settings of a Talneria extension that uses OData basic authentication.
 * The incoming password is first decrypted, passing the login to the decryption. The login, that
 * password and the URL then form the Talneria properties. An ExtensionQuery built from the request
 * is sent through MediatR to load the extension. A failed lookup is returned as a failure of the
 * command's result type, and a loaded ExtensionTalneria goes with the properties to
 * TalneriaService. Anything else yields a not-configured error.
 */
using Extension.Domain.Commun;
using Extension.Domain.ExtensionTalneria;
using static Extension.Domain.ExtensionTalneria.TalneriaProprietes;
using Extension.Domain.ODataBasedConnector;
using Extension.Domain.Propriete;
using Extension.Event.MediatR.ExtensionTalneria.Command;
using Extension.Event.MediatR.Extensions.Requests;
using MediatR;
using MyException.FW.Classe;
using System.Threading;
using System.Threading.Tasks;

internal sealed class UpdateTalneriaPropertyCommandHandler : IRequestHandler<UpdateTalneriaPropertyCommand, RetourAvecErreur<TestExtensionResult>>
{
    private readonly TalneriaProprietes.Factory _TalneriaProprietesFactory;
    private readonly TalneriaService _TalneriaService;
    private readonly ISender _Sender;

    public UpdateTalneriaPropertyCommandHandler(TalneriaProprietes.Factory TalneriaProprietesFactory, TalneriaService TalneriaService, ISender sender)
    {
        _TalneriaProprietesFactory = TalneriaProprietesFactory;
        _TalneriaService = TalneriaService;
        _Sender = sender;
    }

    public async Task<RetourAvecErreur<TestExtensionResult>> Handle(UpdateTalneriaPropertyCommand request, CancellationToken cancellationToken)
    {
        string MotDePasse;
        try
        {
            MotDePasse = request.Proprietes.MotDePasse.DeCrypter(request.Proprietes.Login);
        }
        catch (Exception)
        {
            // Any exception from decryption is caught, and the password is then used exactly as it
            // was sent.
            MotDePasse = request.Proprietes.MotDePasse;
        }
        TalneriaProprietes Propriete = _TalneriaProprietesFactory.Creer(request.Proprietes.Url, new ProprieteODataBasicAuth(request.Proprietes.Login, MotDePasse));
        var extensionResult = await _Sender.Send(new ExtensionQuery(request), cancellationToken);
        if (!extensionResult.IsOperationReussie)
            return extensionResult.ToRetour<TestExtensionResult>();

        if (extensionResult.Retour?.Extension is ExtensionTalneria extension)
            return await _TalneriaService.TryUpdateConnectionAsync(request, extension, Propriete, cancellationToken);
        else
            return new RetourAvecErreur<TestExtensionResult>(default, false, false, "OPE_EVT_ERREUR_ConnecteurMalConfigure");

    }
}
