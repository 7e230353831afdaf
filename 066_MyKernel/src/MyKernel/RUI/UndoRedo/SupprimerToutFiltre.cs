/*
 * Removes every plain filter that sits directly in the root group, as one undoable action. Groups
 * and their contents stay untouched. The removed filters are kept in a list, so undo can append
 * them back, and the owner's filter lists are refreshed after each direction.
 */
using MyCore.FW.Classe;
using GalroVik.FW.Extension;
using GalroVik.FW.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Interface;
using MyTranslation.FW;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MyKernel.RUI.UndoRedo
{
    public sealed class SupprimerToutFiltre : UndoRedoBase
    {
        private readonly FiltreGroupeVM _racine;
        private readonly IFiltreGestionOwnerLight _filtreGestion;
        private readonly List<IFiltreBaseVM<FiltreBase>> _filtresSupprimes;

        public SupprimerToutFiltre(FiltreGroupeVM racine, IFiltreGestionOwnerLight filtreGestion)
        {
            _racine = racine;
            _filtreGestion = filtreGestion;
            _filtresSupprimes = new List<IFiltreBaseVM<FiltreBase>>();
        }

        protected override void InternalDo()
        {
            // Cleared first so a redo records afresh what is present now.
            _filtresSupprimes.Clear();
            // ToList takes a snapshot, because removing filters while enumerating Liste itself
            // would change the collection being read.
            foreach (IFiltreBaseVM<FiltreBase> n in _racine.Liste.Where(f => !(f is FiltreGroupeVM)).ToList())
            {
                _filtresSupprimes.Add(n);
            }
            foreach (IFiltreBaseVM<FiltreBase> t in _filtresSupprimes)
            {
                _racine.RemoveFiltre(t);
            }
            _filtreGestion.UpdateListesFiltres();
        }

        protected override void InternalUnDo()
        {
            foreach (IFiltreBaseVM<FiltreBase> n in _filtresSupprimes)
            {
                // Each filter is appended at the end of the root's list in its original relative
                // order. Groups that came after them now come before.
                _racine.AjouterFiltre(n, _racine.Liste.Count);
            }
            _filtresSupprimes.Clear();
            _filtreGestion.UpdateListesFiltres();
        }

        protected override Boolean InternalIsUtile()
        {
            // Counts groups as well, so a root holding only groups still yields a recorded action
            // that removes nothing.
            return _racine.Liste.Count > 0;
        }

        public override String GetLibelle()
        {
            return Traduction.rs_SupprimerToutFiltre;
        }
    }
}
