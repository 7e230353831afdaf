// An empty catalog list (ODataProvider_sjccb.cs's CSV access, when the next layer lists none, before it adds the
// view catalogs).
namespace ODataProvider {
    internal sealed partial class CatalogList {
        public CatalogList() : this(null) { }
    }
}
