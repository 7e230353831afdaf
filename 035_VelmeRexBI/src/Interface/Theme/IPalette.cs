/*
 * Declares a palette with a name, a flag and three trend colours, and a helper that compares two
 * palettes while allowing null.
 */
using VelmeRex.BI.Classe.Theme;
using GalroVik.FW.Interface;
using MyKernel.BI.BI.Interface;
using MyPersistance.FW.Persistance.Interface;

namespace VelmeRex.BI.Interface.Theme;

public partial interface IPalette : ITheme, IIdentifiable, IEquatable<IPalette>, IEnregistrable, ICopyable
{
    string Nom { get; }
    bool IsPaletteTelbeZa { get; }
    CouleurTheme TendancePositive { get; }
    CouleurTheme TendanceNeutre { get;}
    CouleurTheme TendanceNegative { get; }
    /// <summary>
    /// Explicit members cannot be called by their own name here, so this call goes to object.Equals
    /// and implementers decide equality by overriding it.
    /// </summary>
    bool IEquatable<IPalette>.Equals(IPalette? x) => Equals(x);
}

public static class PaletteHelper
{
    /// <summary>
    /// Two nulls are equal and a null first palette never matches a non-null one; otherwise the
    /// first palette's Equals decides, even when pal2 is null.
    /// </summary>
    public static bool IsEqual(this IPalette? pal1, IPalette? pal2) => pal1 is null && pal2 is null || pal1 is not null && pal1.Equals(pal2);
}
