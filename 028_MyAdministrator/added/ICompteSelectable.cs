using GalroVik.RUI.VueModele.Interface;

namespace MyAdministrator.RUI.VueModele
{
    /// <summary>
    /// A server or one of its accounts in the server accounts list, selected through one shared selector.
    /// </summary>
    public interface ICompteSelectable : ISelectable
    {
    }
}
