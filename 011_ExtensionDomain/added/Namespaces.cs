// UpdateTalneriaPropertyCommandHandler (012) imports this namespace without calling anything in it.
namespace Extension.Domain.ODataBasedConnector
{
    internal static class NamespaceODataBasedConnector { }
}
