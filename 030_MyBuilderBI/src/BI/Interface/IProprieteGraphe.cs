/*
 * Copyable set of chart display properties. Graphic mode and chart position are read-only. The six
 * nullable colours, the border thickness and the rounded-corner flag can be set.
 */
using MyBuilder.BI.BI.MyEnum;
using MyKernel.BI.BI.Interface;
using MyTableur.FW.FW.MyEnum;

namespace MyBuilder.BI.BI.Interface;

public interface IProprieteGraphe : ICopyable
{
    #region Accesseurs

    bool IsModeGraphique { get; }
    EnumPositionGraphique PositionGraphe { get; }
    System.Drawing.Color? BackColor1 { get; set; }
    System.Drawing.Color? BackColor2 { get; set; }
    System.Drawing.Color? BorderColor { get; set; }
    System.Drawing.Color? TotalColor { get; set; }
    System.Drawing.Color? PositiveColor { get; set; }
    System.Drawing.Color? NegativeColor { get; set; }
    EnumEpaisseurBordure Border { get; set; }
    bool IsCoinsArrondi { get; set; }

    #endregion
}
