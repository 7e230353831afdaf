/*
 * Four mutable index flags; IsAttached and IsCached start true, others false.
 */
namespace ODataProvider
{
  internal sealed class IndexFlags
  {
    public bool IsLoaded;
    public bool IsDetached;
    public bool IsAttached = true;
    public bool IsCached = true;
  }
}
