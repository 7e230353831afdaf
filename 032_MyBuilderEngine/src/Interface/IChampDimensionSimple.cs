using MyBuilder.Engine.MyEnum;
using MyKernel.BI.BI.Interface;

namespace MyBuilder.Engine.Interface;

/// <summary> Champ de type dimension simple </summary>
public interface IChampDimensionSimple : IChampPodium
{
    /// <summary> Retourne le TriFixerZone. </summary>
    /// <returns> Le TriFixerZone. </returns>
    ITriFixerZone GetTriFixerZone();
}
