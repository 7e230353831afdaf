namespace ODataProvider;

internal class IdGenerator {
    public static string NewId() {
        // The id is the full GUID in hex without separators, so it is 32 characters and
        // unique in practice.
        return System.Guid.NewGuid().ToString("N");
    }
}
