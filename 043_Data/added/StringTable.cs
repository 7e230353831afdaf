/// <summary>
/// The string hider that OracleConnector and SchemaMetaConnector call (its table is not in the snapshot):
/// called signature only, it returns an empty string, so the keys and literals it hides stay unreadable.
/// </summary>
internal static class StringTable
{
    internal static string ct(int id) => string.Empty;
}
