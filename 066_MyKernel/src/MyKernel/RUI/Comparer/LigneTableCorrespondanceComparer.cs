/*
 * Sort comparer for correspondence table rows. SetSortDirection must be called before sorting,
 * because with no direction set, every pair compares equal. Rows with a non-editable key go after
 * editable ones, and rows with an empty key name go after named ones, both regardless of
 * direction. The remaining rows sort by key name when the column index is -1, or otherwise by the
 * value name at that index, in the current culture and reversed for descending.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using MyKernel.RUI.Vue.ProprietesAttacheds;
using MyKernel.RUI.VueModele;

namespace MyKernel.RUI.Comparer;

public sealed class LigneTableCorrespondanceComparer : ICustomSorter, IComparer, IComparer<LigneTableCorrespondanceVM>
{
    #region Fields

    private readonly int _indexColonne;
    private ListSortDirection? _sortDirection;

    #endregion

    #region Constructors

    public LigneTableCorrespondanceComparer(int indexColonne)
    {
        _indexColonne = indexColonne;
    }

    #endregion

    #region Methods

    public void SetSortDirection(ListSortDirection? sortDirection)
    {
        _sortDirection = sortDirection;
    }

    public int Compare(object x, object y)
    {
        // The object overload casts directly, so any item that is not a row throws
        // InvalidCastException.
        return Compare((LigneTableCorrespondanceVM)x, (LigneTableCorrespondanceVM)y);
    }

    public int Compare(LigneTableCorrespondanceVM x, LigneTableCorrespondanceVM y)
    {
        if (!_sortDirection.HasValue)
        {
            return 0;
        }

        // Rows with non-editable keys sort first whatever the direction; if both are non-editable,
        // they compare equal.
        if (!y.IsCleEditable)
        {
            return x.IsCleEditable ? -1 : 0;
        }

        if (!x.IsCleEditable)
        {
            return 1;
        }

        if (string.IsNullOrEmpty(y.Clef.Nom))
        {
            return string.IsNullOrEmpty(x.Clef.Nom) ? 0 : -1;
        }

        if (string.IsNullOrEmpty(x.Clef.Nom))
        {
            return 1;
        }

        if (_indexColonne == -1)
        {
            if (x.Clef.Nom == y.Clef.Nom)
            {
                return 0;
            }

            if (_sortDirection == ListSortDirection.Ascending)
            {
                return string.Compare(x.Clef.Nom, y.Clef.Nom, StringComparison.CurrentCulture);
            }
            else
            {
                // Negating the ascending result gives the descending order; for example, "a"
                // against "b" gives a negative value ascending and a positive one descending.
                return -string.Compare(x.Clef.Nom, y.Clef.Nom, StringComparison.CurrentCulture);
            }
        }
        else
        {
            // _indexColonne must be a valid index into Valeurs for both rows.
            if (x.Valeurs[_indexColonne].Nom == y.Valeurs[_indexColonne].Nom)
            {
                return 0;
            }

            if (_sortDirection == ListSortDirection.Ascending)
            {
                return string.Compare(x.Valeurs[_indexColonne].Nom, y.Valeurs[_indexColonne].Nom, StringComparison.CurrentCulture);
            }
            else
            {
                return -string.Compare(x.Valeurs[_indexColonne].Nom, y.Valeurs[_indexColonne].Nom, StringComparison.CurrentCulture);
            }
        }
    }

    #endregion
}
