using System.Collections.Generic;
using MyKernel.BI.BI.Classe;

internal sealed partial class ReportFilterValueVM
{
    /// <summary>
    /// An earlier filter narrows the values unless it reads a zone that the workbook does not hold.
    /// </summary>
    private static void FiltreHaving(FiltreGroupe groupe, FiltreBase filtre, List<string> zones)
    {
        if (filtre is Filtre f && (!string.IsNullOrEmpty(f.Zone1) && !zones.Contains(f.Zone1) || !string.IsNullOrEmpty(f.Zone2) && !zones.Contains(f.Zone2)))
            return;
        groupe.Liste.Add(filtre);
    }
}
