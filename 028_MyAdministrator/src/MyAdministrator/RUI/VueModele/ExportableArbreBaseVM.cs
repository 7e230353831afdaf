/*
 * Base view model for a checkable export tree, where each node wraps a bound business object, owns
 * an observable list of child nodes and links to its parent, and exposes search, expand and
 * visibility flags for the tree view. Checking a node pushes the new value down to enabled
 * descendants through PropagerCheck. DetecterCheck then recomputes each ancestor as true, false or
 * null, depending on whether its children agree. Property-change names are resolved once in the
 * static constructor and reused by every notification.
 */
using MyCore.FW.Helper;
using GalroVik.FW.Interface;
using GalroVik.RUI.Composant.Interface;
using GalroVik.RUI.VueModele;
using GalroVik.RUI.VueModele.Interface;
using MyKernel.BI.BI.Interface;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Interface;
using MyTranslation.FW;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace MyAdministrator.RUI.VueModele
{
    public abstract class ExportableArbreBaseVM<T> : VueModeleBase<T>,
        IICheckableArborescent, IICheckable, IExportableBaseVM<T>, IExtensionItemBaseVM, IElementArborscentRecherchable, IElementBringIntoView,
        IElementRecherchable, IRecherchable, INom, IImpactEtDependance, IIdentifiable,
        IMyGroupe<ExportableArbreBaseVM<T>, ExportableArbreBaseVM<T>, MyObservableCollectionSimple<ExportableArbreBaseVM<T>>>,
        IMyComposite<ExportableArbreBaseVM<T>, ExportableArbreBaseVM<T>, MyObservableCollectionSimple<ExportableArbreBaseVM<T>>>,
        IReadOnlyCollection<ExportableArbreBaseVM<T>>, IMyGroupeVM, IMyCompositeVM, IOuvrable where T : INom, IIdentifiable, IMyComposite
    {
        private bool _isTrouved = true;
        private bool _isTrouvedOuEnfantIsTrouved = true;
        private readonly ImpactEtDependance _interaction;
        /// <summary>
        /// Names for change notifications, filled once per closed generic type by the static
        /// constructor.
        /// </summary>
        private static readonly string _IsInExtensionName;
        private static readonly string _IsVisibleDansLeResumeName;
        private static readonly string _IsIsTrouvedName;
        private static readonly string _IsTrouvedOuEnfantIsTrouvedName;
        private readonly MyObservableCollectionSimple<ExportableArbreBaseVM<T>> _liste;
        private readonly ExportableArbreBaseVM<T> _parent;
        /// <summary>
        /// Tri-state check: true, false, or null when children disagree; starts unchecked.
        /// </summary>
        protected System.Nullable<bool> _IsChecked = false;
        protected static readonly string _IsCheckedName;
        private bool _isOuvert = true;
        private static readonly string _IsIsOuvertName;
        private bool _isEnabled = true;
        private static readonly string _IsEnabledName;
        private bool _isVisible = true;
        private static readonly string _IsVisibleName;

        public abstract override string ToString();

        /// <summary>
        /// Parent is null for a root node. The child list starts empty and is filled by the derived
        /// class, and the dependency tracker is bound to this node.
        /// </summary>
        internal ExportableArbreBaseVM(T groupeBI, ExportableArbreBaseVM<T> parent) : base(groupeBI)
        {
            _liste = new MyObservableCollectionSimple<ExportableArbreBaseVM<T>>();
            _parent = parent;
            _interaction = new ImpactEtDependance(this);
        }

        static ExportableArbreBaseVM()
        {
            _IsInExtensionName = ReflexionHelper<ExportableArbreBaseVM<T>>.GetNomMembreAvecAjout(e => e.IsInExtension);
            _IsVisibleDansLeResumeName = ReflexionHelper<ExportableArbreBaseVM<T>>.GetNomMembreAvecAjout(e => e.IsVisibleDansLeResume);
            _IsIsTrouvedName = ReflexionHelper<ExportableArbreBaseVM<T>>.GetNomMembreSansAjout(e => e.IsTrouved);
            _IsTrouvedOuEnfantIsTrouvedName = ReflexionHelper<ExportableArbreBaseVM<T>>.GetNomMembreSansAjout(e => e.IsTrouvedOuEnfantIsTrouved);
            _IsCheckedName = ReflexionHelper<ExportableArbreBaseVM<T>>.GetNomMembreAvecAjout(e => e.IsChecked);
            _IsIsOuvertName = ReflexionHelper<ExportableArbreBaseVM<T>>.GetNomMembreAvecAjout(e => e.IsOuvert);
            _IsEnabledName = ReflexionHelper<ExportableArbreBaseVM<T>>.GetNomMembreAvecAjout(e => e.IsEnabled);
            _IsVisibleName = ReflexionHelper<ExportableArbreBaseVM<T>>.GetNomMembreAvecAjout(e => e.IsVisible);
        }

        public ImpactEtDependance Interaction => _interaction;

        public EnumTypeItemExtensionVM TypeItem => ((object)ObjetBinded).ObjetBIToTypeItem();

        public bool IsItemPublic => ((object)ObjetBinded).ObjetBIIsPublic();

        /// <summary>
        /// Null when the bound object is not a Modele.
        /// </summary>
        public MyKernel.BI.BI.MyEnum.EnumTypeModele? ModeleType => (ObjetBinded as MyKernel.BI.BI.Classe.Modele)?.TypeModele();

        public MyKernel.BI.BI.MyEnum.EnumChargementETL? ModeleTypeChargement => (ObjetBinded as MyKernel.BI.BI.Classe.Modele)?.ChargementETL;

        public IEnumerable<IExtensionItemBaseVM> Enfants => Liste;

        /// <summary>
        /// A partly checked node (null) still counts as included; only an explicit false excludes
        /// it.
        /// </summary>
        public bool IsInExtension => _IsChecked ?? true;

        public bool IsVisibleDansLeResume => IsInExtension;

        public MyObservableCollectionSimple<ExportableArbreBaseVM<T>> Liste => _liste;

        public ExportableArbreBaseVM<T> Parent => _parent;
        public IElementBringIntoView ParentBringIntoView => Parent;

        public bool IsExpanded
        {
            set => IsOuvert = value;
        }

        /// <summary>
        /// An empty or whitespace search matches every node; otherwise Nom must contain the text,
        /// ignoring case, so 'rap' matches 'Rapports'.
        /// </summary>
        public bool IsMatchRecherche(string recherche, bool isRechercherGroupe = false)
        {
            if (string.IsNullOrWhiteSpace(recherche))
                return true;
            return Nom.Contains(recherche, StringComparison.OrdinalIgnoreCase);
        }

        public IEnumerable<IElementArborscentRecherchable> ElementArbreEnfants => Liste;

        public bool IsTrouved
        {
            get => _isTrouved;
            // Raises a notification only when the value actually changes, unlike IsOuvert,
            // IsEnabled and IsVisible, which notify on every assignment.
            set
            {
                if (_isTrouved == value)
                    return;
                _isTrouved = value;
                OnPropertyChanged(_IsIsTrouvedName);
            }
        }

        public bool IsTrouvedOuEnfantIsTrouved
        {
            get => _isTrouvedOuEnfantIsTrouved;
            set
            {
                if (_isTrouvedOuEnfantIsTrouved == value)
                    return;
                _isTrouvedOuEnfantIsTrouved = value;
                OnPropertyChanged(_IsTrouvedOuEnfantIsTrouvedName);
            }
        }

        IMyGroupe IMyComposite.Parent => Parent;
        #region Enumerator

        IList IMyGroupe.Liste => Liste;

            IEnumerator IEnumerable.                GetEnumerator() => Liste.GetEnumerator();

        public IEnumerator<ExportableArbreBaseVM<T>> GetEnumerator() => Liste.GetEnumerator();

        public IEnumerable<ExportableArbreBaseVM<T>> Enumerer() => Liste;

        public int Count => Liste.Count;
        #endregion
        public string Nom => ObjetBinded.Nom;

        public string Identifiant => ObjetBinded.Identifiant;
        public virtual System.Nullable<bool> IsChecked
        {
            get => _IsChecked;
            set => PropagerCheck(value, true, true);
        }

        /// <summary>
        /// propager pushes the value down to the children, and propagerSurParent asks the parent to
        /// recompute. Children get propagerSurParent false so they do not call this node's
        /// DetecterCheck while it is still being set.
        /// </summary>
        private void PropagerCheck(System.Nullable<bool> isChecked, bool propager, bool propagerSurParent)
        {
            // The early return bounds the recursion: a child already holding the value is not
            // visited, and an ancestor whose recomputed state is unchanged ends the upward walk.
            if (_IsChecked == isChecked)
                return;
            _IsChecked = isChecked;
            // A null state is never pushed down, so making a node partial leaves its children as
            // they are. Disabled children keep their value, and their subtrees are skipped.
            if (propager && _IsChecked != null)
                Liste.Where(e => e.IsEnabled).ForEach(e => e.PropagerCheck(_IsChecked, true, false));

            // Ancestors are recomputed, and raise their own notifications, before this node's
            // notifications below.
            if (propagerSurParent && Parent != null)
                Parent.DetecterCheck();
            OnPropertyChanged(_IsCheckedName);
            OnPropertyChanged(_IsInExtensionName);
            OnPropertyChanged(_IsVisibleDansLeResumeName);
        }

        /// <summary>
        /// Derives this node's state from its children: the first child's state is the starting
        /// value, and any child that differs turns it into null. For example, children true, true,
        /// false give null, and children all false give false. With no children the result is null.
        /// </summary>
        private void DetecterCheck()
        {
            bool? cocheTotal = null;
            List<ExportableArbreBaseVM<T>> enumeration = Liste.ToList();
            for (int i = 0; i < enumeration.Count(); i++)
            {
                bool? itemChecked = enumeration[i].IsChecked;
                if (i == 0)
                {
                    cocheTotal = itemChecked;
                    continue;
                }
                if (cocheTotal != itemChecked)
                {
                    cocheTotal = null;
                    break;
                }
            }
            // Applied without pushing down, since the children are the source of this value, but
            // still passed up so the recomputation continues toward the root.
            PropagerCheck(cocheTotal, false, true);
        }

        public bool IsOuvert
        {
            get => _isOuvert;
            set
            {
                _isOuvert = value;
                OnPropertyChanged(_IsIsOuvertName);
            }
        }

        bool IICheckable.IsChecked { get; set; }

        public bool IsEnabled
        {
            get => _isEnabled;
            set
            {
                _isEnabled = value;
                OnPropertyChanged(_IsEnabledName);
            }
        }

        public bool IsVisible
        {
            get => _isVisible;
            set
            {
                _isVisible = value;
                OnPropertyChanged(_IsVisibleName);
            }
        }

        public bool? IsItemChecked()
        {
            return IsChecked;
        }

        /// <summary>
        /// Lazy pre-order walk that starts with this node itself, unlike the public Enumerer, which
        /// returns only the direct children.
        /// </summary>
        IEnumerable<IExportableBaseVM<T>> IExportableBaseVM<T>.Enumerer()
        {
            yield return this;
            foreach (ExportableArbreBaseVM<T> item in Liste)
            {
                // Each child enumerates its own subtree through this same method, yielding
                // itself first and then all of its descendants.
                foreach (IExportableBaseVM<T> uniteVM in ((IExportableBaseVM<T>)item).Enumerer())
                    yield return uniteVM;
            }
        }

        /// <summary>
        /// A node is a folder when the bound object is itself a group, whether or not it has
        /// children.
        /// </summary>
        public bool IsDossier => ObjetBinded is IMyGroupe;

        /// <summary>
        /// Adds an impacts line and a dependencies line, each only when its list is non-empty, so
        /// the text is empty when neither exists. Items are joined with a newline and tab, which
        /// indents every item after the first.
        /// </summary>
        public string DescriptionToolTip
        {
            get
            {
                StringBuilder description = new StringBuilder();
                if (Interaction.ItemsImpacteds.Any())
                    description.AppendLine($"{Traduction.rs_Impacts} : {string.Join(Environment.NewLine + "\t", Interaction.ItemsImpacteds)}");
                if (Interaction.ItemsDependents.Any())
                    description.AppendLine($"{Traduction.rs_Dependances} : {string.Join(Environment.NewLine + "\t", Interaction.ItemsDependents)}");
                return description.ToString();
            }
        }
    }
}
