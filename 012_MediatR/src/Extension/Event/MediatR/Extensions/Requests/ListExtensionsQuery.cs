/*
 * Asks for the extensions of one project, identified by its id, with a result that can carry an
 * error.
 */
using MediatR;
using MyException.FW.Classe;
using MyException.FW.Interface;

namespace Extension.Event.MediatR.Extensions.Requests;

public sealed record ListExtensionsQuery(string IdProject) : IQuery<RetourAvecErreur<ListExtensionsResponse>>, IRequest<RetourAvecErreur<ListExtensionsResponse>>;
