using MyKernel.BI.BI.MyEnum;

namespace MyBuilder.BI.BI.Classe
{
    /// <summary>
    /// Champ d'un report maître dont les valeurs filtrent ses reports détail (ChampReport
    /// implements it; the dashboard engine formats each master value by the field's type).
    /// </summary>
    public interface IChampMaitreDetail
    {
        EnumChamp Type { get; }
        string Identifiant { get; }
    }
}
