using System.ComponentModel;

namespace GalroVik.RUI.VueModele.Interface
{
  /// <summary>
  /// View model of the RUI layer (VueModeleBase); the generic IVueModeleBase&lt;T&gt; of MyKernel.RUI adds the bound object.
  /// </summary>
  public interface IVueModeleBase : INotifyPropertyChanged
  {
  }
}
