using System;
using GalroVik.FW.Interface;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Execution.Helper;

/// <summary>
/// La comparaison d'une colonne de la clé de tri, pièce du comparateur que le snapshot n'a pas, écrite depuis son
/// appelant selon la règle du tri des enregistrements (RecordSortComparer) : un champ sans tri ne départage rien, un tri
/// croissant compare les valeurs selon le type du champ, tout autre tri les compare en sens inverse.
/// </summary>
internal sealed partial class HierarchicalSortComparer
{
    private static Tuple<int, Comparison<object>> CreerComparaison(IMyIndex<IReadOnlyChampTriHierarchique> champ)
    {
        EnumChamp type = champ.Element.Type;
        Comparison<object> comparaison = champ.Element.TypeTri switch
        {
            EnumTri.Aucun => (x, y) => 0,
            EnumTri.Croissant => (x, y) => ChampTypeHelper.CompareTo(type, x, y),
            _ => (x, y) => ChampTypeHelper.CompareTo(type, y, x),
        };
        return Tuple.Create(champ.Index, comparaison);
    }
}
