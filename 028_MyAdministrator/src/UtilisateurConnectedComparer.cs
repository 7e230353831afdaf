/*
 * Compares two connected-user rows for sorting, using a chosen column and sort direction.
 */
using System.Collections;
using MyAdministrator.RUI.VueModele;

internal sealed partial class UtilisateurConnectedComparer : IComparer
{
    private readonly ColonneLicenceJetonEnum _ordreTri;
    private readonly bool _isAscending;

    public UtilisateurConnectedComparer(ColonneLicenceJetonEnum ordreTri, bool isAscending)
    {
        _ordreTri = ordreTri;
        _isAscending = isAscending;
    }

    public int Compare(object x, object y)
    {
        // Both arguments are cast to UtilisateurConnectedVM, so any other object type throws
        // InvalidCastException.
        return CompareUtilisateurs((UtilisateurConnectedVM)x, (UtilisateurConnectedVM)y);
    }
}
