/*
 * Wraps a group of filters for the UI: the group's model list is exposed as an observable
 * collection of child view-models. A second collection, ArbreAvecAffiche, mirrors it for display,
 * with a FiltreAfficheVM separator between every two neighbouring filters. Adding, removing and
 * moving a filter edit both collections in step, so that with n filters the display collection
 * holds 2n-1 items in the order filter, separator, filter. After each such change the
 * compatibility rule is re-checked and NotifyParentChanged climbs the chain of parent groups.
 * Validation gathers the group's own result and its children's failures into one result.
 */
using MyCore.FW.Helper;
using MyException.FW.Classe;
using GalroVik.FW;
using GalroVik.FW.Interface;
using GalroVik.RUI.VueModele.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.MyManager.Classe;
using MyKernel.BI.Moteur.MyEnum;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele.Interface;
using MyKernel.RUI.VueModele.Regle;
using MyTranslation.FW;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq.Expressions;

namespace MyKernel.RUI.VueModele
{
    #region FiltreGroupeVM

    public sealed partial class FiltreGroupeVM : FiltreBaseVM<FiltreGroupe>, IMyGroupe<IFiltreBaseVM, FiltreGroupeVM, MyObservableFiltreBaseCollection>
    {

        #region Membres de la classe

        /// <summary>
        /// Fixed at construction and handed to the child collection; read back through
        /// GetTypeExecution.
        /// </summary>
        private readonly EnumTypeExecution _typeExecution;
        private readonly MyObservableFiltreBaseCollection _liste;
        /// <summary>
        /// Display mirror of Liste with separators interleaved. It must stay in step with Liste,
        /// since AjouterFiltre, RemoveFiltre and MoveFiltre compute positions in it from a filter's
        /// place in Liste.
        /// </summary>
        private readonly ObservableCollection<IFiltreBaseVM> _arbreAvecAffiche;
        /// <summary>
        /// Optional text placed before the negation word in LibelleCompletGroupe.
        /// </summary>
        private readonly string _prefixeLibelleComplet;
        /// <summary>
        /// Name of LibelleCompletGroupe, raised when IsNot changes because that label reads IsNot.
        /// </summary>
        private static readonly string s_libelleCompletGroupeName = ReflexionHelper<FiltreGroupeVM>.GetNomMembreAvecAjout(o => o.LibelleCompletGroupe);
        private readonly RegleCompatibliteFiltre _regleCompatiblitesFiltres;
        #endregion

        #region Constructeurs

        public FiltreGroupeVM(
            FiltreGroupe objet,
            ManagerProjetClient manager,
            UndoRedoManager undoRedoManager,
            ISelecteur selecteur,
            Action updateNbreFiltres,
            Projet projet,
            bool isAutoriserPreviousRecord,
            bool isTraductionSQLPossible,
            EnumTypeExecution typeExecution,
            string prefixeLibelleComplet = "")
            : base(objet, undoRedoManager, selecteur)
        {
            _typeExecution = typeExecution;
            _prefixeLibelleComplet = prefixeLibelleComplet;
            // Built before the child collection, but checked only after the display list has been
            // filled.
            _regleCompatiblitesFiltres = new RegleCompatibliteFiltre(this, isTraductionSQLPossible);
            _liste = new MyObservableFiltreBaseCollection(
                ObjetBinded.Liste,
                manager,
                _UndoRedoManager,
                this,
                selecteur,
                updateNbreFiltres,
                projet,
                isAutoriserPreviousRecord,
                isTraductionSQLPossible,
                typeExecution);

            // Rebuilds the interleaved display list from the children already present: three
            // filters F0, F1, F2 give F0, separator, F1, separator, F2.
            _arbreAvecAffiche = new ObservableCollection<IFiltreBaseVM>();

            if (Liste.Count > 0)
            {
                ArbreAvecAffiche.Add((IFiltreBaseVM)Liste[0]);
                if (Liste.Count > 1)
                {
                    for (int ib = 1; ib < Liste.Count; ib++)
                    {
                        ArbreAvecAffiche.Add((IFiltreBaseVM)new FiltreAfficheVM(this, _UndoRedoManager, selecteur));
                        ArbreAvecAffiche.Add((IFiltreBaseVM)Liste[ib]);
                    }
                }
                // The rule is checked only when the group has children; an empty group skips it
                // here.
                RegleCompatiblitesFiltres.Verifier();
            }
            
            // Called in every case, so an empty group still notifies its parent chain.
            NotifyParentChanged();
        }

        #endregion

        #region Propriétés publiques

        internal EnumTypeExecution GetTypeExecution()
        {
            return _typeExecution;
        }

        /// <summary>
        /// Walks up the parent groups one by one; the top group, whose Parent is null, ends the
        /// chain.
        /// </summary>
        internal void NotifyParentChanged()
        {
            Parent?.NotifyParentChanged();
        }

        public MyObservableFiltreBaseCollection Liste
        {
            get
            {
                return _liste;
            }
        }
        /// <summary>
        /// Non-generic view of the same collection for the IMyGroupe interface.
        /// </summary>
        System.Collections.IList IMyGroupe.Liste
        {
            get
            {
                return _liste;
            }
        }

        /// <summary>
        /// Updates the display list first, while Liste.Count still holds the count before
        /// insertion, then the model list. With F0, F1 shown as F0, separator, F1, index 2 inserts
        /// a separator at 3 and the filter at 4, and index 1 inserts them at 1 and 2, giving F0,
        /// separator, new, separator, F1. The filter's parent is set last, after the rule check and
        /// the parent notification.
        /// </summary>
        public void AjouterFiltre(IFiltreBaseVM<FiltreBase> filtre, int index)
        {
            if (Liste.Count > 0)
            {
                // At the front the filter comes before its separator instead of after one.
                if (index == 0)
                {
                    ArbreAvecAffiche.Insert(0, (IFiltreBaseVM)filtre);
                    ArbreAvecAffiche.Insert(1, (IFiltreBaseVM)new FiltreAfficheVM(this, _UndoRedoManager, _Selecteur));
                }
                else
                {
                    ArbreAvecAffiche.Insert((index * 2 - 1), (IFiltreBaseVM)new FiltreAfficheVM(this, _UndoRedoManager, _Selecteur));
                    ArbreAvecAffiche.Insert((index * 2), (IFiltreBaseVM)filtre);
                }
            }
            else
            {
                ArbreAvecAffiche.Add((IFiltreBaseVM)filtre);
            }
            // An empty list takes the filter with Add, whatever index was given.
            if (Liste.Count == 0) Liste.Add(filtre);
            else Liste.Insert(index, filtre);
            RegleCompatiblitesFiltres.Verifier();
            NotifyParentChanged();
            ((IMyCompositeAvecSetParent<IFiltreBaseVM, FiltreGroupeVM, MyObservableFiltreBaseCollection>)filtre).SetParent(this);
        }

        /// <summary>
        /// The display list is edited before Liste.Remove, because the branch depends on the count
        /// before removal.
        /// </summary>
        internal void RemoveFiltre(IFiltreBaseVM<FiltreBase> filtre)
        {
            //pour éliminer le FiltreAfficheDeFin :
            if (Liste.Count > 1)
            {
                int index = ArbreAvecAffiche.IndexOf((IFiltreBaseVM)filtre);
                if (index == 0)
                {
                    // The separator at 1 is removed first so that index 0 still points at the
                    // filter.
                    ArbreAvecAffiche.RemoveAt(1);
                    ArbreAvecAffiche.RemoveAt(0);
                }
                else
                {
                    // Removes the filter, then the separator before it: F0, separator, F1,
                    // separator, F2 with F1 at 2 becomes F0, separator, F2.
                    ArbreAvecAffiche.RemoveAt(index);
                    ArbreAvecAffiche.RemoveAt(index - 1);
                }
            }
            else
            {
                //le filtre en cours de suppression est le dernier de la liste :
                ArbreAvecAffiche.Clear();
            }
            Liste.Remove(filtre);
            RegleCompatiblitesFiltres.Verifier();
            NotifyParentChanged();
        }


        /// <summary>
        /// Swaps the filter with its neighbour in Liste. In the display list it moves the filter
        /// two places, then moves the separator that slid into its old slot by one. Moving F0 down
        /// in F0, s, F1, s, F2: Move(0,2) gives s, F1, F0, s, F2, then Move(0,1) gives F1, s, F0,
        /// s, F2. No bound is checked, so the filter must have a neighbour in the chosen direction.
        /// </summary>
        internal void MoveFiltre(IFiltreBaseVM<FiltreBase> filtre, bool isDeplacerVersLeBas)
        {
            int index = Liste.IndexOf(filtre);
            Liste.Move(index, isDeplacerVersLeBas ? index + 1 : index - 1);

            int indexCollection = ArbreAvecAffiche.IndexOf((IFiltreBaseVM)filtre);
            ArbreAvecAffiche.Move(indexCollection, isDeplacerVersLeBas ? indexCollection + 2 : indexCollection - 2);
            ArbreAvecAffiche.Move(indexCollection, isDeplacerVersLeBas ? indexCollection + 1 : indexCollection - 1);

            RegleCompatiblitesFiltres.Verifier();
            NotifyParentChanged();
        }

        public ObservableCollection<IFiltreBaseVM> ArbreAvecAffiche
        {
            get
            {
                return _arbreAvecAffiche;
            }
        }

        public string LibelleCompletGroupe
        {
            get
            {
                // A non-empty prefix is followed by a space; with no prefix and IsNot false the
                // label is empty.
                string prefixe = string.IsNullOrEmpty(this._prefixeLibelleComplet) ? string.Empty : this._prefixeLibelleComplet + " ";

                string libelleNon = string.Empty;
                if (this.IsNot)
                {
                    libelleNon = Traduction.rs_Non.ToLower();
                }

                return prefixe + libelleNon;
            }
        }

        /// <summary>
        /// Only LibelleCompletGroupe is raised, as it is the property in this class that reads
        /// IsNot.
        /// </summary>
        protected override void OnPropertyChangedIsNot()
        {
            base.OnPropertyChanged(s_libelleCompletGroupeName);
        }

        internal EnumOperateurLogique GetOperateur()
        {
            return ObjetBinded.Operateur;
        }

        internal void SetOperateur(EnumOperateurLogique operateur)
        {
            ObjetBinded.Operateur = operateur;
        }

        public IEnumerable<IFiltreBaseVM> Enumerer() => Liste.Enumerer();

        public RegleCompatibliteFiltre RegleCompatiblitesFiltres
        {
            get
            {
                return _regleCompatiblitesFiltres;
            }
        }
        #endregion

        #region Implémentation de IReadOnlyCollection<IFiltreBaseVM>

        public IEnumerator<IFiltreBaseVM> GetEnumerator()
        {
            return Liste.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public int Count
        {
            get
            {
                return Liste.Count;
            }
        }

        #endregion

        #region Implémentation de IOuvrable

        /// <summary>
        /// Collects the base result and every failing child result from Liste, then folds the list
        /// into a single result with its success flag, message and detail. Successful results are
        /// not kept.
        /// </summary>
        public override RetourAvecErreur IsValide()
        {
            RetourAvecListErreur retours = new RetourAvecListErreur();

            RetourAvecErreur retour = base.IsValide();
            if (!retour.IsOperationReussie) retours.Erreurs.Add(retour);

            foreach (IFiltreBaseVM filtre in Liste)
            {
                retour = filtre.IsValide();
                if (!retour.IsOperationReussie) retours.Erreurs.Add(retour);
            }

            return new RetourAvecErreur(retours.IsOperationReussie, retours.MessageErreur, retours.DetailErreur);
        }

        #endregion

    }

    #endregion

}
