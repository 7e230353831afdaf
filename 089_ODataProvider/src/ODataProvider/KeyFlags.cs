/*
 * Three mutable key flags; only IsTransient starts false.
 */
namespace ODataProvider
{
  internal sealed class KeyFlags
  {
    public bool IsTransient;
    public bool IsQueued = true;
    public bool IsRetryable = true;
  }
}
