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
using GalroVik.RUI.Vue;
using MyCore.FW.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;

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

    /// <summary>
    /// Le sélecteur des palettes : la palette choisie pour le thème.
    /// </summary>
    public SelecteurUnique<PaletteEditorVM> SelecteurPalette => _selecteurUnique;

    /// <summary>
    /// The palettes that this window edits: the project's for the project theme, the dashboard's own otherwise.
    /// </summary>
    private ObservableCollection<PaletteEditorVM> ListePaletteEditee => _fromProjet ? _listePaletteProjet : _listePaletteDashboard;

    /// <summary>
    /// Fills the two lists from the manager: inherited palettes (the project's, seen from a dashboard) go to the project
    /// list, locked; the manager's own go to the list of the edited theme. The theme's palette is selected; a dashboard
    /// that has no palette of its own uses the project's.
    /// </summary>
    private void InitialiserComponent()
    {
        foreach ((IPalette palette, bool isPropre) in _palettesManager.GetPalettes())
        {
            PaletteEditorVM editeur = CreerEditeur(palette, isPropre, false);
            (isPropre && !_fromProjet ? _listePaletteDashboard : _listePaletteProjet).Add(editeur);
        }

        IThemeDashboard? themeDashboard = _themeSelectionnable as IThemeDashboard;
        _paletteDashboardParDefaut = themeDashboard?.GetPaletteSelectionned() ?? (_themeSelectionnable as ThemeProjet)?.GetPaletteSelectionned() ?? _palettesManager.PaletteParDefaut!;
        PaletteEditorVM? selection = ListePaletteEditee.FirstOrDefault(x => x.ObjetBinded.Identifiant == _paletteDashboardParDefaut.Identifiant);
        if (selection is not null)
        {
            _selecteurUnique.SelectedItem = selection;
        }

        // A dashboard whose palette is not one of its own uses the project's.
        IsUtilisePaletteProjet = !_fromProjet && selection is null;
    }

    private PaletteEditorVM CreerEditeur(IPalette palette, bool isPropre, bool isNouvelle)
    {
        ICopyable copie = palette.CreerInstance();
        copie.Copy(palette, new CopyArgs());
        return new PaletteEditorVM(palette, _selecteurUnique, !isPropre) { IsDefaultFromTheme = isPropre, IsNouvelle = isNouvelle, Copie = (IPalette)copie };
    }

    /// <summary>
    /// A new palette of the default colours, named after the palettes already there, is selected and opened.
    /// </summary>
    private void AjouterPalette()
    {
        Palette palette = Palette.CreerAvecCouleursParDefaut(ListePaletteEditee.Select(x => x.Nom!).NouveauNom(Traduction.rs_PalettePersonnalisee, false, true));
        AjouterEditeur(palette);
    }

    private void AjouterEditeur(Palette palette)
    {
        PaletteEditorVM editeur = CreerEditeur(palette, true, true);
        ListePaletteEditee.Add(editeur);
        _selecteurUnique.SelectedItem = editeur;
        IsUtilisePaletteProjet = false;
        EditerPalette(editeur);
    }

    /// <summary>
    /// Opens the palette's window; its OK writes the edits into the editor (PaletteViewModel.Appliquer).
    /// </summary>
    private void EditerPalette(PaletteEditorVM editeur)
    {
        if (editeur is null)
        {
            return;
        }

        PaletteViewModel vm = new(editeur);
        WindowManager.ShowWindow(new PaletteWindow(vm), vm, true, true);
    }

    /// <summary>
    /// A new palette with the colours, trend colours and name of the given one.
    /// </summary>
    private void DupliquerPalette(PaletteEditorVM editeur)
    {
        if (editeur is null)
        {
            return;
        }

        Palette palette = new() { Nom = ListePaletteEditee.Select(x => x.Nom!).NouveauNom(editeur.Nom!, false, true) };
        palette.AddCouleurs(editeur.ListeCouleur.Select((item, index) => new CouleurTheme(VelmeRex.BI.MyEnum.Theme.EnumTypeCouleur.Palette, index, item.Couleur)).ToList());
        palette.TendancePositive = new CouleurTheme(VelmeRex.BI.MyEnum.Theme.EnumTypeCouleur.Tendance, 0, editeur.CouleurTendancePositive!.Couleur);
        palette.TendanceNeutre = new CouleurTheme(VelmeRex.BI.MyEnum.Theme.EnumTypeCouleur.Tendance, 1, editeur.CouleurTendanceNeutre!.Couleur);
        palette.TendanceNegative = new CouleurTheme(VelmeRex.BI.MyEnum.Theme.EnumTypeCouleur.Tendance, 2, editeur.CouleurTendanceNegative!.Couleur);
        AjouterEditeur(palette);
    }

    /// <summary>
    /// Only a removable palette (not the TelbeZa one, not locked) leaves the list; the selection goes to the first left.
    /// </summary>
    private void SupprimerPalette(PaletteEditorVM editeur)
    {
        if (editeur is null || !editeur.IsSupprimable)
        {
            return;
        }

        ListePaletteEditee.Remove(editeur);
        if (_selecteurUnique.SelectedItem == editeur)
        {
            _selecteurUnique.SelectedItem = ListePaletteEditee.FirstOrDefault();
        }
    }

    #endregion Methode
}
