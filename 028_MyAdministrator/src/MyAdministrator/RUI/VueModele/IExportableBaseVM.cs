/*
 * Contract for an exportable item that is covariant in T, where T must implement INom. It adds
 * select and deselect calls, a nullable check result, enumeration of exportable items and a
 * tooltip description.
 */
using MyKernel.BI.BI.Interface;
using MyKernel.RUI.VueModele.Interface;
using System.Collections.Generic;

namespace MyAdministrator.RUI.VueModele
{
    public interface IExportableBaseVM<out T> : IExtensionItemBaseVM, IVueModeleBase<T> where T : INom
    {
        #region Methods

        void Selectionner();

        void DeSelectionner();

        bool? IsItemChecked();

        IEnumerable<IExportableBaseVM<T>> Enumerer();

        #endregion

        #region Properties

        string DescriptionToolTip { get; }

        #endregion
    }
}
