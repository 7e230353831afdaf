using GalroVik.RUI.VueModele.Interface;
using MyKernel.BI.BI.Interface;

namespace MyData.RUI.VueModele.Interface
{
    /// <summary>
    /// An item of the database explorer's tree (a connection, a database, a table): selectable,
    /// opened, named and found by the search.
    /// </summary>
    public interface IItemExplorateur : ISelectable, IOuvrable, INom, IRecherchable
    {
    }
}
