/*
 * Presents a list of SourceLocale as SourceLocaleVM items, each built with the configuration
 * manager view model and the shared single-selection selector. Its constructor is public, while
 * the sibling collections use internal ones.
 */
using MyBuilder.BI.BI.Classe;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Interface;
using System.Collections.Generic;

namespace MyBuilder.RUI.VueModele
{
    public sealed class MyObservableSourceLocaleCollection : MyObservableVueModeleCollectionSimpleBase<SourceLocaleVM, SourceLocale>
    {
        #region constructeur
        private readonly ManagerConfigurationBuilderVM _managerConfigurationBuilderVM;

        private readonly SelecteurUnique<ISelectableProjetSourceVM> _selecteur;

        public MyObservableSourceLocaleCollection(List<SourceLocale> sourceOwner, ManagerConfigurationBuilderVM managerConfigurationBuilderVM, SelecteurUnique<ISelectableProjetSourceVM> selecteur)
            : base(sourceOwner)
        {
            _selecteur = selecteur;
            _managerConfigurationBuilderVM = managerConfigurationBuilderVM;
            // Population runs last, after both fields that Convertir reads have been assigned.
            PeuplerCollection();
        }
        #endregion
        #region Méthode chargée par la base

        public override SourceLocaleVM Convertir(SourceLocale objet)
        {
            return new SourceLocaleVM(objet, _managerConfigurationBuilderVM, _selecteur);
        }
        #endregion
    }
}
