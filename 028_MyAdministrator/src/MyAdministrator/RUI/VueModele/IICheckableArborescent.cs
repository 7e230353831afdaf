/*
 * Tree variant of IICheckable whose check state can be null.
 */
using GalroVik.RUI.Composant.Interface;
using GalroVik.RUI.VueModele;
using GalroVik.RUI.VueModele.Helper;
using MyKernel.BI.BI.Interface;
using MyKernel.RUI.VueModele.Interface;

namespace MyAdministrator.RUI.VueModele
{
    public interface IICheckableArborescent : IICheckable
    {
        #region Properties

        /// <summary>
        /// Hides the settable bool IsChecked behind a read-only nullable one, so null is allowed as
        /// a third value.
        /// </summary>
        new bool? IsChecked { get; }

        #endregion
    }
}
