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

    /// <summary>
    /// Drawn as one of the cells of the grid's multiple selection.
    /// </summary>
    public bool IsSelectedMulti { get; set; }

    #endregion

    #region Methods

    /// <summary>
    /// The grid reads the block's height (its rows) again from the view model.
    /// </summary>
    public void SynchroniserHauteurAvecBlocVM();

    /// <summary>
    /// The block lets go of its report's view models when a merge takes it out of the grid.
    /// </summary>
    public void DetruireReport();

    /// <summary>
    /// The block builds its report's view models again once it is back in the grid.
    /// </summary>
    public void GetReport();

    #endregion
}
