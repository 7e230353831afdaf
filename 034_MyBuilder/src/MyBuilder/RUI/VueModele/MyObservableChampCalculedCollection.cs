/*
 * Wraps a list of ChampCalculed in an observable collection of ChampCalculedVM, each built by
 * Convertir from the shared complement view model and selector. The constructor keeps its own
 * reference to the source list so that SortByName can reorder the model data and the view
 * together.
 */
using MyBuilder.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.View;
using System.Collections.Generic;
using GalroVik.RUI.VueModele.Interface;

namespace MyBuilder.RUI.VueModele
{
    public sealed partial class MyObservableChampCalculedCollection : MyObservableVueModeleCollectionSimpleBase<ChampCalculedVM, ChampCalculed>
    {
        private readonly ComplementModeleVM _complementModeleVM;
        private readonly ISelecteur _selecteur;
        /// <summary>
        /// This is the same list instance given to the base constructor, so sorting it reorders the
        /// model data itself.
        /// </summary>
        private readonly List<ChampCalculed> _ListBase;

        internal MyObservableChampCalculedCollection(List<ChampCalculed> listeSource, ComplementModeleVM complementModeleVM, ISelecteur selecteur):base(listeSource)
        {
            _selecteur = selecteur;
            _ListBase = listeSource;
            _complementModeleVM = complementModeleVM;
            PeuplerCollection();
        }

        #region Méthode internes

        internal void SortByName()
        {
            // The model list is sorted first and then the view with the same comparer, so both end
            // up in the same order.
            _ListBase.Sort( Comparers.ComparateurNom );
            this.Trier( Comparers.ComparateurNom);
        }

        #endregion

        #region Méthodes surchargées

        public override ChampCalculedVM Convertir( ChampCalculed objet )
        {
            return new ChampCalculedVM(objet, _complementModeleVM, _selecteur );
        }
        #endregion
    }

}
