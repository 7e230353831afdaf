using MyBuilder.BI.BI.Classe;
using MyBuilder.RUI.VueModele.Regles;
using MyCore.FW.Helper;
using GalroVik.RUI.Composant.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Helper;
using MyKernel.RUI.VueModele.MyEnum;
using System;
using System.Collections.Generic;

namespace MyBuilder.RUI.VueModele
{
    /// <summary>
    /// View model for a report-computed field hosted in the model complement; it is a flat leaf
    /// with no parent, and its type, description and qualification come from the wrapped report
    /// field.
    /// </summary>
    public sealed class ChampCalculedReportComplementVM : SelectedBaseVM<ChampCalculedReport>, INomChampUniqueVM, IChampBaseComplementVM
    {
        #region Constructeurs

        internal ChampCalculedReportComplementVM(ChampCalculedReport hostedChampComplement, ComplementModeleVM complementModeleVM, GalroVik.RUI.VueModele.Interface.ISelecteur selecteur)
            : base(hostedChampComplement, selecteur)
        {
            this._complementModeleVM = complementModeleVM;
            this._hostedChampReport = hostedChampComplement;
            // The uniqueness helper needs both this field and the complement, so it is built after
            // the fields it reads have been set.
            this._NomChampUnique = new NomChampUniqueDansComplementModele(this, complementModeleVM);
        }

        #endregion

        /// <summary>
        /// Gestionnaire du nom de champ unique
        /// </summary>
        public NomChampUniqueDansComplementModele NomChampUnique
        {
            get
            {
                return _NomChampUnique;
            }
        }
        private readonly NomChampUniqueDansComplementModele _NomChampUnique;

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
        /// Champ host dans le complement report
        /// </summary>
        public override ChampCalculedReport ObjetBinded
        {
            get
            {
                return this._hostedChampReport;
            }
        }
        private readonly ChampCalculedReport _hostedChampReport;

        /// <summary>
        /// Nom du champ
        /// </summary>
        public string Nom
        {
            get { return this.ObjetBinded.Nom; }
            set
            {
                // Unlike the base field class, this setter has no equality guard, so assigning the
                // same name still notifies and re-runs the name check.
                this.ObjetBinded.Nom = value;
                this.OnPropertyChanged(_NomName);
                this.ComplementModeleVM.VerifierNomsChamps();
            }
        }
        private static readonly string _NomName = ReflexionHelper<ChampCalculedReportComplementVM>.GetNomMembreAvecAjout(c => c.Nom);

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
                this._NomEnCoursRenommage = value;
                this.OnPropertyChanged(_NomEnCoursRenommageName);
            }
        }
        private string _NomEnCoursRenommage;
        private static readonly string _NomEnCoursRenommageName = ReflexionHelper<ChampCalculedReportComplementVM>.GetNomMembreAvecAjout(c => c.NomEnCoursRenommage);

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
        private static readonly string _IsInEditionName = ReflexionHelper<ChampCalculedReportComplementVM>.GetNomMembreAvecAjout(c => c.IsInEdition);

        /// <summary>
        /// Type contrôle du champ
        /// </summary>
        public EnumTypeComposeChampVM Type
        {
            get
            {
                // The displayed type depends on the localisation reference of the report field as
                // well as its raw type.
                return this.ObjetBinded.ChampReport.Type.ConvertTypeToVM(this.ObjetBinded.ChampReport.ReferentielLocalisation);
            }
        }

        /// <summary>
        ///  Description du champ
        /// </summary>
        public string Description
        {
            get
            {
                return this.ObjetBinded.ChampReport.Description;
            }
        }

        /// <summary>
        /// Qualification du champ
        /// </summary>
        public EnumQualification Qualification
        {
            get
            {
                return this.ObjetBinded.ChampReport.Qualification;
            }
        }

        /// <summary>
        /// Type contrôle du champ
        /// </summary>
        public EnumTypeComposeChampVM TypeAvecAgregation
        {
            get
            {
                return this.ObjetBinded.ChampReport.TypeAvecAgregation.ConvertTypeToVM(this.ObjetBinded.ChampReport.ReferentielLocalisation);
            }
        }

        #region IElementBringIntoView

        /// <summary>
        /// This field is never nested, so there is no parent to bring into view and expanding it
        /// does nothing.
        /// </summary>
        IElementBringIntoView IElementBringIntoView.ParentBringIntoView => null;

        #endregion

        #region IElementArborscentRecherchable

        bool IElementBringIntoView.IsExpanded { set { } }

        IEnumerable<IElementArborscentRecherchable> IElementArborscentRecherchable.ElementArbreEnfants => new List<IElementArborscentRecherchable>();

        #endregion

        #region IElementRecherchable

        /// <summary>
        /// Détermine si l'élément est listé suite à une recherche ou pas
        /// </summary>
        bool _isTrouved = true;
        private static readonly string _IsTrouvedName = ReflexionHelper<ChampCalculedReportComplementVM>.GetNomMembreSansAjout(c => c.IsTrouved);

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
        private static readonly string _IsTrouvedOuEnfantIsTrouvedName = ReflexionHelper<ChampCalculedReportComplementVM>.GetNomMembreSansAjout(c => c.IsTrouvedOuEnfantIsTrouved);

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
            // A blank search matches everything; otherwise the match is a case-insensitive
            // substring test on the name.
            if (string.IsNullOrWhiteSpace(recherche))
            {
                return true;
            }

            return !string.IsNullOrEmpty(this.Nom) &&
                   this.Nom.Contains(recherche, StringComparison.OrdinalIgnoreCase);
        }

        #endregion
    }
}
