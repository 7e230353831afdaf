namespace MyKernel.Server.Migration
{
    /// <summary>
    /// How a project's user was found among the licence accounts during the migration.
    /// </summary>
    public enum LicenceMatchKind
    {
        NoMatch,
        Sid,
        Email,
        Name
    }
}
