/*
 * Presents the LiaisonDetail entries of a single link as LiaisonDetailVM items. Each detail view
 * model is built with the parent LiaisonVM, the table provider and the selector stored by the
 * constructor.
 */
using MyBuilder.BI.BI.Classe;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.View;
using System.Collections.Generic;
using GalroVik.RUI.VueModele.Interface;

namespace MyBuilder.RUI.VueModele
{
    public sealed class MyObservableLiaisonDetailCollection:MyObservableVueModeleCollectionSimpleBase<LiaisonDetailVM, LiaisonDetail>
    {
        #region constructeur
        private readonly ITableLiaisonProvider  _tableLiaisonProvider;
        private readonly LiaisonVM      _liaisonVM;
        private readonly ISelecteur     _selecteur;

        internal MyObservableLiaisonDetailCollection(List<LiaisonDetail> listeSource, ITableLiaisonProvider tableLiaisonProvider, LiaisonVM liaisonVM, ISelecteur selecteur):base(listeSource)
        {
            _selecteur = selecteur;
            _tableLiaisonProvider = tableLiaisonProvider;
            // The parent link view model is stored before population, so every detail created by
            // Convertir gets it as its first argument.
            _liaisonVM = liaisonVM;

            PeuplerCollection();
        }
        #endregion
        public override LiaisonDetailVM Convertir(LiaisonDetail objet)
        {
            return new LiaisonDetailVM(_liaisonVM, objet, _tableLiaisonProvider, _selecteur);
        }
    }
}
