using MyKernel.BI.BI.MyEnum;

namespace MyBuilder.Engine.Interface;

/// <summary> Champ de type KPI </summary>
public interface IChampKPI
{
    /// <summary> Récupère le type de retour du calculateur de l'indicateur. </summary>
    /// <returns> Le type de retour du calculateur. </returns>
    EnumChamp GetTypeRetourCalculateur();
}
