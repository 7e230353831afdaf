/*
 * Base ribbon data object whose Label raises PropertyChanged only when the value actually changes,
 * using a property name computed once for the type.
 */
using System.Linq.Expressions;

using MyCore.FW.Helper;

namespace GalroVik.RUI.VueModele.RibbonVueModele
{
  public class ControlData : VueModeleBase
  {
    #region Fields

    private static readonly string _labelPropertyName = ReflexionHelper<ControlData>.GetNomMembreAvecAjout(p => p.Label);
    #endregion Fields

    #region Properties

    public string Label {
      get => _label;
      set {
        if (_label != value) {
          _label = value;
          OnPropertyChanged(_labelPropertyName);
        }
      }
    }
    #endregion Properties
    private string _label;
  }
}
