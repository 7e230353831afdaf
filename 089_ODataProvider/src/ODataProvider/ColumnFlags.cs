/*
 * Six mutable column flags; IsVisible and IsSortable start true, others false.
 */
namespace ODataProvider
{
  internal sealed class ColumnFlags
  {
    public bool IsEnabled;
    public bool IsRequired;
    public bool IsHidden;
    public bool IsReadOnly;
    public bool IsVisible = true;
    public bool IsSortable = true;
  }
}
