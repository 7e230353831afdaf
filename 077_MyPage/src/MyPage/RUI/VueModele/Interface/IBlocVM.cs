namespace MyPage.RUI.VueModele.Interface;

/// <summary>
/// Defines the <see cref="IBlocVM" />.
/// </summary>
public interface IBlocVM : VelmeRex.BI.Interface.IBloc, GalroVik.RUI.VueModele.Interface.ISelectable, GalroVik.RUI.VueModele.Interface.IOuvrable
{
    #region Properties

    /// <summary>
    /// Read-only state flags of a block as shown in the dashboard editor.
    /// </summary>
    public bool IsFantome { get; }

    public bool HasReport { get; }

    public bool HasTexte { get; }

    public bool IsCouperEnCours { get; }

    #endregion
}
