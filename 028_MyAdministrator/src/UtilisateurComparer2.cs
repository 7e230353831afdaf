using System;
using System.Collections.Generic;
using MyKernel.BI.BI.Interface;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Interface;

/// <summary>
/// IComparer pour trier les utilisateurs avant les groupes puis via leur nom
/// </summary>
internal sealed class UtilisateurComparer2 : IComparer<IUtilisateurBaseVM>
{
    public int Compare(IUtilisateurBaseVM? x, IUtilisateurBaseVM? y)
    {
        // Users sort before groups, otherwise names compare ordinally ignoring case; any null
        // operand yields -1, even when both are null.
        return
            x is UtilisateurVM && y is UtilisateurGroupeVM ? -1 :
            x is UtilisateurGroupeVM && y is UtilisateurVM ? 1 :
            x != null && y != null ? string.Compare(((INom)x).Nom, ((INom)y).Nom, StringComparison.OrdinalIgnoreCase) :
            -1;
    }
}
