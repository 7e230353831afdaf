using System.Windows.Input;

namespace GalroVik.RUI.VueModele
{
  /// <summary>
  /// Weak references to the CanExecuteChanged handlers of the delegate commands, so a command does not keep its
  /// views alive, and their hook on CommandManager.RequerySuggested.
  /// </summary>
  internal static class CommandManagerHelper
  {
    internal static void CallWeakReferenceHandlers(List<WeakReference> handlers)
    {
      if (handlers == null)
        return;
      // Copied first: a handler may add or remove handlers while it runs.
      var vivants = new List<EventHandler>(handlers.Count);
      for (int i = handlers.Count - 1; i >= 0; i--)
      {
        if (handlers[i].Target is EventHandler handler)
          vivants.Add(handler);
        else
          handlers.RemoveAt(i);
      }
      for (int i = vivants.Count - 1; i >= 0; i--)
        vivants[i](null, EventArgs.Empty);
    }

    internal static void AddHandlersToRequerySuggested(List<WeakReference> handlers)
    {
      if (handlers == null)
        return;
      foreach (var reference in handlers)
        if (reference.Target is EventHandler handler)
          CommandManager.RequerySuggested += handler;
    }

    internal static void RemoveHandlersFromRequerySuggested(List<WeakReference> handlers)
    {
      if (handlers == null)
        return;
      foreach (var reference in handlers)
        if (reference.Target is EventHandler handler)
          CommandManager.RequerySuggested -= handler;
    }

    internal static void AddWeakReferenceHandler(ref List<WeakReference> handlers, EventHandler handler, int defaultListSize)
    {
      handlers ??= defaultListSize > 0 ? new List<WeakReference>(defaultListSize) : new List<WeakReference>();
      handlers.Add(new WeakReference(handler));
    }

    internal static void RemoveWeakReferenceHandler(List<WeakReference> handlers, EventHandler handler)
    {
      if (handlers == null)
        return;
      for (int i = handlers.Count - 1; i >= 0; i--)
      {
        if (handlers[i].Target is not EventHandler existant || existant == handler)
          handlers.RemoveAt(i);
      }
    }
  }
}
