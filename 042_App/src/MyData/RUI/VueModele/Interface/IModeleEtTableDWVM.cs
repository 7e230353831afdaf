/*
 * Lets a view model hand back its underlying IModeleEtTableDW object.
 */
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;

namespace MyData.RUI.VueModele.Interface
{
    public interface IModeleEtTableDWVM
    {
        IModeleEtTableDW GetModeleEtTableDW();

    }
}
