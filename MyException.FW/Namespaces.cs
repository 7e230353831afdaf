// Des appelants importent ces namespaces (using MyException.FW.Exceptions; / using MyException.FW.Extension;)
// sans rien y appeler aujourd'hui: une classe interne suffit à ce que le namespace existe.
namespace MyException.FW.Exceptions
{
    internal static class NamespaceExceptions { }
}

namespace MyException.FW.Extension
{
    internal static class NamespaceExtension { }
}
