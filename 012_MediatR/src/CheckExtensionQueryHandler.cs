/*
 * Handles the extension existence check by passing the whole query and the cancellation token
 * straight to the repository and returning its result unchanged, including any error it carries;
 * the handler adds no logic of its own.
 */
using Extension.Domain.Abstraction;
using Extension.Domain.Commun;
using Extension.Event.MediatR.Extensions.Checks;
using MediatR;
using MyException.FW.Classe;

internal sealed class CheckExtensionQueryHandler : IRequestHandler<CheckExtensionQuery, RetourAvecErreur<bool>>
{
    private readonly IExtensionRepository _extensionRepository;
    public CheckExtensionQueryHandler(IExtensionRepository extensionRepository)
    {
        _extensionRepository = extensionRepository;
    }

    public async Task<RetourAvecErreur<bool>> Handle(CheckExtensionQuery request, CancellationToken cancellationToken)
    {
        return await _extensionRepository.CheckExtensionExistAsync(request, cancellationToken);
    }
}
