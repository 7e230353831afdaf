using System;
using MyAdministrator.RUI.VueModele;

internal sealed partial class UtilisateurConnectedComparer
{
    internal ColonneLicenceJetonEnum SelectedColumn => _ordreTri;

    internal bool IsAscending => _isAscending;

    /// <summary>
    /// Compares the sorted column's text without regard to case; a descending sort reverses the order.
    /// </summary>
    private int CompareUtilisateurs(UtilisateurConnectedVM x, UtilisateurConnectedVM y)
    {
        int resultat = _ordreTri switch
        {
            ColonneLicenceJetonEnum.Prenom => string.Compare(x.Prenom, y.Prenom, StringComparison.CurrentCultureIgnoreCase),
            ColonneLicenceJetonEnum.Email => string.Compare(x.Email, y.Email, StringComparison.CurrentCultureIgnoreCase),
            ColonneLicenceJetonEnum.Produit => string.Compare(x.Produit, y.Produit, StringComparison.CurrentCultureIgnoreCase),
            ColonneLicenceJetonEnum.Machine => string.Compare(x.Machine, y.Machine, StringComparison.CurrentCultureIgnoreCase),
            ColonneLicenceJetonEnum.Session => string.Compare(x.Session, y.Session, StringComparison.CurrentCultureIgnoreCase),
            _ => string.Compare(x.Nom, y.Nom, StringComparison.CurrentCultureIgnoreCase),
        };
        return _isAscending ? resultat : -resultat;
    }
}
