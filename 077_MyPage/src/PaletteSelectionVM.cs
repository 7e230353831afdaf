using Dialogs;
using VelmeRex.BI.Classe.Theme;
using VelmeRex.BI.Interface.Theme;
using MyCore.FW.Helper;
using GalroVik.RUI.VueModele;
using MyKernel.BI.BI.Classe;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;
using MyPage.RUI.VueModele.MyDashboardVM;
using MyTranslation.FW;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;

/// <summary>
/// VueModele Représentant les palettes du projet et les palettes du dashboard
/// </summary>
internal sealed partial class PaletteSelectionVM : ProprieteVueModeleDCBase
{
    private readonly PalettesManager _palettesManager;
    private readonly IEnumerable<DashboardVM>? _dashboards;
    private readonly PersistanceProjetClient? _persistanceProjetClient;
    private readonly Action? _actionSelectPalette;
    private readonly IThemeSelectionnable _themeSelectionnable;

    private IPalette _paletteDashboardParDefaut;
    private bool _isUtilisePaletteProjet;

    private readonly SelecteurUnique<PaletteEditorVM> _selecteurUnique;
    private readonly string _titre;
    private readonly string _description;
    private readonly ObservableCollection<PaletteEditorVM> _listePaletteProjet;
    private readonly ObservableCollection<PaletteEditorVM> _listePaletteDashboard;
    private readonly bool _fromProjet;

    private ICommand? _ajouterPaletteCommand;

    private ICommand? _modifierCommand;

    private ICommand? _dupliquerCommand;

    private ICommand? _supprimerPaletteCommand;
    /// <summary>
    /// The property name is computed once so that change notifications match
    /// IsUtilisePaletteProjet.
    /// </summary>
    private static readonly string IS_UTILISE_PALETTE_PROJET = ReflexionHelper<PaletteSelectionVM>.GetNomMembreAvecAjout<bool>(x => x.IsUtilisePaletteProjet);

    internal PaletteSelectionVM(PalettesManager palettesManager, IThemeSelectionnable thicknessSelectionnable, UndoRedoManager undoRedoManager, string titre, bool fromProjet, string description = "", Action? actionSelectPalette = null, IEnumerable<DashboardVM>? dashboards = null, PersistanceProjetClient? persistanceProjetClient = null) : base(false, undoRedoManager, true)
    {
        _palettesManager = palettesManager;
        _titre = titre;
        _description = description;
        _themeSelectionnable = thicknessSelectionnable;
        _fromProjet = fromProjet;
        _actionSelectPalette = actionSelectPalette;
        _selecteurUnique = new(Traduction.rs_MPV_VM_Pal);
        _dashboards = dashboards;
        _persistanceProjetClient = persistanceProjetClient;
        _listePaletteProjet = new();
        _listePaletteDashboard = new();

        InitialiserComponent();
    }

    #region Property

    /// <summary>
    /// Titre de la ProprieteVueModele
    /// </summary>
    public string Titre => _titre;

    /// <summary>
    /// Description de la ProprieteVueModele
    /// </summary>
    public string Description => _description;

    /// <summary>
    /// Palettes du Projet
    /// </summary>
    public ObservableCollection<PaletteEditorVM> ListePaletteProjet => _listePaletteProjet;

    /// <summary>
    /// Palettes de Dashboard
    /// </summary>
    public ObservableCollection<PaletteEditorVM> ListePaletteDashboard => _listePaletteDashboard;

    /// <summary>
    /// Représente si le Thème sélectionné est un ThemeProjet
    /// </summary>
    public bool IsSelectedThemeProjet => _themeSelectionnable is ThemeProjet;

    /// <summary>
    /// Représente si l'on choisi de travailler avec les palettes du projet 
    /// </summary>
    public bool IsFromProjet => _fromProjet;

    /// <summary>
    /// S'il doit utiliser la palette du projet sinon la palette du Dasboard
    /// </summary>
    public bool IsUtilisePaletteProjet
    {
        get
        {
            return _isUtilisePaletteProjet;
        }
        // Setting this also selects the project palette whose identifier matches the current
        // default dashboard palette. It therefore needs _paletteDashboardParDefaut to be set
        // before it is first assigned.
        set
        {
            _isUtilisePaletteProjet = value;

            PaletteEditorVM? itemPalette = ListePaletteProjet.FirstOrDefault(x => x.ObjetBinded.Identifiant == this._paletteDashboardParDefaut!.Identifiant);
            if (itemPalette is not null)
            {
                itemPalette.IsSelected = true;
            }

            OnPropertyChanged(IS_UTILISE_PALETTE_PROJET);
        }
    }

    #endregion Property

    #region Command

    /// <summary>
    /// Représente la commande pour ajouter une palette
    /// </summary>
    public ICommand AjouterPaletteCommand
    {
        get
        {
            // Each command is created on first access and the same instance is reused afterwards.
            _ajouterPaletteCommand ??= new DelegateCommand(AjouterPalette);

            return _ajouterPaletteCommand;
        }
    }

    /// <summary>
    /// Représente la commande pour Editer une palette
    /// </summary>
    public ICommand EditerCommand
    {
        get
        {
            _modifierCommand ??= new DelegateCommand<PaletteEditorVM>(EditerPalette);

            return _modifierCommand;
        }
    }

    /// <summary>
    /// Représente la commande pour dupliquer une palette
    /// </summary>
    public ICommand DupliquerCommand
    {
        get
        {
            _dupliquerCommand ??= new DelegateCommand<PaletteEditorVM>(DupliquerPalette);

            return _dupliquerCommand;
        }
    }

    /// <summary>
    /// Représente la commande pour supprimer une palette
    /// </summary>
    public ICommand SupprimerPaletteCommand
    {
        get
        {
            _supprimerPaletteCommand ??= new DelegateCommand<PaletteEditorVM>(SupprimerPalette);

            return _supprimerPaletteCommand;
        }
    }

    #endregion Command

    #region Methode

    /// <summary>
    /// This screen only modifies existing choices; creation throws.
    /// </summary>
    public override UndoRedoBase CreerUndoRedoPourCreation()
    {
        throw new NotSupportedException();
    }

    /// <summary>
    /// When the project palette is used, the new default dashboard palette is passed as null.
    /// Otherwise a palette must be selected, or the null-forgiving access throws.
    /// </summary>
    public override UndoRedoBase CreerUndoRedoPourModification()
    {
        IPalette? paletteDefaultDashboard = null;
        if (!IsUtilisePaletteProjet)
        {
            paletteDefaultDashboard = SelecteurPalette.SelectedItem!.ObjetBinded;
        }

        return new PaletteChangeUndoRedo(this, _palettesManager, _paletteDashboardParDefaut, paletteDefaultDashboard, _themeSelectionnable, _dashboards, _persistanceProjetClient, _actionSelectPalette, IsFromProjet);
    }

    #endregion Methode
}
