/*
 * Adds a sort index to a subtotal-bearing indicator field used in listings.
 */
namespace MyBuilder.Engine.Interface;

public interface IChampListingSousTotal : IChampIndicateurSousTotal
{
    int IndexTri { get; }
}
