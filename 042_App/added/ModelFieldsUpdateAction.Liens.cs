using System.Collections.Generic;
using System.Linq;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;

/// <summary>
/// A group's place among the groups of a fields' tree: a model's warehouse table holds its destination fields' groups
/// in their order.
/// </summary>
internal sealed partial class ModelFieldsUpdateAction
{
    internal static int FindIndexDestination(ChampGroupe groupe, IEnumerable<ChampBase> champs)
        => champs.EnumererArbreChamp().OfType<ChampGroupe>().ToList().IndexOf(groupe);
}
