/*
 * Owner contract with one method, MettreAJourCompteursSurcharges, to refresh its counters.
 */
namespace MyKernel.RUI.VueModele.Interface;

public interface ISurchargesCountersOwner
{
    void MettreAJourCompteursSurcharges();
}
