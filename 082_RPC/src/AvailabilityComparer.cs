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
        // The scores are compared directly, the larger score first.
        return scoreY.CompareTo(scoreX);
    }
}
