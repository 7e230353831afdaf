using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;

namespace MyBuilder.Engine.Interface;

/// <summary>
/// Champ maître d'un maître-détail (written from its callers: ChampReport implements it, the dashboard engine
/// reads the field's identifier and its type to format the selected master values).
/// </summary>
public interface IChampMaitreDetail
{
    EnumChamp Type { get; }

    Champ Champ => (Champ)this;
}
