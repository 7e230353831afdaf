namespace ODataProvider
{
  /// <summary>
  /// Plain flag holder; only IsExpanded starts true.
  /// </summary>
  internal sealed class RowFlags
  {
    public bool IsLocked;
    public bool IsDirty;
    public bool IsSelected;
    public bool IsExpanded = true;
  }
}
