namespace ODataProvider
{
  /// <summary>
  /// Plain flag holder; IsSynced and IsValid start true.
  /// </summary>
  internal sealed class ViewFlags
  {
    public bool IsDeleted;
    public bool IsModified;
    public bool IsNew;
    public bool IsSynced = true;
    public bool IsValid = true;
  }
}
