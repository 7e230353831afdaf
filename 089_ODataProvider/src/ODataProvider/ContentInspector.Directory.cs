// ContentInspector.N: the folder of the inspected file (ODataConnection2's _defaultlocation: the folder of the
// default cache file), as 087's twin takes FileEntry(GetDefaultLocation()).GetDirectory() at the same place.
namespace ODataProvider {
    internal partial class ContentInspector {
        public string N() { return file.DirectoryName; }
    }
}
