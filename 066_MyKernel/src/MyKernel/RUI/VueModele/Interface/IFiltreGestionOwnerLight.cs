/*
 * Owner contract with one method, UpdateListesFiltres, to refresh its filter lists.
 */
namespace MyKernel.RUI.VueModele.Interface;

public interface IFiltreGestionOwnerLight
{
    void UpdateListesFiltres();
}
