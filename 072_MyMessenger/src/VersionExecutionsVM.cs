/*
 * Read-only view model pairing a version string and a description with an observable list of timed
 * execution entries. The list starts empty; callers fill Executions, and bindings observe its
 * changes.
 */
using GalroVik.RUI.VueModele;

internal sealed class VersionExecutionsVM : VueModeleBase
{
  private readonly string _Version;
  private readonly string _Description;
  private readonly System.Collections.ObjectModel.ObservableCollection<TimedGuidItem> _ListExecutions;

  public VersionExecutionsVM(string version, string description)
  {
    _Version = version;
    _Description = description;
    _ListExecutions = new System.Collections.ObjectModel.ObservableCollection<TimedGuidItem>();
  }

  public string Version => _Version;

  public string Description => _Description;

  public System.Collections.ObjectModel.ObservableCollection<TimedGuidItem> Executions => _ListExecutions;
}
