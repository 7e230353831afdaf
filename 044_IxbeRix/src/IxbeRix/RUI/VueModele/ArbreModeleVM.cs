/*
 * View model for one node of a tree of ETL models, wrapping an ArbreModele and keeping its parent
 * and an observable collection of child nodes, which it exposes through the IMyGroupe and
 * IMyComposite interfaces. The check state lives on the bound object. Setting it either removes
 * the model's rank from the execution context's rank calculator or passes this node to the
 * context's selection method, and then raises a change notification. The check state captured at
 * construction lets ResetCoche restore a whole subtree. Notification names are computed once, in
 * the static constructor.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq.Expressions;
using MyCore.FW.Helper;
using GalroVik.FW.Interface;
using GalroVik.RUI.VueModele.Interface;
using MyETL.Engine.Moteur;
using MyKernel.BI.BI.MyEnum;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Regle;

namespace IxbeRix.RUI.VueModele
{
    [DebuggerDisplay("Nom : {NomComplet}, Enfants : {Modeles.Count}")]
    public sealed class ArbreModeleVM: SelectedBaseVM<ArbreModele>, IMyGroupeVM
    {
        private readonly ExecutionETLDC _executionETLDC;
        private static readonly string nameOfIsChecked;
        private static readonly string nameOfModeleETLValide;
        /// <summary>
        /// Snapshot of the bound object's check state at construction; ResetCoche restores this
        /// value.
        /// </summary>
        private readonly bool _isCoched;

        private RegleBase _modeleETLValide;
        private readonly ObservableCollection<ArbreModeleVM> modeles;

        private readonly ArbreModeleVM _parent;

        /// <summary>
        /// Constructeur pour l'arbre de chargement d'un environement
        /// </summary>
        /// <param name="environement"></param>
        /// <param name="parent"></param>
        /// <param name="executionETLDC"></param>
        internal ArbreModeleVM(ArbreModele environement, ArbreModeleVM parent, ExecutionETLDC executionETLDC)
            : base(environement, null)
        {
            _parent = parent;
            _executionETLDC = executionETLDC;
            modeles = new ObservableCollection<ArbreModeleVM>();
            _isCoched = ObjetBinded.IsCoched;
            // Starts as a composite rule over an empty list, so ModeleETLValide is never null
            // before it is first assigned.
            _modeleETLValide = new RegleComposite(new List<RegleBase>());
        }

        private void AjouterModele(ArbreModeleVM element)
        {
            Modeles.Add(element);
        }

        public string NomComplet => ObjetBinded.ModeleETL.GetNomPourETL(true);

        public bool IsChecked
        {
            get => ObjetBinded.IsCoched;
            set
            {
                ObjetBinded.IsCoched = value;
                if (!value)
                {
                    // The cast throws InvalidCastException if the bound ModeleETL does not
                    // implement IModeleRang.
                    _executionETLDC.CalculateurRang.RemoveRangModele((MyKernel.BI.BI.Interface.IModeleRang)ObjetBinded.ModeleETL);
                }
                else
                {
                    _executionETLDC.SelectionnerModeleParEffetCascadeAvecModeleAPartitionnerOuPker(this);
                }

                // Raised after the side effect in both branches, so bindings see the new state
                // only once the rank removal or selection has run.
                OnPropertyChanged(nameOfIsChecked);
            }
        }

        public RegleBase ModeleETLValide
        {
            get => _modeleETLValide;
            internal set
            {
                _modeleETLValide = value;
                OnPropertyChanged(nameOfModeleETLValide);
            }
        }

        public ObservableCollection<ArbreModeleVM> Modeles => modeles;

        public EnumTypeModele TypeModele => ObjetBinded.ModeleETL.GetTypeModele();

        public EnumChargementETL ChargementETL => ObjetBinded.ModeleETL.ChargementETL;

        static ArbreModeleVM()
        {
            // Each lambda is built by hand from the getter's MethodInfo, and the resulting name is
            // the one passed to OnPropertyChanged.
            var proInstance = Expression.Parameter(typeof(ArbreModeleVM), "property");
            nameOfIsChecked = ReflexionHelper<ArbreModeleVM>.GetNomMembreAvecAjout(Expression.Lambda<Func<ArbreModeleVM, bool>>(
                Expression.Property(proInstance, typeof(ArbreModeleVM).GetMethod("get_IsChecked")), proInstance
            ));

            proInstance = Expression.Parameter(typeof(ArbreModeleVM), "property");
            nameOfModeleETLValide = ReflexionHelper<ArbreModeleVM>.GetNomMembreAvecAjout(Expression.Lambda<Func<ArbreModeleVM, RegleBase>>(
                Expression.Property(proInstance, typeof(ArbreModeleVM).GetMethod("get_ModeleETLValide")), proInstance
            ));
        }

        internal void ResetCoche()
        {
            // Assigns through the setter rather than the field, so the rank removal or selection
            // runs again; then recurses so each parent is reset before its children.
            IsChecked = _isCoched;
            Modeles.ForEach(c => c.ResetCoche());
        }

        internal void RaffraichirEstCoche()
        {
            // Raises the notification without touching state, for when ObjetBinded.IsCoched has
            // been changed without going through the setter.
            OnPropertyChanged(nameOfIsChecked);
        }

        IMyGroupe IMyComposite.Parent => _parent;

        /// <summary>
        /// Returns the same collection instance, so children added later appear through the
        /// interface too.
        /// </summary>
        System.Collections.IList IMyGroupe.Liste => Modeles;

        public bool IsMatchRecherche(string recherche, bool isRechercherGroupe = false)
        {
            // Case-insensitive substring test on the full name; for example, "abc" matches
            // "XABCY".
            return NomComplet.Contains(recherche, StringComparison.OrdinalIgnoreCase);
        }

        public void AddModeleEnfant(ArbreModeleVM arbreModeleVM)
        {
            Modeles.Add(arbreModeleVM);
        }
    }
}
