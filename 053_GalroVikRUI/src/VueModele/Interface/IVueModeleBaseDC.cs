namespace GalroVik.RUI.VueModele.Interface
{
  /// <summary>
  /// View model told when its context closes.
  /// </summary>
  public interface IVueModeleBaseDC : IVueModeleBase
  {
    #region Methods
    /// <summary>
    /// Action on context closing is needed
    /// </summary>
    void OnFermer();

    #endregion Methods
  }
}
