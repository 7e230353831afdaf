/*
 * Six flags: IsSearchable, IsEditable and IsVisibleInList start true; the rest false.
 */
namespace ODataProvider
{
  internal sealed class FieldFlags
  {
    public bool IsNullable;
    public bool IsUnique;
    public bool IsIndexed;
    public bool IsSearchable = true;
    public bool IsEditable = true;
    public bool IsVisibleInList = true;
  }
}
