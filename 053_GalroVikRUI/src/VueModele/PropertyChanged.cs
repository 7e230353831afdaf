/*
 * Value that holds a view model and a property name, so the change notification can be raised
 * later through VueModeleBase.OnPropertyChanged.
 */
namespace GalroVik.RUI.VueModele
{
  public readonly struct PropertyChanged
  {
    private readonly VueModeleBase _vm;
    private readonly string _nomPropriete;
    #region Constructors

    public PropertyChanged(VueModeleBase vm, string nomPropriete) {
      _vm = vm;
      _nomPropriete = nomPropriete;
    }

    #endregion Constructors

    #region Public Methods

    public void DoPropertyChanged() {
      VueModeleBase.OnPropertyChanged(_vm, _nomPropriete);
    }
    #endregion Public Methods

  }
}
