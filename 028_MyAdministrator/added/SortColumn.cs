namespace MyAdministrator.RUI.VueModele
{
    /// <summary>
    /// Column by which the list of extensions is sorted.
    /// </summary>
    public enum SortColumn
    {
        Nom,
        Description,
        VersionMachine,
        CleProduit,
        CleActivation,
        DateFinLocation,
        Statut
    }
}
