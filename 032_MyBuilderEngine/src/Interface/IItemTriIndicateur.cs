using System.Collections.Generic;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;

namespace MyBuilder.Engine.Interface;

/// <summary>
/// Représente le détail d'un élément du Tri Sur Indicateur.
/// </summary>
public interface IItemTriIndicateur : ICopyable
{
    /// <summary>
    /// This is a property despite the Get prefix and returns the indicator the sort is based on.
    /// </summary>
    IChampIndicateur GetIndicateur { get; }

    EnumChamp TypeAvecAgregationApresRangEtVariation { get; }

    EnumTri TypeTri { get; }

    bool IsCalculTableur { get; }

    /// <summary>
    /// This list is mutable, so callers that change it change the item itself.
    /// </summary>
    List<string> Valeurs { get; }
}
