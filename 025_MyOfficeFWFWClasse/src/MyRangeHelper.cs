/*
 * Temporarily resizes a range's rows and columns so they add up to a requested height and width,
 * runs a caller action at that size, and then puts back every original row height and column
 * width, even if the action throws.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using MyException.FW.Classe;
using MyTableur.FW.FW.Interface;
namespace MyOffice.FW.FW.Classe;
public static class MyRangeHelper
{
  #region Methodes publiques statiques
  public static RetourAvecErreur RedimensionnerEtDo([NotNull] this IMyRange range,
    [NotNull] Func<RetourAvecErreur> action,
    float height,
    float width)
  {  // dimenions intiales
    List<double> valeursHauteursInit = range.RecupererDimension(true);
    List<double> valeursLargeursInit = range.RecupererDimension(false);
    // dimensions finales
    List<double> valeursHauteurs = new List<double>();
    // Each row keeps its share of the total. For example, rows of 10 and 30 with a target height
    // of 80 give a factor of 2, which yields 20 and 60.
    var redimensionHeight = height / valeursHauteursInit.Sum();
    foreach (double size in valeursHauteursInit) valeursHauteurs.Add(size * redimensionHeight);
    List<double> valeursLargeurs = new List<double>();
    var redimensionwidth = width / valeursLargeursInit.Sum();
    foreach (var size in valeursLargeursInit) valeursLargeurs.Add(size * redimensionwidth);
    // redimensionnement
    range.Redimensionner(valeursHauteurs, true);
    range.Redimensionner(valeursLargeurs, false);
    // execution action
    try
    {
      return action();
    }
    finally
    {
      // remise des valeurs initiales
      range.Redimensionner(valeursHauteursInit, true);
      range.Redimensionner(valeursLargeursInit, false);
    }
  }
  #endregion
}
