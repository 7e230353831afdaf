using System.Drawing;
using MyTableur.FW.FW.MyEnum;
using VelmeRex.BI.Classe.Theme.Nuancier;

namespace VelmeRex.BI.Interface.Theme
{
    /// <summary>
    /// An alert of a dashboard field as the alert engine (037's MoteurAlertesCenter) reads it and AlerteCenter
    /// implements it: its rule, its two thresholds, and its background and text colours taken from the theme's swatches.
    /// </summary>
    public interface IAlerteCenter
    {
        EnumAlerteAvanced TypeAlerteAvancee { get; }
        string Detail1 { get; }
        string Detail2 { get; }
        Color GetCouleurFond(NuancierAlerte nuancier);
        Color GetCouleurTexte(NuancierAlerte nuancier);
    }

    /// <summary>A field with alerts as the alert engine (037's MoteurAlertesCenter) reads it: its position in the records and its alerts.</summary>
    public interface IChampAlerte
    {
        int ID { get; }
        IReadOnlyCollection<IAlerteCenter> Alertes { get; }
    }
}
