/*
 * Answers an authorizations query with the rights a user license holds on a project: read is
 * granted unconditionally, and edit is added only when the repository's edit-right check for that
 * project and license returns true.
 */
using Extension.Domain.Abstraction;
using Extension.Domain.Commun;
using Extension.Event.MediatR.Extensions.Requests;
using FluentValidation;
using MediatR;

internal sealed class AuthorizationsQueryHandler : IRequestHandler<AuthorizationsQuery, List<Authorization>>
{
    private readonly IExtensionRepository _ExtensionRepository;
    public AuthorizationsQueryHandler(IExtensionRepository extensionRepository)
    {
        _ExtensionRepository = extensionRepository;
    }

    public async Task<List<Authorization>> Handle(AuthorizationsQuery request, CancellationToken cancellationToken)
    {
        // Read is seeded first, so the result is never empty: a user without edit rights gets
        // [Read], one with them gets [Read, Edit].
        List<Authorization> retour = new List<Authorization> { Authorization.Read };
        if (await _ExtensionRepository.CheckEditRightAsync(request.IdProject, request.IdUserLicense, cancellationToken))
            retour.Add(Authorization.Edit);

        return retour;
    }
}
