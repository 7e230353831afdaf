/*
 * Base for leaf items of the export tree: binds one business object and holds the check, enable,
 * search-match and expansion state shown by the view. Change notifications use member names
 * computed once per closed generic type in the static constructor. The check setter also notifies
 * IsInExtension and IsVisibleDansLeResume, which both mirror IsChecked. Each instance owns an
 * ImpactEtDependance built on itself, which subclasses use to pass on selection and which feeds
 * the tooltip. As a leaf it yields only itself and reports no children.
 */
using MyKernel.BI.BI.Interface;
using MyKernel.RUI.VueModele;
using GalroVik.FW.Interface;
using MyKernel.RUI.VueModele.Interface;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using GalroVik.RUI.Composant.Interface;
using MyCore.FW.Helper;
using MyAdministrator.RUI.VueModele.Factory;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using GalroVik.RUI.VueModele;
using System.Text;
using MyTranslation.FW;
using System;
namespace MyAdministrator.RUI.VueModele
{
    public abstract class ExportableElementBaseVM<T> : MyKernel.RUI.VueModele.VueModeleBase<T>, IICheckableArborescent, IExportableBaseVM<T>, IExtensionItemBaseVM, IElementArborscentRecherchable, IImpactEtDependance
        where T : MyKernel.BI.BI.Interface.INom, GalroVik.FW.Interface.IIdentifiable
    {
        readonly ImpactEtDependance _interaction;

        public ImpactEtDependance Interaction => _interaction;

        bool _isExpanded;
        /// <summary>
        /// Property-change names filled by the static constructor; static fields of a generic class
        /// are separate for each T.
        /// </summary>
        static readonly string IsTrouvedNom;
        bool _isTrouved = true;
        static readonly string IsTrouvedOuEnfantIsTrouvedNom;
        static readonly string IsInExtensionNom;
        static readonly string IsVisibleDansLeResumeNom;
        bool _isTrouvedOuEnfantIsTrouved = true;

        public bool IsExpanded
        {
            get
            {
                return _isExpanded;
            }
            set
            {
                _isExpanded = value;
            }
        }

        /// <summary>
        /// A null, empty or whitespace search matches everything; otherwise Nom must contain the
        /// text ignoring case, so "etl" matches "Chargement ETL".
        /// </summary>
        public bool IsMatchRecherche(string recherche, bool isRechercherGroupe = false)
        {
            if (string.IsNullOrWhiteSpace(recherche))
            {
                return true;
            }
            return Nom.Contains(recherche, StringComparison.OrdinalIgnoreCase);
        }

        public bool IsTrouved
        {
            get
            {
                return _isTrouved;
            }
            set
            {
                // Returns early on an unchanged value, so a notification is raised only on a real
                // change.
                if (_isTrouved == value)
                {
                    return;
                }
                _isTrouved = value;
                OnPropertyChanged(IsTrouvedNom);
            }
        }

        public bool IsTrouvedOuEnfantIsTrouved
        {
            get
            {
                return _isTrouvedOuEnfantIsTrouved;
            }
            set
            {
                if (_isTrouvedOuEnfantIsTrouved == value)
                {
                    return;
                }
                _isTrouvedOuEnfantIsTrouved = value;
                OnPropertyChanged(IsTrouvedOuEnfantIsTrouvedNom);
            }
        }

        public string Nom => ObjetBinded.Nom;

        /// <summary>
        /// A leaf has no child elements to search and no parent to bring into view, so both return
        /// null.
        /// </summary>
        public IEnumerable<IElementArborscentRecherchable> ElementArbreEnfants => null;

        public IElementBringIntoView ParentBringIntoView => null;

        /// <summary>
        /// Yields only this item, so enumerating a leaf gives a one-element sequence.
        /// </summary>
        public IEnumerable<IExportableBaseVM<T>> Enumerer()
        {
            yield return this;
        }

        /// <summary>
        /// Adds one line for impacts and one for dependencies, each only when non-empty; items
        /// appear through their ToString, joined by a newline plus " - ".
        /// </summary>
        public string DescriptionToolTip
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                if(Interaction.ItemsImpacteds.Any())
                {
                    sb.AppendLine(Traduction.rs_Impacts+" : "+string.Join(Environment.NewLine+" - ",Interaction.ItemsImpacteds));
                }
                if(Interaction.ItemsDependents.Any())
                {
                    sb.AppendLine(Traduction.rs_Dependances+" : "+string.Join(Environment.NewLine+" - ",Interaction.ItemsDependents));
                }
                return sb.ToString();
            }
        }

        public bool IsInExtension => IsChecked;

        public bool IsVisibleDansLeResume=>IsInExtension;

        /// <summary>
        /// Exposes the plain bool as a nullable, so a leaf never reports the indeterminate state.
        /// </summary>
        bool? IICheckableArborescent.IsChecked => (_IsChecked);
        protected bool _IsChecked;
        static readonly string IsCheckedNom;
        static readonly string IsEnabledNom;

        /// <summary>
        /// Overridable so that subclasses can add selection logic. The base setter does not compare
        /// first; it always stores the value and raises three notifications, for IsChecked and the
        /// two properties derived from it.
        /// </summary>
        public virtual bool IsChecked
        {
            get
            {
                return _IsChecked;
            }
            set
            {
                _IsChecked = value;
                OnPropertyChanged(IsCheckedNom);
                OnPropertyChanged(IsInExtensionNom);
                OnPropertyChanged(IsVisibleDansLeResumeNom);
            }
        }

        bool _isEnabled = true;
        readonly bool _isItemPublic;

        public bool IsEnabled
        {
            get
            {
                return _isEnabled;
            }
            set
            {
                _isEnabled = value;
                OnPropertyChanged(IsEnabledNom);
            }
        }

        bool _isVisible = true;

        public bool IsVisible
        {
            get
            {
                return _isVisible;
            }
            set
            {
                _isVisible = value;
            }
        }

        /// <summary>
        /// Both act only on items that match the current search, so a filtered-out item keeps its
        /// state; they assign through the virtual IsChecked, so subclass logic runs.
        /// </summary>
        public void Selectionner()
        {
            if (IsTrouved)
            {
                IsChecked = true;
            }
        }

        public void DeSelectionner()
        {
            if (IsTrouved)
            {
                IsChecked = false;
            }
        }

        /// <summary>
        /// Same as IsChecked || !IsEnabled: a disabled, unchecked item counts as checked, only an
        /// enabled unchecked item gives false, and null is never returned.
        /// </summary>
        public bool? IsItemChecked()
        {
            return IsChecked || (!(IsChecked) && !(IsEnabled));
        }

        public string Identifiant => ObjetBinded.Identifiant;

        public EnumTypeItemExtensionVM TypeItem => IExtensionItemBaseVMHelper.ObjetBIToTypeItem(ObjetBinded);

        public bool IsItemPublic => _isItemPublic;

        public EnumTypeModele? ModeleType =>
            ObjetBinded is Modele m ? MyKernel.BI.BI.MyEnum.EnumTypeModeleHelper.TypeModele(m) : null;

        /// <summary>
        /// The loading type of a bound Modele; null for any other item.
        /// </summary>
        public EnumChargementETL? ModeleTypeChargement =>
            ObjetBinded is Modele m ? m.ChargementETL : null;

        public IEnumerable<IExtensionItemBaseVM> Enfants => new List<IExtensionItemBaseVM>();
        public abstract override string ToString();

        internal ExportableElementBaseVM(T e) : base(e)
        {
            // Built before any subclass constructor body runs, so subclasses can use Interaction
            // right away.
            _interaction = new ImpactEtDependance(this);
        }

        /// <summary>
        /// Runs once per T and takes each property name from an expression tree instead of a
        /// literal. The two search flags use the SansAjout helper and the other four use the
        /// AvecAjout helper.
        /// </summary>
        static ExportableElementBaseVM()
        {
            Expression<Func<ExportableElementBaseVM<T>,bool>> IsTrouved = d => d.IsTrouved;
            IsTrouvedNom = ReflexionHelper<ExportableElementBaseVM<T>>.GetNomMembreSansAjout(IsTrouved);

            Expression<Func<ExportableElementBaseVM<T>, bool>> IsTrouvedOuEnfantIsTrouved = d => d.IsTrouvedOuEnfantIsTrouved;
            IsTrouvedOuEnfantIsTrouvedNom = ReflexionHelper<ExportableElementBaseVM<T>>.GetNomMembreSansAjout(IsTrouvedOuEnfantIsTrouved);
            Expression<Func<ExportableElementBaseVM<T>, bool>> IsInExtension = d => d.IsInExtension;
            IsInExtensionNom = ReflexionHelper<ExportableElementBaseVM<T>>.GetNomMembreAvecAjout(IsInExtension);
            Expression<Func<ExportableElementBaseVM<T>, bool>> IsVisibleDansLeResume = d => d.IsVisibleDansLeResume;
            IsVisibleDansLeResumeNom = ReflexionHelper<ExportableElementBaseVM<T>>.GetNomMembreAvecAjout(IsVisibleDansLeResume);
            Expression<Func<ExportableElementBaseVM<T>, bool>> IsChecked = d => d.IsChecked;
            IsCheckedNom = ReflexionHelper<ExportableElementBaseVM<T>>.GetNomMembreAvecAjout(IsChecked);
            Expression<Func<ExportableElementBaseVM<T>, bool>> IsEnabled = d => d.IsEnabled;
            IsEnabledNom = ReflexionHelper<ExportableElementBaseVM<T>>.GetNomMembreAvecAjout(IsEnabled);
        }
    }
}
