/*
 * Runs delegates on the current Application's dispatcher, at Send priority unless another priority
 * is given. When Application.Current is null, nothing runs and the Func overload returns default.
 * Invoquer blocks until the delegate has run, the async methods await it, and BeginInvoquer only
 * queues it.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;

namespace GalroVik.RUI.Helper
{
  public static class MyAppDispatcherHelper
  {
    public static void Invoquer(Action action, DispatcherPriority dispatcherPriority = DispatcherPriority.Send)
    {
      ((DispatcherObject) Application.Current)?.Dispatcher.Invoke(dispatcherPriority, (Delegate) action);
    }

    public static T? Invoquer <T> (this Func<T?> func, DispatcherPriority dispatcherPriority = DispatcherPriority.Send)
    {
      DispatcherObject current = (DispatcherObject) Application.Current;
      return current == null ? default (T) : (T) current.Dispatcher.Invoke(dispatcherPriority, (Delegate) func);
    }

    /// <summary>
    /// Invokes func with default(T) as its argument and discards the returned U.
    /// </summary>
    public static void Invoquer <T, U>(Func<T, U> func, DispatcherPriority dispatcherPriority = DispatcherPriority.Send)
    {
      ((DispatcherObject) Application.Current)?.Dispatcher.Invoke(dispatcherPriority, (Delegate) func, (object) default (T));
    }

    /// <summary>
    /// Returns no task, so the caller gets control back at the await, possibly before the action
    /// has run.
    /// </summary>
    public static async void InvoquerAsync(Action action, DispatcherPriority dispatcherPriority = DispatcherPriority.Send)
    {
      if (Application.Current == null)
        return;
      await Application.Current.Dispatcher.InvokeAsync(action, dispatcherPriority);
    }

    /// <summary>
    /// Awaits the func result and then drops it; the returned Task only signals completion.
    /// </summary>
    public static async Task InvoquerAsync<T>(
      Func<T> func,
      DispatcherPriority dispatcherPriority = DispatcherPriority.Send)
    {
      if (Application.Current == null)
        return;
      await Application.Current.Dispatcher.InvokeAsync<T>(func, dispatcherPriority);
    }

    public static void BeginInvoquer(Action action, DispatcherPriority dispatcherPriority = DispatcherPriority.Send)
    {
      Application.Current?.Dispatcher.BeginInvoke(dispatcherPriority, (Delegate) action);
    }
  }
}
