using MyCore.FW.Helper;
using GalroVik.FW.Interface;
using GalroVik.RUI.VueModele.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Interface;
using System;
using System.Collections.Generic;

namespace MyBuilder.RUI.VueModele
{
    /// <summary>
    /// Common base for view models of a model-complement field, whether a leaf or a group; it ties
    /// the bound ChampBase to the model-complement view model whose name check runs after every
    /// rename.
    /// </summary>
    public abstract class ChampBaseComplementBaseVM : SelectedBaseVM<ChampBase>, IChampBaseComplementVM, IChampBaseVM<ChampBase>, IMyCompositeVM<ChampBaseComplementBaseVM, ChampGroupeComplementVM, MyObservableChampComplementCollection>, GalroVik.FW.Interface.IIdentifiable
    {
        #region Constructeurs

        /// <summary>
        /// The complement view model must not be null, because every name change calls
        /// VerifierNomsChamps on it.
        /// </summary>
        protected ChampBaseComplementBaseVM(ChampBase item, ComplementModeleVM complementModeleVM, GalroVik.RUI.VueModele.Interface.ISelecteur selecteur)
            : base(item, selecteur)
        {
            this._complementModeleVM = complementModeleVM;
        }

        #endregion

        #region IElementRecherchable

        /// <summary>
        /// Détermine si l'élément est listé suite à une recherche ou pas
        /// </summary>
        bool _isTrouved = true;
        /// <summary>
        /// The property name is resolved once per type from the lambda, so a rename of IsTrouved
        /// stays in step with the notification string.
        /// </summary>
        private static readonly string _IsTrouvedName = ReflexionHelper<ChampBaseComplementBaseVM>.GetNomMembreSansAjout(c => c.IsTrouved);

        /// <summary>
        /// Détermine si l'élément est listé suite à une recherche ou pas
        /// </summary>
        public bool IsTrouved
        {
            get
            {
                return this._isTrouved;
            }
            set
            {
                // Setting the same value raises no PropertyChanged, so re-running a search over an
                // unchanged tree does not refresh every bound row.
                if (this._isTrouved == value)
                {
                    return;
                }
                this._isTrouved = value;
                OnPropertyChanged(_IsTrouvedName);
            }
        }

        /// <summary>
        /// Détermine si l'élément est listé suite à une recherche ou si un de ses enfants l'est
        /// </summary>
        bool _isTrouvedOuEnfantIsTrouved = true;
        private static readonly string _IsTrouvedOuEnfantIsTrouvedName = ReflexionHelper<ChampBaseComplementBaseVM>.GetNomMembreSansAjout(c => c.IsTrouvedOuEnfantIsTrouved);

        /// <summary>
        /// Détermine si l'élément est listé suite à une recherche ou si un de ses enfants l'est
        /// </summary>
        public bool IsTrouvedOuEnfantIsTrouved
        {
            get
            {
                return this._isTrouvedOuEnfantIsTrouved;
            }
            set
            {
                if (this._isTrouvedOuEnfantIsTrouved == value)
                {
                    return;
                }
                this._isTrouvedOuEnfantIsTrouved = value;
                OnPropertyChanged(_IsTrouvedOuEnfantIsTrouvedName);
            }
        }

        /// <summary>
        /// Vérifie si l'élément correspond à la recherche textuelle spécifiée
        /// </summary>
        /// <param name="recherche">Texte à rechercher</param>
        /// <returns>True si la recherche est vide ou si l'élément contient le texte recherché, qu'il soit séquentiel ou non</returns>
        public bool IsMatchRecherche(string recherche, bool isRechercherGroupe = false)
        {
            // An empty, null or blank search matches everything, so clearing the search box shows
            // the whole tree again.
            if (string.IsNullOrWhiteSpace(recherche))
            {
                return true;
            }

            // Si l'élément est un ChampGroupeComplementVM,
            if (this is ChampGroupeComplementVM)
            {
                return false;
            }
            else
            {
                // The match is a case-insensitive substring test, so "nom" finds "NomClient"; a
                // field with a null or empty name never matches.
                return !string.IsNullOrEmpty(this.Nom) &&
                       this.Nom.Contains(recherche, StringComparison.OrdinalIgnoreCase);
            }
        }

        #endregion

        #region Implementation IElementBringIntoView

        GalroVik.RUI.Composant.Interface.IElementBringIntoView GalroVik.RUI.Composant.Interface.IElementBringIntoView.ParentBringIntoView
        {
            get
            {
                return this.Parent as GalroVik.RUI.Composant.Interface.IElementBringIntoView;
            }
        }

        bool GalroVik.RUI.Composant.Interface.IElementBringIntoView.IsExpanded
        {
            set
            {
                // Bringing an element into view expands it by opening it in the tree.
                this.IsOuvert = value;
            }
        }

        #endregion

        /// <summary>
        /// Vue modèle du complément de modèle
        /// </summary>
        public ComplementModeleVM ComplementModeleVM
        {
            get
            {
                return this._complementModeleVM;
            }
        }
        private readonly ComplementModeleVM _complementModeleVM;

        /// <summary>
        /// Parent de l'enfant
        /// </summary>
        public ChampGroupeComplementVM Parent
        {
            get
            {
                return this._parent;
            }
            // Init-only: the parent is set once at creation and never changes afterwards.
            internal init
            {
                _parent = value;
                // The bound model object is kept in step with the tree, so its parent is the
                // group's bound object, or null at the root.
                this.ObjetBinded.Parent = this._parent?.ObjetBinded;
                this.OnPropertyChanged(_ParentName);
            }
        }
        private readonly ChampGroupeComplementVM _parent;
        private static readonly string _ParentName = ReflexionHelper<ChampBaseComplementBaseVM>.GetNomMembreAvecAjout(c => c.Parent);

        IMyGroupe IMyComposite.Parent
        {
            get
            {
                return this.Parent;
            }
        }

        /// <summary>
        /// Nom du champ
        /// </summary>
        public virtual string Nom
        {
            get { return this.ObjetBinded.Nom; }
            set
            {
                // An unchanged name is ignored, so no notification and no name check run for it.
                if (value != this.ObjetBinded.Nom)
                {
                    this.ObjetBinded.Nom = value;
                    this.NotifyNomChange();
                }
            }
        }
        private static readonly string _NomName = ReflexionHelper<ChampBaseComplementBaseVM>.GetNomMembreAvecAjout(c => c.Nom);

        /// <summary>
        /// Raises the Nom notification and then re-checks name uniqueness across the whole
        /// complement, so a duplicate is flagged as soon as the name changes.
        /// </summary>
        internal void NotifyNomChange()
        {
            OnPropertyChanged(_NomName);
            this.ComplementModeleVM.VerifierNomsChamps();
        }

        /// <summary>
        /// Nom du champ en cours de renommage
        /// </summary>
        public string NomEnCoursRenommage
        {
            get
            {
                return _NomEnCoursRenommage;
            }
            set
            {
                // Holds the text being typed during a rename; Nom is left unchanged until the
                // rename is applied.
                this._NomEnCoursRenommage = value;
                this.OnPropertyChanged(_NomEnCoursRenommageName);
            }
        }
        private string _NomEnCoursRenommage;
        private static readonly string _NomEnCoursRenommageName = ReflexionHelper<ChampBaseComplementBaseVM>.GetNomMembreAvecAjout(c => c.NomEnCoursRenommage);

        /// <summary>
        /// Détermine si le champ est en cours de renommage
        /// </summary>
        public bool IsInEdition
        {
            get
            {
                return this._isInEdition;
            }
            set
            {
                this._isInEdition = value;
                this.OnPropertyChanged(_IsInEditionName);
            }
        }
        private bool _isInEdition;
        private static readonly string _IsInEditionName = ReflexionHelper<ChampBaseComplementBaseVM>.GetNomMembreAvecAjout(c => c.IsInEdition);

        /// <summary>
        /// Identifiant du champ
        /// </summary>
        public string Identifiant
        {
            get
            {
                return this.ObjetBinded.Identifiant;
            }
        }

        /// <summary>
        /// Détermine si le champ doit être monté pour l'utilisateur
        /// </summary>
        public bool IsChampVisible
        {
            get
            {
                return this.ObjetBinded.IsVisible;
            }
        }

        #region IElementArborscentRecherchable

        IEnumerable<GalroVik.RUI.Composant.Interface.IElementArborscentRecherchable> GalroVik.RUI.Composant.Interface.IElementArborscentRecherchable.ElementArbreEnfants
        {
            get
            {
                // Only a group exposes children to the tree search; any other field gets a new
                // empty list on each call.
                return this is ChampGroupeComplementVM ? ((ChampGroupeComplementVM)this).Liste : new List<GalroVik.RUI.Composant.Interface.IElementArborscentRecherchable>();
            }
        }

        #endregion
    }
}
