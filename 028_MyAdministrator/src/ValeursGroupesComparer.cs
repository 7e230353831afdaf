/*
 * Orders group view models for display. The admin group comes after the base group, and all other
 * pairs sort by name, case-insensitive and ordinal.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using MyAdministrator.RUI.VueModele;
using MyCore.FW.Classe;
using MyCore.FW.Helper;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Helper;
using MyKernel.RUI.VueModele;
using MyKernel.BI.Securite.Classe;
using MyKernel.BI.Securite.Enum;

internal sealed class ValeursGroupesComparer : IComparer, IComparer<ValeursGroupesVM>
{
  public int Compare(ValeursGroupesVM x, ValeursGroupesVM y)
  {
    // The admin versus base check comes first, so it wins over name order. For example, an admin
    // group set against the base group returns 1 whatever their names.
    if (y != null && x != null && x.UtilisateurGroupe.IsGroupeAdmin && y.UtilisateurGroupe.IsGroupeBase)
    {
      return 1;
    }
    else if (y != null && x != null && x.UtilisateurGroupe.IsGroupeBase && y.UtilisateurGroupe.IsGroupeAdmin)
    {
      return -1;
    }
    else if (x != null && y != null)
    {
      return string.Compare(x.UtilisateurGroupe.Nom, y.UtilisateurGroupe.Nom, StringComparison.OrdinalIgnoreCase);
    }
    else
    {
      return -1;
    }
  }

  public int Compare(object x, object y)
  {
    // Non-generic callers are cast to ValeursGroupesVM. Any other type throws
    // InvalidCastException.
    return Compare((ValeursGroupesVM)x, (ValeursGroupesVM)y);
  }
}
