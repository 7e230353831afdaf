/*
 * Exposes whether the implementing object runs as a simulation.
 */
namespace IxbeRix.RUI.VueModele.Interface
{
    public interface ISimulateur
    {
        bool IsSimulation { get; }
    }
}
