/*
 * Holds the extensions copied from the given sequence at construction; only this assembly can
 * create one.
 */
using Extension.Domain.Commun;

namespace Extension.Event.MediatR.Extensions.Requests;
public sealed record ListExtensionsResponse
{
    private readonly List<ExtensionBase> _extensions = new();
    internal ListExtensionsResponse(IEnumerable<ExtensionBase> extensions)
    {
        // Extensions returns the backing field, so this fills _extensions.
        Extensions.AddRange(extensions);
    }
    public List<ExtensionBase> Extensions => _extensions;
}
