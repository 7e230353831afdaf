using MyKernel.BI.BI.Classe;
using System.Collections.Generic;

/// <summary>
/// Compare les disponibilités des serveurs, la plus grande en premier.
/// </summary>
internal sealed class AvailabilityComparer : IComparer<Disponibilite>
{
    public int Compare(Disponibilite x, Disponibilite y)
    {
        // The score multiplies free memory by free CPU; one resource at zero gives a score of
        // zero.
        float scoreY = y.MemoireDisponible * y.CPUDisponible;
        float scoreX = x.MemoireDisponible * x.CPUDisponible;
        // The difference is truncated to int, so scores less than 1 apart compare as equal; for
        // example 3.7 and 3.2 give 0.
        return (int)(scoreY - scoreX);
    }
}
