using System;
using GalroVik.FW.Interface;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Execution.Helper;

/// <summary>
/// La comparaison d'une colonne de la clé de tri, pièce du comparateur, selon
/// la règle du tri des enregistrements (RecordSortComparer) : un champ sans tri ne départage rien, un tri
/// croissant compare les valeurs selon le type du champ, tout autre tri les compare en sens inverse.
/// </summary>
internal sealed partial class HierarchicalSortComparer
{
    private static Tuple<int, Comparison<object>> CreerComparaison(IMyIndex<IReadOnlyChampTriHierarchique> champ)
    {
        EnumChamp type = champ.Element.Type;
        // sans type de champ (Vide), les valeurs se comparent telles quelles
        Comparison<object> comparer = type == EnumChamp.Vide ? System.Collections.Generic.Comparer<object>.Default.Compare : (x, y) => ChampTypeHelper.CompareTo(type, x, y);
        Comparison<object> comparaison = champ.Element.TypeTri switch
        {
            EnumTri.Aucun => (x, y) => 0,
            EnumTri.Croissant => comparer,
            _ => (x, y) => comparer(y, x),
        };
        return Tuple.Create(champ.Index, comparaison);
    }
}
