/*
 * Four mutable constraint flags; IsInitialized and IsPooled start true, others false.
 */
namespace ODataProvider
{
  internal sealed class ConstraintFlags
  {
    public bool IsFrozen;
    public bool IsTrusted;
    public bool IsInitialized = true;
    public bool IsPooled = true;
  }
}
