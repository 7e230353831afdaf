/*
 * Wraps a single extension in an immutable response that only this assembly can construct.
 */
using Extension.Domain.Commun;

namespace Extension.Event.MediatR.Extensions.Requests;
public sealed record ExtensionResponse
{
    internal ExtensionResponse(ExtensionBase extension)
    {
        Extension = extension;
    }
    public ExtensionBase Extension { get; }
}
