/*
 * View model base that adds an overridable OnFermer closing hook whose default implementation does
 * nothing.
 */
using GalroVik.RUI.VueModele.Interface;

namespace GalroVik.RUI.VueModele
{
  public abstract class VueModeleBaseDC : VueModeleBase, IVueModeleBaseDC
  {
    #region Constructors

    protected VueModeleBaseDC() : base() {
    }

    #endregion Constructors

    #region Public Methods

    public virtual void OnFermer() {
    }

    #endregion Public Methods
  }
}
