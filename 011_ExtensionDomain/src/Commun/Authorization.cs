/*
 * Two permission levels; Read and Edit alias ExtensionRead (0) and ExtensionWrite (1).
 */
namespace Extension.Domain.Commun
{
    public enum Authorization
    {
        ExtensionRead,
        ExtensionWrite,
        Read = ExtensionRead,
        Edit = ExtensionWrite
    }
}
