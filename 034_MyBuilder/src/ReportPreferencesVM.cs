/*
 * Holds the editable report-builder preferences for a dialog and pushes them back into the project
 * and, optionally, the open report. Each setting is a field-backed property whose setter stores
 * the value and raises a change notification by name through ReflexionHelper, with no equality
 * check. Display masks live in an observable list that the commands and the drag-and-drop
 * container members reorder. The constructor records three totals flags from the
 * PreferenceBuilder, builds the cross-tab and listing format view models, fills the choice list,
 * and then loads the values through AppliquerPreferenceParDefaut. Appliquer records a
 * PreferenceUndoRedo first. It then, only when a report view model exists and the report was in
 * field or final view at construction, may ask for confirmation and apply a
 * ReportPropertiesUndoRedo.
 */
using MyBuilder.BI.BI.Classe;
using MyBuilder.BI.BI.MyEnum;
using MyBuilder.BI.MyPreference.Classe;
using MyBuilder.RUI.VueModele;
using MyBuilder.RUI.VueModele.Interface;
using MyBuilder.RUI.VueModele.MyEnum;
using MyCore.FW.Helper;
using GalroVik.FW;
using GalroVik.FW.Classe;
using GalroVik.FW.Helper;
using GalroVik.RUI.VueModele;
using GalroVik.RUI.VueModele.Interface;
using MyKernel.RUI.Vue.DragAndDropManager;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.MyEnum;
using GalroVik.FW.MyEnum;
using MyTranslation.FW;
using MyTranslation.FW.MyEnum;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;

internal sealed partial class ReportPreferencesVM : ProprieteVueModeleDCBase, IConteneurDraggable<MasqueAffichageVM>, IConteneurDroppable<MasqueAffichageVM>, IOwnerGraphiqueVM
{
    /// <summary>
    /// Source of the values loaded into this view model. It is also handed to both format view
    /// models and to every PreferenceUndoRedo this class creates.
    /// </summary>
    private readonly PreferenceBuilder _PreferenceBuilder;
    /// <summary>
    /// Obtained with an 'as' cast, so it is null when the owner's ManagerReport is of another type.
    /// It is passed unchanged into PreferenceUndoRedo.
    /// </summary>
    private readonly MyBuilder.BI.BI.Classe.ManagerProjetBuilder _ManagerProjetBuilder;
    private readonly ReportVM _ReportVM;
    private readonly ReportContext2 _Proprietaire;
    /// <summary>
    /// Evaluated once in the constructor from the report's view state. Appliquer needs it true,
    /// together with a non-null _ReportVM, before it touches the open report.
    /// </summary>
    private readonly Boolean _IsVueReport;
    /// <summary>
    /// This flag and the next two are copies of the PreferenceBuilder totals settings taken before
    /// any edit. Appliquer compares them with the current values to add a warning line for each
    /// totals option switched from on to off.
    /// </summary>
    private readonly Boolean _IsAjouterTotauxEnColonneInitial;
    private readonly Boolean _IsAjouterTotauxEnLigneInitial;
    private readonly Boolean _IsAjouterTotauxListingInitial;
    /// <summary>
    /// Static, so the selected tab is shared by every instance and survives from one dialog
    /// instance to the next within the process.
    /// </summary>
    private static EnumOnglet _OngletSelected;
    public EnumOnglet OngletSelected
    {
        get
        {
            return _OngletSelected;
        }
        set
        {
            // Also notifies the two derived tab flags, because both are computed from this value
            // and have no setters of their own.
            _OngletSelected = value;
            this.OnPropertyChanged(ReflexionHelper<ReportPreferencesVM>.GetNomMembreAvecAjout(c => c.OngletSelected));
            this.OnPropertyChanged(ReflexionHelper<ReportPreferencesVM>.GetNomMembreAvecAjout(c => c.IsOngletFormatTableauSelected));
            this.OnPropertyChanged(ReflexionHelper<ReportPreferencesVM>.GetNomMembreAvecAjout(c => c.Is1OngletFormatSelected));
        }
    }

    #region Onglet Export

    private Boolean _IsConfirmationSuppressionElementReport;
    public Boolean IsConfirmationSuppressionElementReport
    {
        get
        {
            return _IsConfirmationSuppressionElementReport;
        }
        set
        {
            _IsConfirmationSuppressionElementReport = value;
            this.OnPropertyChanged(ReflexionHelper<ReportPreferencesVM>.GetNomMembreAvecAjout(c => c.IsConfirmationSuppressionElementReport));
        }
    }

    /// <summary>
    /// Filled once in the constructor with one entry per EnumChoixPreference value, each entry
    /// bound to the selector below.
    /// </summary>
    private ObservableCollection<NommableValeurTraduisibleVM<EnumChoixPreference>> _ListeChoixIsConfirmationVoirValeurFiltre = new ObservableCollection<NommableValeurTraduisibleVM<EnumChoixPreference>>();
    public ObservableCollection<NommableValeurTraduisibleVM<EnumChoixPreference>> ListeChoixIsConfirmationVoirValeurFiltre
    {
        get { return _ListeChoixIsConfirmationVoirValeurFiltre; }
    }

    /// <summary>
    /// Built with an empty string argument; the constructor passes this selector to every entry of
    /// the list above.
    /// </summary>
    private SelecteurUnique<NommableValeurTraduisibleVM<EnumChoixPreference>> _SelecteurChoixIsConfirmationVoirValeurFiltre = new SelecteurUnique<NommableValeurTraduisibleVM<EnumChoixPreference>>(string.Empty);
    public SelecteurUnique<NommableValeurTraduisibleVM<EnumChoixPreference>> SelecteurChoixIsConfirmationVoirValeurFiltre
    {
        get { return _SelecteurChoixIsConfirmationVoirValeurFiltre; }
    }

    private Boolean _IsConfirmationValidationProprieteIfAvertissement;
    public Boolean IsConfirmationValidationProprieteIfAvertissement
    {
        get
        {
            return _IsConfirmationValidationProprieteIfAvertissement;
        }
        set
        {
            _IsConfirmationValidationProprieteIfAvertissement = value;
            this.OnPropertyChanged(ReflexionHelper<ReportPreferencesVM>.GetNomMembreAvecAjout(c => c.IsConfirmationValidationProprieteIfAvertissement));
        }
    }
    private Boolean _IsConfirmerRecuperationReport;
    public Boolean IsConfirmerRecuperationReport
    {
        get
        {
            return _IsConfirmerRecuperationReport;
        }
        set
        {
            _IsConfirmerRecuperationReport = value;
            this.OnPropertyChanged(ReflexionHelper<ReportPreferencesVM>.GetNomMembreAvecAjout(c => c.IsConfirmerRecuperationReport));
        }
    }

    private Boolean _IsDemandeEnregistrerClasseur;
    public Boolean IsDemandeEnregistrerClasseur
    {
        get
        {
            return _IsDemandeEnregistrerClasseur;
        }
        set
        {
            _IsDemandeEnregistrerClasseur = value;
            this.OnPropertyChanged(ReflexionHelper<ReportPreferencesVM>.GetNomMembreAvecAjout(c => c.IsDemandeEnregistrerClasseur));
        }
    }

    /// <summary>
    /// When true, Appliquer skips the confirmation prompt and applies to the report directly.
    /// Appliquer also sets it to true when the user ticks the "do not show again" box.
    /// </summary>
    private Boolean _IsToujoursAppliquerPreference;
    public Boolean IsToujoursAppliquerPreference
    {
        get
        {
            return _IsToujoursAppliquerPreference;
        }
        set
        {
            _IsToujoursAppliquerPreference = value;
            this.OnPropertyChanged(ReflexionHelper<ReportPreferencesVM>.GetNomMembreAvecAjout(c => c.IsToujoursAppliquerPreference));
        }
    }

    private Boolean _IsProposerOuvrirExportZoom;

    public Boolean IsProposerOuvrirExportZoom
    {
        get
        {
            return _IsProposerOuvrirExportZoom;
        }
        set
        {
            _IsProposerOuvrirExportZoom = value;
            this.OnPropertyChanged(ReflexionHelper<ReportPreferencesVM>.GetNomMembreAvecAjout(c => c.IsProposerOuvrirExportZoom));
        }
    }

    #endregion


    #region General

    private Boolean _IsRubanReduit;
    public Boolean IsRubanReduit
    {
        get
        {
            return _IsRubanReduit;
        }
        set
        {
            _IsRubanReduit = value;
            this.OnPropertyChanged(ReflexionHelper<ReportPreferencesVM>.GetNomMembreAvecAjout(c => c.IsRubanReduit));
        }
    }
    private Boolean _IsHorodate;
    public Boolean IsHorodate
    {
        get
        {
            return _IsHorodate;
        }
        set
        {
            _IsHorodate = value;
            this.OnPropertyChanged(ReflexionHelper<ReportPreferencesVM>.GetNomMembreAvecAjout(c => c.IsHorodate));
        }
    }
    private Boolean _IsSauvegarde;
    public Boolean IsSauvegarde
    {
        get
        {
            return _IsSauvegarde;
        }
        set
        {
            _IsSauvegarde = value;
            this.OnPropertyChanged(ReflexionHelper<ReportPreferencesVM>.GetNomMembreAvecAjout(c => c.IsSauvegarde));
        }
    }
    private Boolean _IsCalculManuelZoom;
    public Boolean IsCalculManuelZoom
    {
        get
        {
            return _IsCalculManuelZoom;
        }
        set
        {
            _IsCalculManuelZoom = value;
            this.OnPropertyChanged(ReflexionHelper<ReportPreferencesVM>.GetNomMembreAvecAjout(c => c.IsCalculManuelZoom));
        }
    }
    private Boolean _IsAutoFit;
    public Boolean IsAutoFit
    {
        get
        {
            return _IsAutoFit;
        }
        set
        {
            _IsAutoFit = value;
            this.OnPropertyChanged(ReflexionHelper<ReportPreferencesVM>.GetNomMembreAvecAjout(c => c.IsAutoFit));
        }
    }
    private Boolean _IsAfficherPopupObsolescence;
    public Boolean IsAfficherPopupObsolescence
    {
        get
        {
            return _IsAfficherPopupObsolescence;
        }
        set
        {
            _IsAfficherPopupObsolescence = value;
            this.OnPropertyChanged(ReflexionHelper<ReportPreferencesVM>.GetNomMembreAvecAjout(c => c.IsAfficherPopupObsolescence));
        }
    }

    private Boolean _IsAfficheLibelleListing;
    public Boolean IsAfficheLibelleListing
    {
        get
        {
            return _IsAfficheLibelleListing;
        }
        set
        {
            _IsAfficheLibelleListing = value;
            this.OnPropertyChanged(ReflexionHelper<ReportPreferencesVM>.GetNomMembreAvecAjout(c => c.IsAfficheLibelleListing));
        }
    }

    private Boolean _IsDistinct;
    public Boolean IsDistinct
    {
        get
        {
            return _IsDistinct;
        }
        set
        {
            _IsDistinct = value;
            this.OnPropertyChanged(ReflexionHelper<ReportPreferencesVM>.GetNomMembreAvecAjout(c => c.IsDistinct));
        }
    }

    private Boolean _IsAfficheLibelleLigne;

    public Boolean IsAfficheLibelleLigne
    {
        get
        {
            return _IsAfficheLibelleLigne;
        }
        set
        {
            _IsAfficheLibelleLigne = value;
            this.OnPropertyChanged(ReflexionHelper<ReportPreferencesVM>.GetNomMembreAvecAjout(c => c.IsAfficheLibelleLigne));
        }
    }

    private Boolean _IsAfficheLibelleColonne;
    public Boolean IsAfficheLibelleColonne
    {
        get
        {
            return _IsAfficheLibelleColonne;
        }
        set
        {
            _IsAfficheLibelleColonne = value;
            this.OnPropertyChanged(ReflexionHelper<ReportPreferencesVM>.GetNomMembreAvecAjout(c => c.IsAfficheLibelleColonne));
        }
    }
    private Boolean _IsAfficheLibelleIndicateur;
    public Boolean IsAfficheLibelleIndicateur
    {
        get
        {
            return _IsAfficheLibelleIndicateur;
        }
        set
        {
            _IsAfficheLibelleIndicateur = value;
            this.OnPropertyChanged(ReflexionHelper<ReportPreferencesVM>.GetNomMembreAvecAjout(c => c.IsAfficheLibelleIndicateur));
        }
    }

    private Boolean _IsFusion;
    public Boolean IsFusion
    {
        get
        {
            return _IsFusion;
        }
        set
        {
            _IsFusion = value;
            this.OnPropertyChanged(ReflexionHelper<ReportPreferencesVM>.GetNomMembreAvecAjout(c => c.IsFusion));
        }
    }
    private Boolean _IsPositionIndicateurAmont;
    public Boolean IsPositionIndicateurAmont
    {
        get
        {
            return _IsPositionIndicateurAmont;
        }
        set
        {
            _IsPositionIndicateurAmont = value;
            this.OnPropertyChanged(ReflexionHelper<ReportPreferencesVM>.GetNomMembreAvecAjout(c => c.IsPositionIndicateurAmont));
        }
    }

    private Boolean _IsAjouterTotauxEnLigne;
    public Boolean IsAjouterTotauxEnLigne
    {
        get
        {
            return _IsAjouterTotauxEnLigne;
        }
        set
        {
            _IsAjouterTotauxEnLigne = value;
            this.OnPropertyChanged(ReflexionHelper<ReportPreferencesVM>.GetNomMembreAvecAjout(c => c.IsAjouterTotauxEnLigne));
        }
    }
    /// <summary>
    /// The two vertical alignment flags for line totals are separate booleans. Neither setter
    /// clears the other, so keeping them exclusive is up to the view or the code that loads them.
    /// </summary>
    private Boolean _IsAlignementTotalLigneEnHaut;
    public Boolean IsAlignementTotalLigneEnHaut
    {
        get
        {
            return _IsAlignementTotalLigneEnHaut;
        }
        set
        {
            _IsAlignementTotalLigneEnHaut = value;
            this.OnPropertyChanged(ReflexionHelper<ReportPreferencesVM>.GetNomMembreAvecAjout(c => c.IsAlignementTotalLigneEnHaut));
        }
    }
    private Boolean _IsAlignementTotalLigneEnBas;
    public Boolean IsAlignementTotalLigneEnBas
    {
        get
        {
            return _IsAlignementTotalLigneEnBas;
        }
        set
        {
            _IsAlignementTotalLigneEnBas = value;
            this.OnPropertyChanged(ReflexionHelper<ReportPreferencesVM>.GetNomMembreAvecAjout(c => c.IsAlignementTotalLigneEnBas));
        }
    }
    private Boolean _IsAjouterTotauxListing;
    public Boolean IsAjouterTotauxListing
    {
        get
        {
            return _IsAjouterTotauxListing;
        }
        set
        {
            _IsAjouterTotauxListing = value;
            this.OnPropertyChanged(ReflexionHelper<ReportPreferencesVM>.GetNomMembreAvecAjout(c => c.IsAjouterTotauxListing));
        }
    }
    /// <summary>
    /// Same pattern as the line totals: two independent top and bottom flags with no cross-update
    /// in the setters.
    /// </summary>
    private Boolean _IsAlignementTotalListingEnHaut;
    public Boolean IsAlignementTotalListingEnHaut
    {
        get
        {
            return _IsAlignementTotalListingEnHaut;
        }
        set
        {
            _IsAlignementTotalListingEnHaut = value;
            this.OnPropertyChanged(ReflexionHelper<ReportPreferencesVM>.GetNomMembreAvecAjout(c => c.IsAlignementTotalListingEnHaut));
        }
    }
    private Boolean _IsAlignementTotalListingEnBas;
    public Boolean IsAlignementTotalListingEnBas
    {
        get
        {
            return _IsAlignementTotalListingEnBas;
        }
        set
        {
            _IsAlignementTotalListingEnBas = value;
            this.OnPropertyChanged(ReflexionHelper<ReportPreferencesVM>.GetNomMembreAvecAjout(c => c.IsAlignementTotalListingEnBas));
        }
    }
    private Boolean _IsAjouterTotauxEnColonne;
    public Boolean IsAjouterTotauxEnColonne
    {
        get
        {
            return _IsAjouterTotauxEnColonne;
        }
        set
        {
            _IsAjouterTotauxEnColonne = value;
            this.OnPropertyChanged(ReflexionHelper<ReportPreferencesVM>.GetNomMembreAvecAjout(c => c.IsAjouterTotauxEnColonne));
        }
    }
    /// <summary>
    /// Left and right alignment of column totals are also independent flags; setting one leaves the
    /// other unchanged.
    /// </summary>
    private Boolean _IsAlignementTotalColonneAGauche;

    public Boolean IsAlignementTotalColonneAGauche
    {
        get
        {
            return _IsAlignementTotalColonneAGauche;
        }
        set
        {
            _IsAlignementTotalColonneAGauche = value;
            this.OnPropertyChanged(ReflexionHelper<ReportPreferencesVM>.GetNomMembreAvecAjout(c => c.IsAlignementTotalColonneAGauche));
        }
    }
    private Boolean _IsAlignementTotalColonneADroite;
    public Boolean IsAlignementTotalColonneADroite
    {
        get
        {
            return _IsAlignementTotalColonneADroite;
        }
        set
        {
            _IsAlignementTotalColonneADroite = value;
            this.OnPropertyChanged(ReflexionHelper<ReportPreferencesVM>.GetNomMembreAvecAjout(c => c.IsAlignementTotalColonneADroite));
        }
    }
    private Boolean _IsAlignementIndicateursColonne;
    public Boolean IsAlignementIndicateursColonne
    {
        get
        {
            return _IsAlignementIndicateursColonne;
        }
        set
        {
            _IsAlignementIndicateursColonne = value;
            this.OnPropertyChanged(ReflexionHelper<ReportPreferencesVM>.GetNomMembreAvecAjout(c => c.IsAlignementIndicateursColonne));
        }
    }
    private Boolean _IsAlignementIndicateursLigne;
    public Boolean IsAlignementIndicateursLigne
    {
        get
        {
            return _IsAlignementIndicateursLigne;
        }
        set
        {
            _IsAlignementIndicateursLigne = value;
            this.OnPropertyChanged(ReflexionHelper<ReportPreferencesVM>.GetNomMembreAvecAjout(c => c.IsAlignementIndicateursLigne));
        }
    }


    private Int32 _HauteurSegment;
    public Int32 HauteurSegment
    {
        get
        {
            return _HauteurSegment;
        }
        set
        {
            _HauteurSegment = value;
            this.OnPropertyChanged(ReflexionHelper<ReportPreferencesVM>.GetNomMembreAvecAjout(c => c.HauteurSegment));
        }
    }
    private Int32 _LargeurSegment;
    public Int32 LargeurSegment
    {
        get
        {
            return _LargeurSegment;
        }
        set
        {
            _LargeurSegment = value;
            this.OnPropertyChanged(ReflexionHelper<ReportPreferencesVM>.GetNomMembreAvecAjout(c => c.LargeurSegment));
        }
    }

    /// <summary>
    /// The private setter raises no change notification, so a replaced collection is not picked up
    /// by an existing binding.
    /// </summary>
    private MyObservableNommableValeurCollection<EnumPositionSegment> _PositionsSegment;
    public MyObservableNommableValeurCollection<EnumPositionSegment> PositionsSegment
    {
        get { return _PositionsSegment; }
        private set
        {
            _PositionsSegment = value;
        }
    }


    /// <summary>
    /// Currently chosen segment position entry; it is notified on set, unlike the collection it is
    /// picked from.
    /// </summary>
    private NommableValeurVM<EnumPositionSegment> _PositionSegment;
    public NommableValeurVM<EnumPositionSegment> PositionSegment
    {
        get
        {
            return _PositionSegment;
        }
        set
        {
            _PositionSegment = value;
            this.OnPropertyChanged(ReflexionHelper<ReportPreferencesVM>.GetNomMembreAvecAjout(c => c.PositionSegment));
        }
    }


    /// <summary>
    /// Same as PositionsSegment: the private setter stores the collection without a notification.
    /// </summary>
    private MyObservableNommableValeurCollection<EnumPositionTcd> _PositionsTcd;
    public MyObservableNommableValeurCollection<EnumPositionTcd> PositionsTcd
    {
        get { return _PositionsTcd; }
        private set
        {
            _PositionsTcd = value;
        }
    }


    private NommableValeurVM<EnumPositionTcd> _PositionTcd;
    public NommableValeurVM<EnumPositionTcd> PositionTcd
    {
        get
        {
            return _PositionTcd;
        }
        set
        {
            _PositionTcd = value;
            this.OnPropertyChanged(ReflexionHelper<ReportPreferencesVM>.GetNomMembreAvecAjout(c => c.PositionTcd));
        }
    }

    private Int32 _DistanceLargeurRupture;
    public Int32 DistanceLargeurRupture
    {
        get
        {
            return _DistanceLargeurRupture;
        }
        set
        {
            _DistanceLargeurRupture = value;
            this.OnPropertyChanged(ReflexionHelper<ReportPreferencesVM>.GetNomMembreAvecAjout(c => c.DistanceLargeurRupture));
        }
    }
    private Int32 _DistanceHauteurRupture;
    public Int32 DistanceHauteurRupture
    {
        get
        {
            return _DistanceHauteurRupture;
        }
        set
        {
            _DistanceHauteurRupture = value;
            this.OnPropertyChanged(ReflexionHelper<ReportPreferencesVM>.GetNomMembreAvecAjout(c => c.DistanceHauteurRupture));
        }
    }

    /// <summary>
    /// Created in the constructor with this instance as owner and two null arguments, before the
    /// preference values are loaded.
    /// </summary>
    private CrossTabFormatVM _FormatTableauCroiseVM;
    public CrossTabFormatVM FormatTableauCroiseVM
    {
        get
        {
            return _FormatTableauCroiseVM;
        }
        set
        {
            _FormatTableauCroiseVM = value;
            this.OnPropertyChanged(ReflexionHelper<ReportPreferencesVM>.GetNomMembreAvecAjout(c => c.FormatTableauCroiseVM));
        }
    }

    private ListingFormatVM _FormatListingVM;
    public ListingFormatVM FormatListingVM
    {
        get
        {
            return _FormatListingVM;
        }
        set
        {
            _FormatListingVM = value;
            this.OnPropertyChanged(ReflexionHelper<ReportPreferencesVM>.GetNomMembreAvecAjout(c => c.FormatListingVM));
        }
    }

    /// <summary>
    /// The private setter means only this class can replace the chart properties; replacement is
    /// notified.
    /// </summary>
    private ProprieteGraphiqueDC _ProprieteGraphique;
    public ProprieteGraphiqueDC ProprieteGraphique
    {
        get
        {
            return _ProprieteGraphique;
        }
        private set
        {
            _ProprieteGraphique = value;
            this.OnPropertyChanged(ReflexionHelper<ReportPreferencesVM>.GetNomMembreAvecAjout(c => c.ProprieteGraphique));
        }
    }
    private ProprieteJaugeDC _ProprieteJauge;
    public ProprieteJaugeDC ProprieteJauge
    {
        get
        {
            return _ProprieteJauge;
        }
        private set
        {
            _ProprieteJauge = value;
            this.OnPropertyChanged(ReflexionHelper<ReportPreferencesVM>.GetNomMembreAvecAjout(c => c.ProprieteJauge));
        }
    }



    /// <summary>
    /// Readonly ordered list of display masks. Its order is changed only by Dropper and the move
    /// commands, and Dropper works by removing and reinserting the item.
    /// </summary>
    private readonly ObservableCollection<MasqueAffichageVM> _MasquesAffichage = new ObservableCollection<MasqueAffichageVM>();
    public ObservableCollection<MasqueAffichageVM> MasquesAffichage
    {
        get { return _MasquesAffichage; }
    }

    /// <summary>
    /// Exposed again through Selecteur as the selection source for the drag-and-drop container.
    /// </summary>
    private readonly SelecteurUnique<MasqueAffichageVM> _SelecteurMasque = new SelecteurUnique<MasqueAffichageVM>();
    public SelecteurUnique<MasqueAffichageVM> SelecteurMasque
    {
        get { return _SelecteurMasque; }
    }

    /// <summary>
    /// Each command is created on the first read of its property and cached in the field, so
    /// bindings always get the same instance.
    /// </summary>
    private ICommand _AjouterMasqueCommand;
    public ICommand AjouterMasqueCommand
    {
        get
        {
            return _AjouterMasqueCommand ?? (_AjouterMasqueCommand = new DelegateCommand(AjouterMasqueConfirmation));
        }
    }

    private ICommand _SupprimerMasqueCommand;
    public ICommand SupprimerMasqueCommand
    {
        get
        {
            // Typed on MasqueAffichageVM, so the command parameter is the mask to delete, checked
            // by CanSupprimerMasque.
            return _SupprimerMasqueCommand ?? (_SupprimerMasqueCommand = new DelegateCommand<MasqueAffichageVM>(SupprimerMasqueConfirmation, CanSupprimerMasque, false));
        }
    }

    private ICommand _MonterMasqueCommand;
    public ICommand MonterMasqueCommand
    {
        get
        {
            return _MonterMasqueCommand ?? (_MonterMasqueCommand = new DelegateCommand(MonterMasqueAction, CanMonterMasque));
        }
    }

    private ICommand _DescendreMasqueCommand;
    public ICommand DescendreMasqueCommand
    {
        get
        {
            return _DescendreMasqueCommand ?? (_DescendreMasqueCommand = new DelegateCommand(DescendreMasqueAction, CanDescendreMasque));
        }
    }

    /// <summary>
    /// Objects that are not masks are refused; for a mask the answer comes from IsAllowDragMasque.
    /// </summary>
    public bool IsAllowDrag(Object o)
    {
        MasqueAffichageVM m = o as MasqueAffichageVM;
        return m != null && IsAllowDragMasque(m);
    }

    public ISelecteur<MasqueAffichageVM> Selecteur
    {
        get { return SelecteurMasque; }
    }

    /// <summary>
    /// Nothing to finish after a drag, because the whole reorder is done inside Dropper on the same
    /// list.
    /// </summary>
    public void FinaliserDrag()
    {
    }

    /// <summary>
    /// The untyped overload filters the payload type. Anything that is not a mask yields None,
    /// which blocks the drop.
    /// </summary>
    public DragDropEffects IsAllowDrop(Object o)
    {
        MasqueAffichageVM m = o as MasqueAffichageVM;
        if (m != null)
        {
            return IsAllowDrop(m);
        }
        else
        {
            return DragDropEffects.None;
        }
    }

    /// <summary>
    /// Every mask is accepted as a Move, whatever its current position or source container.
    /// </summary>
    public DragDropEffects IsAllowDrop(MasqueAffichageVM m)
    {
        return DragDropEffects.Move;
    }

    /// <summary>
    /// A payload that is not a mask is ignored without feedback.
    /// </summary>
    public void Dropper(Object o, Int32 index, IConteneurDraggable conteneurSource)
    {
        MasqueAffichageVM m = o as MasqueAffichageVM;
        if (m != null)
        {
            Dropper(m, index, conteneurSource);
        }
    }

    /// <summary>
    /// This container is never a group receiver, so drops are always handled as single items.
    /// </summary>
    public Boolean IsReceveurGroupe(Object o)
    {
        return false;
    }

    /// <summary>
    /// The index is the insertion point counted in the list before removal, and conteneurSource is
    /// not used. When the mask sits before the target, removing it shifts later items left by one,
    /// hence the decrement. Example: in [A,B,C,D], dropping A at 3 gives index 2, removal gives
    /// [B,C,D], and insertion gives [B,C,A,D]. Dropping D at 1 needs no adjustment and gives
    /// [A,D,B,C]. Dropping A at 1 becomes index 0, so the list ends up unchanged.
    /// </summary>
    public void Dropper(MasqueAffichageVM m, Int32 index, IConteneurDraggable conteneurSource)
    {
        Int32 indexEncours = _MasquesAffichage.IndexOf(m);
        if (indexEncours < index)
        {
            index--;
        }
        else if (indexEncours == index)
        {
            // Dropping a mask onto its own position needs no remove or insert, so the method
            // returns early.
            return;
        }
        _MasquesAffichage.Remove(m);
        _MasquesAffichage.Insert(index, m);
    }

    private EnumLanguePourFormule _LanguePourFormule;
    public EnumLanguePourFormule LanguePourFormule
    {
        get
        {
            return _LanguePourFormule;
        }
        set
        {
            _LanguePourFormule = value;
            this.OnPropertyChanged(ReflexionHelper<ReportPreferencesVM>.GetNomMembreAvecAjout(c => c.LanguePourFormule));
        }
    }

    /// <summary>
    /// Unlike the segment and table position collections, replacing this list through its private
    /// setter does raise a notification.
    /// </summary>
    private ObservableCollection<EnumLanguePourFormule> _Langues;
    public ObservableCollection<EnumLanguePourFormule> Langues
    {
        get { return _Langues; }
        private set
        {
            _Langues = value;
            this.OnPropertyChanged(ReflexionHelper<ReportPreferencesVM>.GetNomMembreAvecAjout(c => c.Langues));
        }
    }

    /// <summary>
    /// Information rule whose text is read lazily from Traduction each time the lambda runs, so it
    /// follows the current translation.
    /// </summary>
    private RegleBase _RegleAideMaxAllowedMemory = new MyKernel.RUI.VueModele.Regle.RegleInformation(() => Traduction.rs_AideMaxAllowedMemory);
    public RegleBase RegleAideMaxAllowedMemory
    {
        get { return _RegleAideMaxAllowedMemory; }
    }

    private Int32 _MaxAllowedMemory;
    public Int32 MaxAllowedMemory
    {
        get
        {
            return _MaxAllowedMemory;
        }
        set
        {
            _MaxAllowedMemory = value;
            this.OnPropertyChanged(ReflexionHelper<ReportPreferencesVM>.GetNomMembreAvecAjout(c => c.MaxAllowedMemory));
        }
    }

    private ICommand _ReinitialiserCommand;
    public ICommand ReinitialiserCommand
    {
        get
        {
            // The parameter is the tab to reset, passed as an EnumOnglet to
            // AppliquerPreferenceParDefaut. The constructor instead calls the overload that takes
            // the builder and null.
            return _ReinitialiserCommand ?? (_ReinitialiserCommand = new DelegateCommand<EnumOnglet>(AppliquerPreferenceParDefaut, null, false));
        }
    }

    #endregion

    /// <summary>
    /// Derived from OngletSelected and refreshed by its setter's notification.
    /// </summary>
    public Boolean IsOngletFormatTableauSelected
    {
        get
        {
            return OngletSelected == EnumOnglet.MiseEnPageTableau;
        }
    }

    /// <summary>
    /// True when either the table layout tab or a tab accepted by IsOngletFormatLayoutSelected is
    /// selected.
    /// </summary>
    public Boolean Is1OngletFormatSelected
    {
        get
        {
            return IsOngletFormatTableauSelected || IsOngletFormatLayoutSelected();
        }
    }

    /// <summary>
    /// Shares the owner's UndoRedoManager, so preference edits and report updates land in the same
    /// undo history.
    /// </summary>
    internal ReportPreferencesVM(PreferenceBuilder preferenceBuilder, ReportContext2 proprietaire) : base(false, proprietaire.UndoRedoManager, true)
    {
        this._PreferenceBuilder = preferenceBuilder;
        // Records whether the report is in field view or final report view at construction time.
        this._IsVueReport = proprietaire.ReportVM.EtatVisualisationBuilder.IsIn(EnumEtatVisualisationBuilder.VueChamp, EnumEtatVisualisationBuilder.VueReportFinal);
        this._ManagerProjetBuilder = proprietaire.ManagerReport as MyBuilder.BI.BI.Classe.ManagerProjetBuilder;
        this._ReportVM = proprietaire.ReportVM;
        this._Proprietaire = proprietaire;
        // The totals snapshots must be taken before AppliquerPreferenceParDefaut runs, so they
        // hold the builder's values and not the dialog's edits.
        this._IsAjouterTotauxListingInitial = this._PreferenceBuilder.IsAjouterTotauxListing;
        this._IsAjouterTotauxEnColonneInitial = this._PreferenceBuilder.IsAjouterTotauxEnColonne;
        this._IsAjouterTotauxEnLigneInitial = this._PreferenceBuilder.IsAjouterTotauxEnLigne;

        // Both format view models receive this instance as owner and are created before the
        // defaults are applied, so the load that follows can reach them.
        FormatTableauCroiseVM = new CrossTabFormatVM(preferenceBuilder, this, null, null, true);
        FormatListingVM = new ListingFormatVM(preferenceBuilder, this, null, null, true);

        //chargement des choix enumerée pour la combobox
        foreach (EnumChoixPreference m_Choix in EnumHelper.GetValeurs<EnumChoixPreference>())
        {
            // Each entry shows the translation whose key is the enum value name, and is tied to
            // the shared selector.
            this.ListeChoixIsConfirmationVoirValeurFiltre.Add(new NommableValeurTraduisibleVM<EnumChoixPreference>(m_Choix,
                                                                                      m => Traduction.GetString(m.ToString()), SelecteurChoixIsConfirmationVoirValeurFiltre));
        }
        // Last step: copies the preference values into the properties once the lists and format
        // view models exist.
        this.AppliquerPreferenceParDefaut(preferenceBuilder, null);
    }

    /// <summary>
    /// Creation and modification are recorded the same way, as one PreferenceUndoRedo.
    /// </summary>
    public override UndoRedoBase CreerUndoRedoPourCreation()
    {
        return CreerUndoRedoPourModification();
    }

    public override UndoRedoBase CreerUndoRedoPourModification()
    {
        // A fresh undo-redo capturing this view model, the builder and the manager is built on
        // each call.
        return new PreferenceUndoRedo(this, _PreferenceBuilder, _ManagerProjetBuilder);
    }

    protected override void Appliquer()
    {
        // The preference change is recorded before anything else, so it is kept even if the report
        // update below is declined or skipped.
        UndoRedoManager.Do(CreerUndoRedoPourModification());

        if (_ReportVM != null &&                                            // on peut définir ReportVM comme null pour creer une résultat strictement pour tester une preference 
            _IsVueReport == true)
        {
            // Starts at OK so that, when the prompt is skipped, the report is updated without
            // asking.
            EnumDialogResult m_Result = EnumDialogResult.OK;
            // test si l'utilisateur veut toujpurs appliquer la pref
            if (this.IsToujoursAppliquerPreference == false &&
                _Proprietaire.ReportVM.EtatVisualisationBuilder.IsIn(EnumEtatVisualisationBuilder.VueChamp, EnumEtatVisualisationBuilder.VueReportFinal))
            {
                // Base question; warning lines are appended to it when needed.
                string m_Message = Traduction.rs_VoulezVousAppliquerPreferencesAuReportEnCours;

                // Example: column totals were on when the dialog opened and are now off, so a line
                // is added saying existing column totals are not removed.
                if (_IsAjouterTotauxEnColonneInitial == true && this.IsAjouterTotauxEnColonne == false)
                {
                    m_Message += "\r\n" + Traduction.rs_TotauxColonnesNonSupprimes;
                }
                if (_IsAjouterTotauxEnLigneInitial == true && this.IsAjouterTotauxEnLigne == false)
                {
                    m_Message += "\r\n" + Traduction.rs_TotauxLigneNonSupprimes;
                }
                if (_IsAjouterTotauxListingInitial == true && this.IsAjouterTotauxListing == false)
                {
                    m_Message += "\r\n" + Traduction.rs_TotauxListingNonSupprimes;
                }
                // A line break and the warning about losing format overrides are always appended,
                // whatever the totals lines.
                m_Message += "\r\n";
                m_Message += Traduction.rs_AttentionVousAllezPerdreVosSurchargesDeFormat;
                // Filled by the dialog through the ref argument, which reports whether the user
                // ticked the checkbox.
                Boolean m_DoNotShowAgain = false;
                // A Yes/No dialog with a "do not show again" checkbox. The report is updated only
                // when the result ends up as OK.
                m_Result = Prompt.ShowMessageWithCheckBox(m_Message, EnumCustomDialogIcons.Question, ref m_DoNotShowAgain, Traduction.rs_NePlusAfficherCeMessage, EnumBoutonsDialog.YesNo);
                // Ticking the box forces OK whatever the button. It also sets
                // IsToujoursAppliquerPreference so that later applies skip this prompt.
                if (m_DoNotShowAgain == true)
                {
                    this.IsToujoursAppliquerPreference = true;
                    m_Result = EnumDialogResult.OK;
                }
            }
            if (m_Result == EnumDialogResult.OK)
            {
                // Applied through _UndoRedoManager.AjouterEtDo, unlike the preference record
                // above. The last argument is the negation of the current view-state test, taken
                // at apply time.
                _UndoRedoManager.AjouterEtDo(new ReportPropertiesUndoRedo(this, _ReportVM, false, !_Proprietaire.ReportVM.EtatVisualisationBuilder.IsIn(EnumEtatVisualisationBuilder.VueChamp,
                                                                                      EnumEtatVisualisationBuilder.VueReportFinal)));
            }
        }
    }
}
