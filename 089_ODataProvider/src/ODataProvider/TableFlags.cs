namespace ODataProvider
{
  /// <summary>
  /// Plain flag holder; IsActive and IsPersistent start true.
  /// </summary>
  internal sealed class TableFlags
  {
    public bool IsHighlighted;
    public bool IsCollapsed;
    public bool IsActive = true;
    public bool IsPersistent = true;
  }
}
