/*
 * View model behind a dialog that edits the properties of one calculated or report field: its
 * name, whether the label follows the source field, the qualification and aggregation, the display
 * mask, display flags, translations, a hyperlink, the column width and an optional listing zone.
 * Each editable value lives in a private field and raises a change notification when set, and
 * several setters then re-run a validation rule. The values are chained: choosing a qualification
 * rebuilds the list of allowed aggregations, and changing the aggregation can replace the display
 * mask. OK applies the edits and then closes the window, and the change is recorded through the
 * modification undo object built here.
 */
using System;
using MyBuilder.RUI.Properties;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using System.Windows.Input;
using App.Views;
using MyBuilder.BI.BI.Classe;
using MyBuilder.Engine.MyEnum;
using MyBuilder.RUI.Ressource.Resources;
using MyBuilder.RUI.VueModele;
using MyBuilder.RUI.VueModele.MyEnum;
using MyBuilder.RUI.VueModele.Regles;
using MyCore.FW.Classe;
using MyCore.FW.Helper;
using GalroVik.RUI.Vue;
using GalroVik.RUI.VueModele;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.RUI.Commun;
using MyKernel.RUI.Helper;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Interface;
using MyKernel.RUI.VueModele.MyEnum;

internal sealed partial class ChampPropertiesVM : ProprieteVueModeleDCBase
{
    #region Fields

    /// <summary>
    /// Source of the IsChampCalculedModele flag, and the model passed to the undo object. Its
    /// concrete type decides whether that undo object is wrapped.
    /// </summary>
    private readonly IChampCalculeModele _champCalculeModele;
    /// <summary>
    /// Field being edited. Its type, aggregation, source field, name and transformed state feed the
    /// defaults and lists computed below.
    /// </summary>
    private readonly ChampCalculed _champ;
    /// <summary>
    /// Report that owns the field. Its type and listing/page flags drive visibility and the allowed
    /// aggregations, and its selections feed the undo wrapper.
    /// </summary>
    private readonly ReportVM _reportVm;
    private readonly List<NommableCategorisedZoneVM> _tousLesItems;

    /// <summary>
    /// Its zone names are the names that a generated listing-zone name is built against.
    /// </summary>
    private readonly ElementsTableur _elementsTableur;

    private readonly Func<IEnumerable<string>> _getInterditFunc;
    private readonly string _ignoreAcceptNonExistent;

    private readonly NomUniqueDansOwnerPourProprietesChamp _nomUnique;

    private readonly RegleFormuleLibelleValide _regleFormuleLibelleValide;

    private readonly FormuleLightDC _formulePersonnalised;

    /// <summary>
    /// Read only through IsTypeReportCompatibleAvecAfficherZeroVide.
    /// </summary>
    private readonly bool _isAgregationPossible;
    private readonly bool _isAgregationModifiable;

    #endregion Fields

    #region Properties

    public NomUniqueDansOwnerPourProprietesChamp NomUnique => _nomUnique;

    public RegleFormuleLibelleValide RegleFormuleLibelleValide => _regleFormuleLibelleValide;

    public FormuleLightDC FormulePersonnalised => _formulePersonnalised;

    public bool IsTypeReportCompatibleAvecAfficherZeroVide { get { return _isAgregationPossible; } }
    public bool IsModificationAgregationPossible { get { return _isAgregationModifiable; } }
    public bool IsChampCalculedModele
    {
        get
        {
            return _champCalculeModele.IsChampCalculedModele;
        }
    }

    #endregion Properties

    #region String Properties

    /// <summary>
    /// Property names are taken once per type from member expressions instead of string literals,
    /// so each notification stays tied to its property.
    /// </summary>
    private static readonly string NomPropertyName = ReflexionHelper<ChampPropertiesVM>.GetNomMembreAvecAjout(vm => vm.Nom);

    private string _nom;

    public string Nom
    {
        get { return _nom; }
        set
        {
            // A repeated assignment of the same name raises nothing and does not start the
            // uniqueness check again.
            if (value != _nom)
            {
                _nom = value;
                OnPropertyChanged(NomPropertyName);
                NomUnique.VerifierAsync();
            }
        }
    }

    private static readonly string IsLibelleDynamiquePropertyName = ReflexionHelper<ChampPropertiesVM>.GetNomMembreAvecAjout(vm => vm.IsLibelleDynamique);

    private bool _isLibelleDynamique;

    public bool IsLibelleDynamique
    {
        get { return _isLibelleDynamique; }
        set
        {
            _isLibelleDynamique = value;
            // Only switching the flag on with an existing source field resets the name to that
            // source's original name. Switching it off keeps whatever name is currently shown.
            if (value && _champ.ChampSource != null)
            {
                Nom = _champ.ChampSource.GetNomOriginal();
                OnPropertyChanged(NomPropertyName);
            }

            OnPropertyChanged(IsLibelleDynamiquePropertyName);
        }
    }

    #endregion String Properties

    #region Bool Properties

    // AgregationsPossibles
    private ObservableCollection<NommableValeurTraduisibleVM<EnumAgregation>> _agregationsPossibles;

    private static readonly string AgregationsPossiblesPropertyName = ReflexionHelper<ChampPropertiesVM>.GetNomMembreAvecAjout(vm => vm.AgregationsPossibles);

    public ObservableCollection<NommableValeurTraduisibleVM<EnumAgregation>> AgregationsPossibles
    {
        get { return _agregationsPossibles; }
        private set
        {
            _agregationsPossibles = value;
            OnPropertyChanged(AgregationsPossiblesPropertyName);
        }
    }

    // SelectedQualification
    private ItemListeVM<EnumQualification> _selectedQualification;

    private static readonly string SelectedQualificationPropertyName = ReflexionHelper<ChampPropertiesVM>.GetNomMembreAvecAjout(vm => vm.SelectedQualification);

    public ItemListeVM<EnumQualification> SelectedQualification
    {
        get { return _selectedQualification; }
        set
        {
            _selectedQualification = value;
            // The new value is dereferenced straight away, so this setter expects a non-null item.
            var qualification = SelectedQualification.Item;
            EnumChamp typeChamp = _champ.Type;
            var champ = _champ as ChampReport;
            // The "no aggregation" choice is allowed for any field that is not a ChampReport. For
            // a ChampReport, its function decides. Whether the report is a listing is also passed
            // in.
            AgregationsPossibles = AgregationVMHelper.AgregationsPossibles(qualification, typeChamp, champ == null || champ.Fonction.IsAccepteAgregationAucune(), false, _reportVm.IsListing, false);
            // The stored aggregation is selected again if it is still in the new list. Otherwise
            // FirstOrDefault gives null, the Agregation setter ignores null, and the previous
            // selection stays.
            Agregation = AgregationsPossibles.FirstOrDefault(i => i.Valeur == _champ.Agregation);

            OnPropertyChanged(SelectedQualificationPropertyName);
        }
    }

    // Agregation
    private static readonly string AgregationPropertyName = ReflexionHelper<ChampPropertiesVM>.GetNomMembreAvecAjout(vm => vm.Agregation);

    private NommableValeurTraduisibleVM<EnumAgregation> _agregation;

    public NommableValeurTraduisibleVM<EnumAgregation> Agregation
    {
        get { return _agregation; }
        set
        {
            // Null and the value already selected are ignored, so the mask logic below runs only
            // on a real change.
            if (value != null && _agregation != value)
            {
                // This is the default mask for the aggregation being left. When no aggregation was
                // chosen yet, the field's own aggregated type is used instead.
                var masqueAffichage = FabriqueMasqueAffichage.ParDefaut(_agregation != null ? Champ.StaticTypeAvecAgregation(_agregation.Valeur, _champ.Type) : _champ.TypeAvecAgregation);
                bool changerMasque = false;
                if (GetMasqueAffichage() != null)
                {
                    // A current mask equal to that default means the user has not picked a mask of
                    // their own.
                    changerMasque = GetMasqueAffichage().Equals(masqueAffichage);
                }
                _agregation = value;
                OnPropertyChanged(AgregationPropertyName);
                // Only an untouched default mask follows the new aggregation. For example, if the
                // field showed the default mask of its old aggregated type, it now gets the
                // default of the new one, while a mask chosen by the user is kept.
                if (changerMasque)
                {
                    EnumChamp typeAvecAgregation = Champ.StaticTypeAvecAgregation(Agregation.Valeur, _champ.Type);
                    SetMasqueAffichage(FabriqueMasqueAffichage.ParDefaut(typeAvecAgregation));
                }

            }
        }
    }

    #endregion Bool Properties

    #region Masque

    private MasqueAffichage _masqueAffichage;

    // CategorieMasque
    private static readonly string CategorieMasquePropertyName = ReflexionHelper<ChampPropertiesVM>.GetNomMembreAvecAjout(vm => vm.CategorieMasque);

    public NommableValeurVM<EnumMasqueCategorie> CategorieMasque
    {
        get
        {
            // The current mask is converted to a category for the current product and then looked
            // up in the shared category list. The result is null if that category is not listed.
            return CollectionProprieteChamp.CategoriesMasquesAffichage.FirstOrDefault(item => item.Valeur == ConversionMasqueAffichageHelper.ToEnumMasqueCategorie(GetMasqueAffichage(), EditeurRUI.Produit));
        }
        set
        {
            if (value != null)
            {
                // The mask is rebuilt from the new category while keeping the decimal and currency
                // settings read from the current mask's type.
                SetMasqueAffichage(value.Valeur, ConversionMasqueAffichageHelper.ToEnumMasqueDecimale(GetMasqueAffichage().TypeMasque), ConversionMasqueAffichageHelper.ToEnumMasqueDevise(GetMasqueAffichage().TypeMasque));
            }

            // The notification is raised even when the value is null and the mask is left
            // unchanged.
            OnPropertyChanged(CategorieMasquePropertyName);
        }
    }

    // DecimaleMasques
    private readonly MyObservableCollectionSimple<NommableValeurVM<EnumMasqueDecimale>> _decimaleMasques;

    private static readonly string DecimaleMasquePropertyName = ReflexionHelper<ChampPropertiesVM>.GetNomMembreAvecAjout(vm => vm.DecimaleMasque);

    public MyObservableCollectionSimple<NommableValeurVM<EnumMasqueDecimale>> DecimaleMasques
    {
        get { return _decimaleMasques; }
    }

    // DecimaleMasque
    public NommableValeurVM<EnumMasqueDecimale> DecimaleMasque
    {
        // The selected decimal item is derived from the current mask each time it is read, not
        // stored.
        get { return DecimaleMasques.FirstOrDefault(item => item.Valeur == ConversionMasqueAffichageHelper.ToEnumMasqueDecimale(GetMasqueAffichage().TypeMasque)); }
        set
        {
            if (value != null)
            {
                // This swaps only the decimal component, keeping the current category and
                // currency. DeviseMasque follows the same pattern for the currency component.
                SetMasqueAffichage(ConversionMasqueAffichageHelper.ToEnumMasqueCategorie(GetMasqueAffichage(), EditeurRUI.Produit), value.Valeur, ConversionMasqueAffichageHelper.ToEnumMasqueDevise(GetMasqueAffichage().TypeMasque));
            }
            OnPropertyChanged(DecimaleMasquePropertyName);
        }
    }

    // DeviseMasques
    private readonly MyObservableCollectionSimple<NommableValeurVM<EnumMasqueDevise>> _deviseMasques;

    private static readonly string DeviseMasquePropertyName = ReflexionHelper<ChampPropertiesVM>.GetNomMembreAvecAjout(vm => vm.DeviseMasque);

    public MyObservableCollectionSimple<NommableValeurVM<EnumMasqueDevise>> DeviseMasques
    {
        get { return _deviseMasques; }
    }

    // DeviseMasque
    public NommableValeurVM<EnumMasqueDevise> DeviseMasque
    {
        // Like DecimaleMasque, the selected currency item is derived from the current mask's type
        // on every read.
        get { return DeviseMasques.FirstOrDefault(item => item.Valeur == ConversionMasqueAffichageHelper.ToEnumMasqueDevise(GetMasqueAffichage().TypeMasque)); }
        set
        {
            if (value != null)
            {
                SetMasqueAffichage(ConversionMasqueAffichageHelper.ToEnumMasqueCategorie(GetMasqueAffichage(), EditeurRUI.Produit), ConversionMasqueAffichageHelper.ToEnumMasqueDecimale(GetMasqueAffichage().TypeMasque), value.Valeur);
            }
            OnPropertyChanged(DeviseMasquePropertyName);
        }
    }

    // IsMasquePersonnalisedVisible
    private static readonly string IsMasquePersonnalisedVisiblePropertyName = ReflexionHelper<ChampPropertiesVM>.GetNomMembreAvecAjout(vm => vm.IsMasquePersonnalisedVisible);

    public bool IsMasquePersonnalisedVisible
    {
        get
        {
            // The value is false when the category cannot be resolved, because a null category
            // never equals Personnalised.
            return CategorieMasque?.Valeur == EnumMasqueCategorie.Personnalised;
        }
    }

    // MasquePersonnalised
    private static readonly string MasquePersonnalisedPropertyName = ReflexionHelper<ChampPropertiesVM>.GetNomMembreAvecAjout(vm => vm.MasquePersonnalised);

    public MasqueAffichageReadOnlyVM MasquePersonnalised
    {
        // The custom mask whose bound object matches the current mask is compared with ==. The
        // result is null when none matches.
        get { return CollectionProprieteChamp.MasquesAffichagePersonnalised.FirstOrDefault(item => item.ObjetBinded == GetMasqueAffichage()); }
        set
        {
            // The bound mask object itself becomes the field's mask, rather than one rebuilt from
            // category, decimal and currency.
            if (value != null)
                SetMasqueAffichage(value.ObjetBinded);
            OnPropertyChanged(MasquePersonnalisedPropertyName);
        }
    }

    #endregion Masque

    #region Properties

    // IsNeRienFaire
    private bool _isNeRienFaire;

    private static readonly string IsNeRienFairePropertyName = ReflexionHelper<ChampPropertiesVM>.GetNomMembreAvecAjout(vm => vm.IsNeRienFaire);

    public bool IsNeRienFaire
    {
        get { return _isNeRienFaire; }
        set
        {
            _isNeRienFaire = value;
            OnPropertyChanged(IsNeRienFairePropertyName);
        }
    }

    private static readonly string IsAfficherVidePropertyName = ReflexionHelper<ChampPropertiesVM>.GetNomMembreAvecAjout(vm => vm.IsAfficherVide);

    private bool _isAfficherVide;

    public bool IsAfficherVide
    {
        get { return _isAfficherVide; }
        set
        {
            _isAfficherVide = value;
            OnPropertyChanged(IsAfficherVidePropertyName);
        }
    }

    private static readonly string IsAfficherZeroPropertyName = ReflexionHelper<ChampPropertiesVM>.GetNomMembreAvecAjout(vm => vm.IsAfficherZero);

    private bool _isAfficherZero;

    public bool IsAfficherZero
    {
        get { return _isAfficherZero; }
        set
        {
            _isAfficherZero = value;
            OnPropertyChanged(IsAfficherZeroPropertyName);
        }
    }

    // IsActif
    private bool _isActif;

    private static readonly string IsActifPropertyName = ReflexionHelper<ChampPropertiesVM>.GetNomMembreAvecAjout(vm => vm.IsActif);

    public bool IsActif
    {
        get { return _isActif; }
        set
        {
            _isActif = value;
            OnPropertyChanged(IsActifPropertyName);
        }
    }

    // IsTraductionsVisible
    private readonly bool _isTraductionsVisible;

    public bool IsTraductionsVisible
    {
        get { return _isTraductionsVisible; }
    }

    private readonly bool _isCanRecupererTradChampSource;

    public bool IsCanRecupererTradChampSource
    {
        get { return _isCanRecupererTradChampSource; }
    }

    private readonly List<LanguageVM> _langues;

    public List<LanguageVM> Langues
    {
        get { return _langues; }
    }

    // SelectedLangue
    private static readonly string SelectedLanguePropertyName = ReflexionHelper<ChampPropertiesVM>.GetNomMembreAvecAjout(vm => vm.SelectedLangue);

    private LanguageVM _selectedLangue;

    public LanguageVM SelectedLangue
    {
        get { return _selectedLangue; }
        set
        {
            _selectedLangue = value;
            OnPropertyChanged(SelectedLanguePropertyName);
        }
    }

    //RecupererTradChampSourceCommand
    private ICommand _recupererTradChampSourceCommand;
    public ICommand RecupererTradChampSourceCommand
    {
        // The command is created on first access and then reused, so bindings always see the same
        // instance. The other commands below follow the same pattern.
        get { return _recupererTradChampSourceCommand ?? (_recupererTradChampSourceCommand = new DelegateCommand(ExecuteRecupererTradChampSourceCommand)); }
    }

    public bool IsCanAffectedLienHypertexte
    {
        // A hyperlink can be set for every report type except Invite and ListeDeroulante.
        get { return _reportVm.SelectedTypeReportVM.IsIn(EnumTypeReportVM.Invite, EnumTypeReportVM.ListeDeroulante) == false; }
    }

    private string _lienHypertexte;

    private static readonly string LienHypertextePropertyName = ReflexionHelper<ChampPropertiesVM>.GetNomMembreAvecAjout(vm => vm.LienHypertexte);

    // LienHypertexte
    public string LienHypertexte
    {
        get { return _lienHypertexte; }
        set
        {
            _lienHypertexte = value;
            OnPropertyChanged(LienHypertextePropertyName);
        }
    }


    private readonly RegleLambda _regleLargeurColonne;

    // RegleLargeurColonne
    public RegleLambda RegleLargeurColonne
    {
        get { return _regleLargeurColonne; }
    }

    // IsLargeurColonneVisible
    public bool IsLargeurColonneVisible
    {
        // The column width applies only to a page report of type Listing.
        get { return _reportVm.IsPage && _reportVm.SelectedTypeReportVM == EnumTypeReportVM.Listing; }
    }

    private string _largeurColonne;

    private static readonly string LargeurColonnePropertyName = ReflexionHelper<ChampPropertiesVM>.GetNomMembreAvecAjout(vm => vm.LargeurColonne);

    // LargeurColonne
    public string LargeurColonne
    {
        get { return _largeurColonne; }
        set
        {
            _largeurColonne = value;
            OnPropertyChanged(LargeurColonnePropertyName);
            // The width is kept as the raw text entered, and its rule is checked after every
            // assignment, so invalid text stays visible alongside the rule's result.
            RegleLargeurColonne.Verifier();
        }
    }

    // RegleZoneListing
    private readonly RegleNomZone _regleZoneListing;

    public RegleNomZone RegleZoneListing
    {
        get { return _regleZoneListing; }
    }

    // IsZoneListingVisible
    private readonly bool _isZoneListingVisible;

    public bool IsZoneListingVisible
    {
        get { return _isZoneListingVisible; }
    }

    // IsZoneListing
    private bool _isZoneListing;

    private static readonly string IsZoneListingPropertyName = ReflexionHelper<ChampPropertiesVM>.GetNomMembreAvecAjout(vm => vm.IsZoneListing);

    public bool IsZoneListing
    {
        get { return _isZoneListing; }
        set
        {
            _isZoneListing = value;
            OnPropertyChanged(IsZoneListingPropertyName);
            // An empty zone name is filled on every toggle, on or off. It is built by
            // NomHelper.NouveauNom from the existing zone names and the field name upper-cased
            // with the invariant culture, so a field named "Total" starts from "TOTAL" whatever
            // the user's locale.
            if (string.IsNullOrEmpty(NomZoneListing))
                NomZoneListing = NomHelper.NouveauNom(_elementsTableur.Zones.Select(_ => _.Nom), _champ.Nom.ToUpper(CultureInfo.InvariantCulture), false, false, 1);
            // The rule is reached through ?. so the check is skipped when no zone rule was
            // provided.
            RegleZoneListing?.Verifier();
        }
    }

    private string _nomZoneListing;

    private static readonly string NomZoneListingPropertyName = ReflexionHelper<ChampPropertiesVM>.GetNomMembreAvecAjout(vm => vm.NomZoneListing);

    // NomZoneListing
    public string NomZoneListing
    {
        get { return _nomZoneListing; }
        set
        {
            _nomZoneListing = value;
            OnPropertyChanged(NomZoneListingPropertyName);
            // The zone rule is checked again after every name change, including the generated name
            // assigned by IsZoneListing.
            RegleZoneListing?.Verifier();
        }
    }

    private readonly ListCollectionView _zones;

    public ListCollectionView Zones { get => _zones; }

    private bool _isChargementZoneEnCours;

    private static readonly string IsChargementZoneEnCoursPropertyName = ReflexionHelper<ChampPropertiesVM>.GetNomMembreAvecAjout(vm => vm.IsChargementZoneEnCours);

    public bool IsChargementZoneEnCours
    {
        get { return _isChargementZoneEnCours; }
        set
        {
            _isChargementZoneEnCours = value;
            OnPropertyChanged(IsChargementZoneEnCoursPropertyName);
        }
    }

    public bool IsChampNotTransformed
    {
        // The value is the negation of the field's IsTransformed flag.
        get { return _champ.IsTransformed == false; }
    }

    #endregion Properties

    #region Commands

    private ICommand _afficherMessageLienHyperTexteCommand;

    public ICommand AfficherMessageLienHyperTexteCommand
    {
        get { return _afficherMessageLienHyperTexteCommand ?? (_afficherMessageLienHyperTexteCommand = new DelegateCommand(ExecuteAfficherMessageLienHyperTexte)); }
    }

    private ICommand _reinitialiserNomSourceCommand;

    public ICommand ReinitialiserNomSourceCommand
    {
        // This is the only command here with a can-execute predicate, so the view can disable it.
        get { return _reinitialiserNomSourceCommand ?? (_reinitialiserNomSourceCommand = new DelegateCommand(ExecuteReinitialiserNomSourceCommand, CanExecuteReinitialiserNomSourceCommand)); }
    }

    #endregion Commands

    #region Methods

    public override UndoRedoBase CreerUndoRedoPourCreation()
    {
        // Creating a field is not done through this properties view model, so asking for a
        // creation undo always throws an internal exception identified by its resource name.
        throw new InterneException(nameof(Resources.ExceptionInterne_ModificationUnicite));
    }

    public override UndoRedoBase CreerUndoRedoPourModification()
    {
        bool isChampCalculedVM = _champCalculeModele is ChampCalculedVM;
        var undoRedo = new CalculatedFieldEditUndo(this, _champCalculeModele, _champ);

        // When the model is a ChampCalculedVM, the edit undo is wrapped with the report's selected
        // complement model, its project builder manager and the bound object of the selected
        // source base. Any other model gets the plain edit undo.
        if (isChampCalculedVM)
        {
            return new ComplementUndoRedo(undoRedo, _reportVm.SelectedComplementModeleVM, _reportVm.GetManagerProjetBuilder(), _reportVm.SelectedSourceBaseVM.ObjetBinded);
        }

        return undoRedo;
    }

    protected override void OkExecute()
    {
        // The edits are applied before the window is closed. Swapping the two calls would close
        // the dialog before its values are written back.
        Appliquer();
        WindowManager.CloseWindow(this, true, true);
    }

    // OnFermer
    public override void OnFermer()
    {
        // The base closing logic runs first, then the interaction controls of this view model are
        // released.
        base.OnFermer();
        OnFermerInteractionControls();
    }

    #endregion Methods
}
