/*
 * Presents a list of ServeurLocal as ServeurLocalVM items. Each one shares the configuration
 * manager view model and a single-selection selector typed on ISelectableProjetSourceVM, which
 * local sources also use.
 */
using MyBuilder.BI.BI.Classe;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Interface;
using MyKernel.RUI.VueModele.View;
using System.Collections.Generic;

namespace MyBuilder.RUI.VueModele
{
    public sealed class MyObservableServeurLocalCollection : MyObservableVueModeleCollectionSimpleBase<ServeurLocalVM, ServeurLocal>
    {
        #region constructeur
        private readonly ManagerConfigurationBuilderVM _managerConfigurationBuilderVM;

        /// <summary>
        /// Because the selector is typed on the shared interface, a server and a local source built
        /// with the same selector instance can take part in one selection.
        /// </summary>
        private readonly SelecteurUnique<ISelectableProjetSourceVM> _selecteur;

        internal MyObservableServeurLocalCollection(List<ServeurLocal> listeSource, ManagerConfigurationBuilderVM managerConfigurationBuilderVM, SelecteurUnique<ISelectableProjetSourceVM> selecteur):base(listeSource)
        {
            _selecteur = selecteur;
            _managerConfigurationBuilderVM = managerConfigurationBuilderVM;

            PeuplerCollection();
        } 
        #endregion
        public override ServeurLocalVM Convertir(ServeurLocal objet)
        {
            return new ServeurLocalVM(objet, _managerConfigurationBuilderVM, _selecteur);
        }
    }
}
