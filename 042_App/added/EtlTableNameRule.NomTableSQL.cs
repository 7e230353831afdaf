/// <summary>
/// The SQL table name that the duplicate test compares, given by the ETL properties' dialog at
/// each edit of the name.
/// </summary>
internal sealed partial class EtlTableNameRule
{
    public void SetNomTableSQL(string? nom) => nomModeleEncoreMemeNom = nom ?? string.Empty;
}
