using System;
using System.Collections.Generic;
using MyAdministrator.RUI.VueModele;
using MyCore.FW.Helper;

internal sealed partial class SelectionUtilisateursAutorisationUndo
{
    /// <summary>
    /// Shows the rights of the given users and groups, in the kind of rights chosen when the selection was made.
    /// </summary>
    private void SelectUtilisateur(List<TagUtilisateurAutorisationVM> tags)
    {
        m_ProjetAdministratorDC.SelectedTypeAutorisationUndoRedo.Valeur = m_Type;
        m_ProjetAdministratorDC.SelectedUtilisateursAutorisationsTags.Clear();
        EnumerableHelper.AddRange(m_ProjetAdministratorDC.SelectedUtilisateursAutorisationsTags, tags);
    }
}

/// <summary>
/// Orders the rights tab's tags: users before groups, then by label.
/// </summary>
internal sealed class iw : IComparer<TagUtilisateurAutorisationVM>
{
    public int Compare(TagUtilisateurAutorisationVM x, TagUtilisateurAutorisationVM y)
    {
        int resultat = x.IsGroupe.CompareTo(y.IsGroupe);
        return resultat != 0 ? resultat : string.Compare(x.Libelle, y.Libelle, StringComparison.CurrentCultureIgnoreCase);
    }
}
