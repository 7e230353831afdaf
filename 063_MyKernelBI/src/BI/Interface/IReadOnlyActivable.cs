/*
 * Exposes a read-only flag that tells whether the object is active.
 */
namespace MyKernel.BI.BI.Interface
{
    public interface IReadOnlyActivable
    {
        bool IsActif { get; }
    }
}
