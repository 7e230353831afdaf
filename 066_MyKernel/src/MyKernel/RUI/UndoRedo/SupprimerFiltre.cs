/*
 * Removes one filter or filter group from its parent group as an undoable action. The constructor
 * can first climb to the highest ancestor group that would be left empty. It then records the
 * parent, the position and the parent's logical operator before anything changes. InternalDo
 * detaches the node, resets the operator when at most one child remains, then refreshes every
 * filter manager and re-checks the optional rules. InternalUnDo reinserts the node at the recorded
 * position and restores the recorded operator.
 */
using MyCore.FW.Classe;
using GalroVik.FW.Extension;
using GalroVik.FW.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Classe.Extension;
using MyKernel.BI.BI.MyEnum;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Interface;
using MyTranslation.FW;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace MyKernel.RUI.UndoRedo
{
    public sealed class SupprimerFiltre : UndoRedoBase
    {
        private readonly List<IFiltreGestion> _filtresGestions;

        private readonly ObservableCollection<RegleBase>? _reglesAVerifier;

        private readonly IFiltreBaseVM<FiltreBase> _filtre;

        private readonly Int32 _index;

        private readonly FiltreGroupeVM _parent;

        /// <summary>
        /// Optional callback that is told a filter's bound object is being removed or added, so
        /// impacts and dependencies can be updated.
        /// </summary>
        private readonly Action<FiltreBase, EnumActionDeMiseAJour>? _updateImpactEtDependance;

        private readonly EnumOperateurLogique _operateur;

        public SupprimerFiltre(IFiltreBaseVM<FiltreBase> filtre, List<IFiltreGestion> filtresGestions, Boolean isRemonterParent, ObservableCollection<RegleBase>? reglesAVerifier = null, Action<FiltreBase, EnumActionDeMiseAJour>? updateImpactEtDependance = null)
        {
            if (isRemonterParent)
            {
                // Climbs through groups that hold only this node, so deleting their last child
                // removes the whole empty group.
                filtre = RemonterParent(filtre);
            }
            _filtresGestions = filtresGestions;
            _reglesAVerifier = reglesAVerifier;
            _filtre = filtre;
            _parent = filtre.Parent;
            // Position captured at construction, before any removal, so undo can reinsert the node
            // where it was.
            _index = _parent.Liste.IndexOf(_filtre);
            _updateImpactEtDependance = updateImpactEtDependance;
            // Captured before InternalDo can force the operator to And, so undo can restore the
            // original value.
            _operateur = _parent.GetOperateur();
        }

        private static IFiltreBaseVM<FiltreBase> RemonterParent(IFiltreBaseVM<FiltreBase> e)
        {
            // Climbs only while the parent group holds this single node and has a parent of its
            // own, so the top group is never returned. Example: filter F alone in group G, inside
            // root R whose Parent is null. For F, G.Parent is R and G has one child, so it
            // recurses on G. For G, R.Parent is null, so G is returned.
            if(e.Parent.Parent != null && e.Parent.Liste.Count == 1)
            {
                return RemonterParent((IFiltreBaseVM<FiltreBase>)e.Parent);
            }
            return e;
        }

        protected override void InternalDo()
        {
            // The impact callback is told Remove while the filter is still in its group, and Add
            // once undo has restored it.
            _updateImpactEtDependance?.Invoke(_filtre.ObjetBinded, EnumActionDeMiseAJour.Suppression);
            _parent.RemoveFiltre(_filtre);
            // With zero or one child left, the operator has no meaning, so it is reset to And.
            if (_parent.Liste.Count <= 1)
            {
                _parent.SetOperateur(EnumOperateurLogique.And);
            }
            MettreAJourFiltresGestions();
            ObservableCollection<RegleBase>? n = _reglesAVerifier;
            if (n == null)
            {
                return;
            }
            RegleHelper.Verifier(n);
        }

        protected override void InternalUnDo()
        {
            // Reinserts at the saved index, which matches the list as it was before removal if no
            // other change came between.
            _parent.AjouterFiltre(_filtre, _index);
            _parent.SetOperateur(_operateur);
            MettreAJourFiltresGestions();
            _updateImpactEtDependance?.Invoke(_filtre.ObjetBinded, EnumActionDeMiseAJour.Ajout);
            ObservableCollection<RegleBase>? n = _reglesAVerifier;
            if (n == null)
            {
                return;
            }
            RegleHelper.Verifier(n);
        }

        private void MettreAJourFiltresGestions()
        {
            if (_filtresGestions != null)
            {
                foreach (IFiltreGestion t in _filtresGestions)
                {
                    // Null entries in the manager list are skipped.
                    t?.UpdateListesFiltresEtVerifier();
                }
            }
        }

        protected override Boolean InternalIsUtile()
        {
            // A removal is always recorded in the history.
            return true;
        }

        public override String GetLibelle()
        {
            if (_filtre is FiltreGroupeVM)
            {
                return Traduction.rs_SupprimerGroupeFiltre;
            }
            if (_filtre is FiltreVM)
            {
                return Traduction.rs_SupprimerFiltre;
            }
            // Only the two known view-model kinds have a label; any other type raises an internal
            // error naming that type.
            throw new InterneException(String.Format(TextLookup.abt(1998385522), _filtre.GetType()));
        }
    }
}
