/*
 * Orders project items as follows: nulls last, data-warehouse connections first, then folders
 * before other types. Items of the same type are ordered by name, case-insensitively in the
 * current culture.
 */
using System;
using System.Collections.Generic;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;

namespace MyKernel.RUI.Comparer;

/// <summary>
///     Comparer pour les ItemProjet.
/// </summary>
public sealed class ItemProjetComparer : IComparer<ItemProjetBase>
{
  #region Constructors

  public ItemProjetComparer()
  {
  }

  #endregion

  #region Methods

  public int Compare(ItemProjetBase x, ItemProjetBase y)
  {
    return Comparer(x, y);
  }

  public static int Comparer(ItemProjetBase x, ItemProjetBase y)
  {
    if (ReferenceEquals(x, y))
    {
      return 0;
    }

    if (x == null)
    {
      return 1;
    }

    if (y == null)
    {
      return -1;
    }

    // This test comes before the type test, so a data-warehouse connection leads even folders and
    // other connections.
    if (x.ItemProjetType == EnumItemProjetType.Connexion && ((ConnexionBase)(object)x).IsDatawarehouse)
    {
      return -1;
    }

    if (y.ItemProjetType == EnumItemProjetType.Connexion && ((ConnexionBase)(object)y).IsDatawarehouse)
    {
      return 1;
    }

    if (x.ItemProjetType == y.ItemProjetType)
    {
      return string.Compare(x.Nom, y.Nom, StringComparison.CurrentCultureIgnoreCase);
    }

    // Between different types, only Dossier is ranked; when y is the folder, returning 1 puts y
    // first.
    if (x.ItemProjetType == EnumItemProjetType.Dossier)
    {
      return -1;
    }

    return 1;
  }

  #endregion
}
