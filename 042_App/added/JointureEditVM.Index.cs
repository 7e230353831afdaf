using System.Linq;
using MyData.RUI.VueModele;
using MyKernel.BI.BI.MyEnum;
using MyKernel.RUI.VueModele;

/// <summary>
/// The index kind that the join's dialog shows first for each joined field: its primary key, its index, or none.
/// </summary>
internal sealed partial class JointureEditVM
{
    private NommableValeurTraduisibleVM<EnumIndexChamp> GetIndexChamp(ChampTableVM champ)
    {
        EnumIndexChamp index = champ.IsClePrimaire ? EnumIndexChamp.ClePrimaire : champ.IsIndex ? EnumIndexChamp.Index : EnumIndexChamp.Aucun;
        return ListeIndexCle.First(entree => entree.Valeur == index);
    }
}
