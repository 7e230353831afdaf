using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.RUI.VueModele.Interface;

namespace MyAdministrator.RUI.VueModele.Interface
{
    /// <summary>
    /// The owner of a user's filters: refreshes them and names the new ones.
    /// </summary>
    public interface IProprietesUtilisateurBaseVM : IFiltreGestionOwnerLight, IGenerateurIdentifiant<FiltreBase>
    {
    }
}
