/*
 * Waits on asynchronous work while on the UI thread by passing AsyncHelper a DoEvents callback
 * that pumps pending dispatcher messages.
 */
using System;
using System.Security.Permissions;
using System.Threading.Tasks;
using System.Windows.Threading;
using GalroVik.FW.Helper;

namespace GalroVik.RUI.Helper
{
  public static class ThreadingHelper
  {
    public static T CallAndWait<T>(Func<Task<T?>> fonction) => AsyncHelper.CallAndWait<T>(fonction, new Action(ThreadingHelper.DoEvents));

    public static void CallAndWait(Func<Task> fonction) => AsyncHelper.CallAndWait(fonction, new Action(ThreadingHelper.DoEvents));

    [SecurityPermission(SecurityAction.Demand, Flags = SecurityPermissionFlag.UnmanagedCode)]
    public static void DoEvents()
    {
      // ContinueFrame is queued at Background priority. PushFrame's nested loop therefore
      // processes all pending higher-priority items first; then ContinueFrame clears Continue and
      // the frame exits.
      DispatcherFrame frame = new DispatcherFrame();
      Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background, new DispatcherOperationCallback(ThreadingHelper.ContinueFrame), (object) frame);
      Dispatcher.PushFrame(frame);
    }

    internal static object? ContinueFrame(object frame)
    {
      ((DispatcherFrame) frame).Continue = false;
      return null;
    }
  }
}
