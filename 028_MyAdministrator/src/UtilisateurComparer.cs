/*
 * Orders users with administrators first, then by name ignoring case within each group. Users with
 * the same name compare as equal whatever their role.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using MyKernel.BI.Securite.Classe;

internal sealed class UtilisateurComparer : IComparer, IComparer<Utilisateur>
{
    public int Compare(object x, object y)
    {
        // The non-generic overload casts both arguments, so objects that are not Utilisateur throw
        // InvalidCastException.
        return Compare((Utilisateur)x, (Utilisateur)y);
    }

    public int Compare(Utilisateur x, Utilisateur y)
    {
        if (ReferenceEquals(x, y))
        {
            return 0;
        }
        // This equality test is exact and case-sensitive, while the ordering below ignores case.
        if (x.NomUtilisateur == y.NomUtilisateur)
        {
            return 0;
        }
        bool isXAdmin = x.IsUtilisateurAdmin;
        bool isYAdmin = y.IsUtilisateurAdmin;
        if (isXAdmin && isYAdmin)
        {
            return string.Compare(x.NomUtilisateur, y.NomUtilisateur, StringComparison.OrdinalIgnoreCase);
        }
        // For example, admin "zoe" against non-admin "adam" gives -1, so zoe sorts first.
        if (isXAdmin)
        {
            return -1;
        }
        if (isYAdmin)
        {
            return 1;
        }
        return string.Compare(x.NomUtilisateur, y.NomUtilisateur, StringComparison.OrdinalIgnoreCase);
    }
}
