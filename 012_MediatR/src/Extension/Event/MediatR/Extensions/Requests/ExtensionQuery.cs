/*
 * Wraps any IExtensionFilter, such as XRPFlexQuery or CheckExtensionQuery, in a request answered
 * by RetourAvecErreur of ExtensionResponse.
 */
using Extension.Domain.Commun;
using MyException.FW.Classe;

namespace Extension.Event.MediatR.Extensions.Requests;

public sealed record ExtensionQuery : IQuery<RetourAvecErreur<ExtensionResponse>>
{
    public ExtensionQuery(IExtensionFilter Filter) => this.Filter = Filter;

    public IExtensionFilter Filter { get; init; }

    public void Deconstruct(out IExtensionFilter Filter)
    {
        Filter = this.Filter;
    }
}
