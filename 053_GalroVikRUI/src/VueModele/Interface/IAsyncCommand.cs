/*
 * ICommand extensions whose execution can be awaited as a Task with a cancellation token and
 * stopped through Cancel; the generic form also passes a typed parameter.
 */
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;

namespace GalroVik.RUI.VueModele.Interface
{
  public interface IAsyncCommand : ICommand
  {
    #region Methods

    Task ExecuteAsync(CancellationToken cancellation);
    void Cancel();

    #endregion Methods
  }

  public interface IAsyncCommand<T> : ICommand
  {
    #region Methods

    Task ExecuteAsync(T parameter, CancellationToken cancellation);
    void Cancel();

    #endregion Methods
  }
}
