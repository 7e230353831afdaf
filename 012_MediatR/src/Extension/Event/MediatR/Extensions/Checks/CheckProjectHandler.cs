/*
 * Passes the IdProject of a CheckProjectQuery and the cancellation token to
 * IExtensionRepository.CheckProjectExistAsync, returning its RetourAvecErreur<bool> to the MediatR
 * caller unchanged.
 */
using Extension.Domain.Abstraction;
using Extension.Domain.Commun;
using MediatR;
using MyException.FW.Classe;
using MyResources;

namespace Extension.Event.MediatR.Extensions.Checks;

public sealed class CheckProjectHandler(IExtensionRepository extensionRepository) : IRequestHandler<CheckProjectQuery, RetourAvecErreur<bool>>
{
	public async Task<RetourAvecErreur<bool>> Handle(CheckProjectQuery request, CancellationToken cancellationToken)
	{
		return await extensionRepository.CheckProjectExistAsync(request.IdProject, cancellationToken);
	}
}
