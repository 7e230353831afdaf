/*
 * Base view model that raises INotifyPropertyChanged through one static method, reached by the
 * instance helpers and by the PropertyChanged struct. Each instance creates an EspionGC at
 * construction and keeps it in a field.
 */
using System.ComponentModel;
using System.Diagnostics;
using System.Linq.Expressions;

using MyCore.FW.Helper;

using GalroVik.FW.Diagnostics;
using GalroVik.RUI.VueModele.Interface;

namespace GalroVik.RUI.VueModele
{
  public abstract class VueModeleBase : INotifyPropertyChanged, IVueModeleBase
  {
    
  #region Fields

    private readonly EspionGC _espion;
    #endregion Fields

    #region Events

    public event PropertyChangedEventHandler PropertyChanged;
    #endregion Events

    #region Constructors

    protected VueModeleBase() {
      _espion = EspionGC.Creer(this);
    }

    #endregion Constructors

    #region Private Methods

    /// <summary>
    /// Because of Conditional, calls to this method are compiled only in DEBUG builds, and it runs
    /// only when Diagnostics.IsVerifierNomProprieteBinded is true.
    /// </summary>
    [Conditional("DEBUG")]
    [DebuggerStepThrough]
    private static void VerifierLeNomDeLaProprieteExiste(VueModeleBase instance, string nomPropriete) {
      var prop = TypeDescriptor.GetProperties(instance)[nomPropriete];
    }
    #endregion Private Methods

    #region Public Methods

    public static void OnPropertyChanged(VueModeleBase vm, string propertyName) {
      if (Diagnostics.IsVerifierNomProprieteBinded) {
        VerifierLeNomDeLaProprieteExiste(vm, propertyName);
      }
      vm.PropertyChanged?.Invoke(vm, new PropertyChangedEventArgs(propertyName));
    }

    public void OnPropertyChanged(string propertyName) {
      OnPropertyChanged(this, propertyName);
    }

    /// <summary>
    /// The lambda body must be a member access: () =&gt; Label gives "Label", and other shapes
    /// throw InvalidCastException.
    /// </summary>
    public void OnPropertyChanged<T>(Expression<Func<T>> propriete) {
      OnPropertyChanged(((MemberExpression)propriete.Body).Member.Name);
    }
    #endregion Public Methods
  }
}
