namespace MyAdministrator.RUI.VueModele
{
    /// <summary>
    /// Column by which the list of users holding licence tokens is sorted.
    /// </summary>
    public enum ColonneLicenceJetonEnum
    {
        Nom,
        Prenom,
        Email,
        Produit,
        Machine,
        Session
    }
}
