/*
 * Event data carrying a selectable element and whether it was added to the selection, set once
 * when constructed.
 */
using System;
using GalroVik.RUI.VueModele.Interface;

namespace MyKernel.RUI.VueModele
{
    public sealed class SelectionEventArgs : EventArgs
    {
        private readonly bool _IsAjoutSelection;
        private readonly ISelectable _Element;

        internal SelectionEventArgs(ISelectable pElement, bool pIsAjoutSelection)
        {
            _IsAjoutSelection = pIsAjoutSelection;
            _Element = pElement;
        }

        public bool IsAjoutSelection => _IsAjoutSelection;

        public ISelectable Element => _Element;
    }
}
