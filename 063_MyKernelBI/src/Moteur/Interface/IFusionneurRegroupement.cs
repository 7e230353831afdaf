/*
 * Merge contract over groupings that also exposes a merger for single, ungrouped items.
 */
using System.Linq;

namespace MyKernel.BI.Moteur.Interface
{
    public interface IFusionneurRegroupement<T> : IFusionneur<IGrouping<T, T>, IGrouping<T, T>>
    {
        IFusionneur<T, T> FusionneurSansRegroupement { get; }
    }
}
