/*
 * Presents a list of ChampCalculedReport as ChampCalculedReportComplementVM items built by
 * VueModeleFactory. Unlike its sibling collections, it can defer population, which is chosen by
 * the caller through a constructor flag.
 */
using MyBuilder.BI.BI.Classe;
using MyKernel.RUI.VueModele;
using System.Collections.Generic;
using GalroVik.RUI.VueModele.Interface;

namespace MyBuilder.RUI.VueModele
{
    public sealed class MyObservableChampCalculedReportComplementCollection : MyObservableVueModeleCollectionSimpleBase<ChampCalculedReportComplementVM, ChampCalculedReport>
    {
        private readonly ComplementModeleVM _complementModeleVM;
        private readonly ISelecteur _selecteur;

        internal MyObservableChampCalculedReportComplementCollection(List<ChampCalculedReport> listeSource, bool peuplerImmediatement, ComplementModeleVM complementModeleVM, ISelecteur selecteur):base(listeSource)
        {
            _selecteur = selecteur;
            _complementModeleVM = complementModeleVM;
            // When the flag is false, the collection stays empty until something later calls
            // PeuplerCollection; the fields are still set, so a later conversion has what it
            // needs.
            if(peuplerImmediatement)
                PeuplerCollection();
        }
        #region Méthodes surchargées

        public override ChampCalculedReportComplementVM Convertir(ChampCalculedReport objet)
        {
            return VueModeleFactory.CreerChampCalculedReportComplementVM( objet, _complementModeleVM , _selecteur);
        }

        #endregion
    }

}
