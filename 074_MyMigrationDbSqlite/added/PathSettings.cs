namespace MyMigrationDbSqlite
{
    /// <summary>
    /// The folder of the plain licence store, as SerialContext.SetPath sets it.
    /// </summary>
    internal static class SerialPathSettings
    {
        internal static string Value { get; set; }
    }

    /// <summary>
    /// The folder of the plain embedded-log store, as EmbeddedContext.SetPath sets it.
    /// </summary>
    internal static class EmbeddedPathSettings
    {
        internal static string Value { get; set; }
    }

    /// <summary>
    /// The folder of the plain user-project store, as UserProjectContext.SetPath sets it.
    /// </summary>
    internal static class UserProjectPathSettings
    {
        internal static string Value { get; set; }
    }
}
