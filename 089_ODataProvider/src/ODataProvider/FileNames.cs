// The path helpers FileCopyOperation calls under short names, as 088's twin calls them at the same places:
// ContentInspector.H() the path separator (GetPathSeparator), KeyFactory.nM a folder and name combined (CombinePath),
// KeyFactory.nc a file name against a mask of '*' and '?' without case (MatchesMask, here GlobMatcher.N).
namespace ODataProvider {
    internal partial class ContentInspector {
        public static string H() { return System.IO.Path.DirectorySeparatorChar.ToString(); }
    }

    internal static partial class KeyFactory {
        public static string nM(string folder, string name) { return System.IO.Path.Combine(folder ?? "", name); }

        public static bool nc(string name, string mask) { return GlobMatcher.N(name, mask); }
    }
}
