/*
 * The untyped Compare casts both arguments and defers to the typed one. That one tests identity,
 * then equal names, then the admin flag, and only then compares names ordinally, ignoring case.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using MyKernel.BI.Securite.Classe;

/// <summary>
/// Comparateur de groupes d'utilisateurs pour ordonner par nom, le groupe admin en premier
/// </summary>
internal sealed class UtilisateurGroupeComparer : IComparer, IComparer<UtilisateurGroupe>
{
    #region IComparer Members

    public int Compare(object x, object y)
    {
        return Compare((UtilisateurGroupe)x, (UtilisateurGroupe) y);
    }

    public int Compare(UtilisateurGroupe x, UtilisateurGroupe y)
    {
        if (x == y)
        {
            return 0;
        }

        // This is checked before the admin flag, so two groups with the same name compare equal
        // whatever that flag.
        if (x.Nom == y.Nom)
        {
            return 0;
        }

        if (x.IsGroupeAdmin)
        {
            return -1;
        }

        if (y.IsGroupeAdmin)
        {
            return 1;
        }

        return string.Compare(x.Nom, y.Nom, StringComparison.OrdinalIgnoreCase);
    }

    #endregion
}
