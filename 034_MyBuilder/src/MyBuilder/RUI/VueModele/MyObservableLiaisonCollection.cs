/*
 * Presents a list of Liaison as LiaisonVM items, passing each one the table provider and selector
 * given to the constructor.
 */
using MyBuilder.BI.BI.Classe;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.View;
using System.Collections.Generic;
using GalroVik.RUI.VueModele.Interface;

namespace MyBuilder.RUI.VueModele
{
    public sealed class MyObservableLiaisonCollection:MyObservableVueModeleCollectionSimpleBase<LiaisonVM,Liaison>
    {
        #region constructeur
        private readonly ITableLiaisonProvider _tableLiaisonProvider;
        private readonly ISelecteur _selecteur;

        internal MyObservableLiaisonCollection(List<Liaison> listeSource, ITableLiaisonProvider tableLiaisonProvider, ISelecteur selecteur):base(listeSource)
        {
            _selecteur = selecteur;
            // Both fields are set before PeuplerCollection, so any conversion it triggers already
            // has the provider and selector.
            _tableLiaisonProvider = tableLiaisonProvider;

            PeuplerCollection();
        } 
        #endregion
        public override LiaisonVM Convertir(Liaison objet)
        {
            return new LiaisonVM(objet, _tableLiaisonProvider, _selecteur);
        }
    }
}
