using System.Collections;
using MyAdministrator.RUI.VueModele;

internal sealed partial class UtilisateurConnectedComparer : IComparer
{
    private readonly UtilisateurSortOrder _ordreTri;
    private readonly bool _isDescendant;

    public UtilisateurConnectedComparer(UtilisateurSortOrder ordreTri, bool isDescendant)
    {
        _ordreTri = ordreTri;
        _isDescendant = isDescendant;
    }

    /// <summary>
    /// Both arguments must be UtilisateurConnectedVM. Any other type throws InvalidCastException.
    /// </summary>
    public int Compare(object x, object y)
    {
        return CompareUtilisateurs((UtilisateurConnectedVM)x, (UtilisateurConnectedVM)y);
    }
}
