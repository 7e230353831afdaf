/*
 * Helpers that start a Task without awaiting it at the call site. SafeFireAndForget passes a fault
 * to onException when one is given. Otherwise, as with FireAndForget, the exception escapes the
 * async void method.
 */
using System;
using System.Threading.Tasks;

namespace GalroVik.RUI.VueModele {
  public static class TaskExtensions {
    #region Public Methods

    public static async void SafeFireAndForget(this Task task, bool continueOnCapturedContext = true, Action<Exception> onException = null) {
      try {
        await task.ConfigureAwait(continueOnCapturedContext);
      } catch (Exception ex) when (onException != null) {
        onException?.Invoke(ex);
      }
    }
    #endregion Public Methods

    #region Internal Methods

    internal static async void FireAndForget(Task task) {
      await task;
    }
    #endregion Internal Methods
  }
}
