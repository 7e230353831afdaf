/*
 * Builds a tile for a business item in two steps: the tile is created for the list first, then the
 * factory builds the item view model from that tile, and SetItemVM attaches the result to the
 * tile.
 */
using GalroVik.RUI.VueModele;

using MyKernel.BI.BI.Interface;
using MyKernel.RUI.VueModele.Interface;

using MyCore.FW.Helper;

using System;

namespace MyKernel.RUI.VueModele
{
    public static class TuileVMExtensions
    {
        #region Methods

        public static TuileVM<T, U> ToTuileVM<T, U>(this U itemBI, Func<TuileVM<T, U>, T> instancierItemVM, ListeTuileVM<T, U> liste)
            where T : VueModeleBase<U>, INom, ICommands
        {
            TuileVM<T, U> tuileVM   = new TuileVM<T, U>(liste);
            T itemVM                = instancierItemVM(tuileVM);

            tuileVM.SetItemVM(itemVM);
                
            return tuileVM;
        }

        #endregion Methods
    }
}
