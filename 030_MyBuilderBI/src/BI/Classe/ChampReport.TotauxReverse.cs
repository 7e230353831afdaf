/*
 * Yields a report field's totals in a lazy sequence. The listing and subtotal totals from
 * GetTotauxListingEtSousTotal come first. The total used for sorting on an indicator is added only
 * when the field's sort type is Indicateur.
 */
using System.Collections.Generic;
using MyBuilder.Engine.Interface;
using MyBuilder.Engine.MyEnum;
using GalroVik.FW.MyEnum;
using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyException.FW.Interface;

namespace MyBuilder.BI.BI.Classe;

[ClasseAutomatized(Cle = "ReportField", HasPostCharger = true, HasPostEnregistrer = true, HasPostCopy = true)]
public partial class ChampReport : ChampCalculed, IReadOnlyChampRupture, IReadOnlyChampTriHierarchique
{
    #region Méthodes internes et protected

    protected IEnumerable<IReadOnlyTotal> GetTotauxReverse()
    {
        foreach (var total in GetTotauxListingEtSousTotal())
        {
            yield return total;
        }

        // The sort type is read when iteration reaches this point, not when the method is called.
        // This extra total always comes last.
        if (Tri.TypeTri == EnumTri.Indicateur)
        {
            yield return Total.TotalTriSurIndicateur;
        }
    }
    #endregion
}
