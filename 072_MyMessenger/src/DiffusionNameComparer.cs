/*
 * Orders broadcast items so that folders come before broadcasts. Within each kind, items are
 * ordered by name, ignoring case under the current culture.
 */
using System;
using System.Collections.Generic;
using MyMessenger.BI.BI.Classe;
using MyMessenger.RUI.VueModele.Interface;
using MyMessenger.RUI.VueModele.MyDiffusionVM;

/// <summary>
/// Comparateur : les groupes avant les diffusions, puis tri par nom.
/// </summary>
internal sealed class DiffusionNameComparer : IComparer<IDiffusionBaseVM<DiffusionBase>>
{
    #region Implémentation de IComparer<IDiffusionBaseVM<DiffusionBase>>

    public int Compare(IDiffusionBaseVM<DiffusionBase> myObjectX, IDiffusionBaseVM<DiffusionBase> myObjectY)
    {
        if (myObjectX is DiffusionGroupeVM && myObjectY is DiffusionVM)
            return -1;

        if (myObjectY is DiffusionGroupeVM && myObjectX is DiffusionVM)
            return 1;

        // This line is reached when both items are the same kind or either is another type. For
        // example, "beta" against "Alpha" gives a positive result. A null item throws here when
        // its Nom is read.
        return String.Compare(myObjectX.Nom, myObjectY.Nom, StringComparison.CurrentCultureIgnoreCase);
    }

    #endregion
}
