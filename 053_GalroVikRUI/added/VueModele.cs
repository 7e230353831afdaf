using System.Diagnostics;

namespace GalroVik.RUI.VueModele
{
  public sealed partial class DelegateCommandAsync
  {
    /// <summary>Cancels the running execution (Cancel).</summary>
    public CancellationTokenSource TokenSource;
  }

  public sealed partial class AbortableBackgroundWorker
  {
    private readonly Stopwatch _chronometre = Stopwatch.StartNew();

    /// <summary>Seconds since the task was created, shown beside its description while it runs.</summary>
    internal double TempsDeTachePourIsBusy() => _chronometre.Elapsed.TotalSeconds;
  }
}
