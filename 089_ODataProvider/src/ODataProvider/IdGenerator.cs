namespace ODataProvider;

internal class IdGenerator {
    public static string NewId() {
        // The id is the GUID's 32-bit hash in hex, so it is at most 8 characters and not
        // guaranteed unique.
        return System.Guid.NewGuid().GetHashCode().ToString("x");
    }
}
