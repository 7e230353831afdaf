/*
 * Sorts users with administrators first and otherwise by name, ignoring case.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using MyKernel.RUI.VueModele;

internal sealed class UserNameComparer : IComparer, IComparer<UtilisateurVM>
{
    public int Compare(object? x, object? y)
    {
        return Compare((UtilisateurVM)x!, (UtilisateurVM)y!);
    }

    public int Compare(UtilisateurVM? x, UtilisateurVM? y)
    {
        // Identical names compare as equal before the admin check, so an admin and a non-admin
        // with the same name are treated as equal.
        if (x!.Nom == y!.Nom)
        {
            return 0;
        }

        bool isAdminX = x.ObjetBinded.IsUtilisateurAdmin;
        bool isAdminY = y.ObjetBinded.IsUtilisateurAdmin;
        if (isAdminX && isAdminY)
        {
            return string.Compare(x.Nom, y.Nom, StringComparison.OrdinalIgnoreCase);
        }

        // At this point exactly one of the two is an admin, and that one sorts first.
        if (isAdminX)
        {
            return -1;
        }

        if (isAdminY)
        {
            return 1;
        }

        return string.Compare(x.Nom, y.Nom, StringComparison.OrdinalIgnoreCase);
    }
}
