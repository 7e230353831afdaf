/*
 * Contract exposing a single read-only name string, NomDelivery, to implementers' callers.
 */
namespace MyKernel.RUI.Commun;

public interface IDelivery
{
    string NomDelivery { get; }
}
