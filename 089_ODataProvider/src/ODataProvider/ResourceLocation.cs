/*
 * Mutable result of a resource lookup: file name, folder, file path or inline text, and the flag
 * of the source that matched.
 */
namespace ODataProvider
{
    class ResourceLocation
    {
        public string FileName;
        public string DirectoryPath;
        public string ContentPath;
        public string ContentText;

        public int SourceKind;
    }
}
