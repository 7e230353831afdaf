// The field of PropertyComparer that its static constructor fills (the names of the property
// columns).
namespace ODataProvider {
    internal partial class PropertyComparer {
        internal static string[] PropertyNames;
    }
}
