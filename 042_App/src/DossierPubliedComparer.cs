/*
 * Orders hierarchy items so published-folder entries come first, sorted by name, followed by the
 * other items sorted by short model name. Both comparisons use the current culture and ignore
 * case.
 */
using System;
using System.Collections.Generic;
using MyData.RUI.VueModele;
using GalroVik.FW.Interface;
using MyKernel.BI.BI.Classe;

internal sealed class DossierPubliedComparer : IComparer<IHierarchyItem>
{
    public int Compare(IHierarchyItem x, IHierarchyItem y)
    {
        if (x is DossierPubliedHierarchieVM dpHierarchieVM && y is DossierPubliedHierarchieVM dpHierarchieVM2)
        {
            return string.Compare(dpHierarchieVM.Nom, dpHierarchieVM2.Nom, StringComparison.CurrentCultureIgnoreCase);
        }

        if (x is DossierPubliedHierarchieVM)
        {
            return -1;
        }

        if (y is DossierPubliedHierarchieVM)
        {
            return 1;
        }

        // Neither item is a published folder at this point, so both must be HierarchieVM or the
        // cast throws InvalidCastException.
        var hierarchieVM = (HierarchieVM)x;
        var hierarchieVM2 = (HierarchieVM)y;
        return string.Compare(hierarchieVM.NomModeleCourt, hierarchieVM2.NomModeleCourt, StringComparison.CurrentCultureIgnoreCase);
    }
}
