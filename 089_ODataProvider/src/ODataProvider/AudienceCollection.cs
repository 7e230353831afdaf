// The driver's list of texts (names, values, prefixes), 088's StringList (its OAuthAuthorizer holds formVarNames as one where
// 089's OAuthClient holds an AudienceCollection). Only the member that a file in the build calls is written: t empties it
// (TransformState.ResetBuffers, as StringList.i()/Clear).
namespace ODataProvider {
    internal sealed partial class AudienceCollection {
        private readonly System.Collections.Generic.List<string> items = new System.Collections.Generic.List<string>();

        public void t() { items.Clear(); }
    }
}
