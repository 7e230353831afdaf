/*
 * Binds a ThemeDashboard for the dashboard builder and routes theme changes through the shared
 * undo manager. Changes to the title position and the action-button colour are each wrapped in an
 * UndoRedoGenerique whose setter writes the model and then tells every BlocVM in every tab to
 * redraw its background. The icon colour picker is a NuancierVM rebuilt from the theme, and its
 * preview callback refreshes the dashboard icon. A command opens the palette window, and
 * RefreshDashboard is the callback that window runs, rebuilding the icon picker and redrawing the
 * blocks. All tab and block access goes through the ConstructionDashboardVM passed at
 * construction.
 */
using System.Drawing;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Input;
using VelmeRex.BI.Classe.Theme;
using VelmeRex.BI.Classe.Theme.Nuancier;
using VelmeRex.BI.Interface.Theme;
using VelmeRex.BI.MyEnum.Theme;
using MyException.FW.Classe;
using MyTableur.FW.FW.MyEnum;
using MyTranslation.FW;
using MyCore.FW.Helper;
using GalroVik.FW.Classe;
using GalroVik.RUI.Vue;
using GalroVik.RUI.VueModele;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;
using MyPage.RUI.Vue;
using MyPage.RUI.VueModele.Interface;
using DelegateCommand = GalroVik.RUI.VueModele.DelegateCommand;

namespace MyPage.RUI.VueModele;

/// <summary>
/// Defines the <see cref="ThemeVM" />
/// </summary>
public sealed class ThemeVM : VueModeleBase<ThemeDashboard>
{
    #region Champs

    /// <summary>
    /// Le undoRedoManager
    /// </summary>
    private readonly UndoRedoManager _undoRedoManager;
    /// <summary>
    /// Le conteneur DC.
    /// </summary>
    private readonly ConstructionDashboardVM _constructionDashboardVM;
    /// <summary>
    /// Holds a copy of the action-button colour so the setter can tell a real change from a repeat.
    /// </summary>
    private Color _couleurBoutonsActions;


    /// <summary>
    /// Both shades come from the construction view model's theme rather than the theme argument,
    /// and are created once and handed out by the Get* methods.
    /// </summary>
    private readonly NuancierTitre _nuancierTitre;
    private readonly NuancierCouleurDeFondReportTexte _nuancierReportTextuel;

    /// <summary>
    /// Names are resolved once per type from lambdas for PropertyChanged.
    /// </summary>
    private static readonly string _couleurBoutonsActionsName = ReflexionHelper<ThemeVM>.GetNomMembreAvecAjout<Color>(x => x.CouleurBoutonsActions);
    private NuancierVM _couleurIconeDashboard;
    private static readonly string _couleurIconeDashboardName = ReflexionHelper<ThemeVM>.GetNomMembreAvecAjout<NuancierVM>(x => x.CouleurIconeDashboard);
    private AllignementTexteVM _positionHorizontaleTitreVM;
    private static readonly string _positionHorizontaleTitreVMName = ReflexionHelper<ThemeVM>.GetNomMembreAvecAjout<AllignementTexteVM>(x => x.PositionHorizontaleTitreVM);

    /// <summary>
    /// Created lazily on the first read of ModifierCouleursThemeCommand and reused after that.
    /// </summary>
    private ICommand _modifierCouleursThemeCommand;

    #endregion

    #region Constructeurs

    internal ThemeVM(ThemeDashboard theme, UndoRedoManager undoRedoManager, ConstructionDashboardVM constructionDashboardVM)
        : base(theme)
    {
        // Both fields must be set first, because the colour setter called below can reach the undo
        // manager, and the nuancier lines read the construction view model.
        _undoRedoManager = undoRedoManager;
        _constructionDashboardVM = constructionDashboardVM;

        // Assigned through the setter rather than the field, so construction passes through
        // ModifierCouleurTheme, and its equality test decides whether an undo entry results.
        this.CouleurBoutonsActions = theme.CouleurBoutonAction.Couleur;

        // The alignment view model calls back into ActionSetValuePositionHorizontaleTitre when the
        // user picks a position.
        PositionHorizontaleTitreVM = new(theme.PositionHorizontaleTitre, ActionSetValuePositionHorizontaleTitre);

        _nuancierTitre = new(_constructionDashboardVM.ObjetBinded.Theme);
        _nuancierReportTextuel = new(_constructionDashboardVM.ObjetBinded.Theme);
        CouleurIconeDashboard = GetNuancierIconeDashboard(theme);
    }
    #endregion Constructeurs

    #region Méthodes

    private void ActionSetValuePositionHorizontaleTitre(EnumAlignementHorizontal positionHorizontal)
    {
        // Skips a choice equal to the current position, so no empty undo entry is recorded.
        if (positionHorizontal == ObjetBinded.PositionHorizontaleTitre)
        {
            return;
        }

        // The old value comes from the model, so undo puts back what the model held, not what the
        // control displayed.
        UndoRedoGenerique<EnumAlignementHorizontal> undoRedo = new(ObjetBinded.PositionHorizontaleTitre, positionHorizontal, SetPositionHorizontaleTitre, Traduction.rs_FormatTitres + " : " + Traduction.rs_Position);
        _undoRedoManager.AjouterEtDo(undoRedo);
    }

    /// <summary>
    /// Updates both the model and the alignment view model, so undo and redo keep the control in
    /// step; it always reports success.
    /// </summary>
    private RetourAvecErreur SetPositionHorizontaleTitre(EnumAlignementHorizontal positionHorizontal)
    {
        ObjetBinded.PositionHorizontaleTitre = positionHorizontal;
        PositionHorizontaleTitreVM.PositionHorizontal = positionHorizontal;
        MettreAJourTitresVMDuDashboard();

        return RetourAvecErreur.OperationReussie;
    }

    /// <summary>
    /// Met à jour l'affichage de tous les blocs des onglets du dashboard
    /// </summary>
    private void MettreAJourTitresVMDuDashboard()
    {
        // Returns quietly when tabs are not built yet, for example during construction.
        if (_constructionDashboardVM.Onglets is null)
        {
            return;
        }
        foreach (OngletVM ongletVM in _constructionDashboardVM.Onglets)
        {
            // OfType keeps only BlocVM instances, so other IBlocVM implementations are not
            // redrawn.
            foreach (BlocVM blocVM in ongletVM.Blocs.OfType<BlocVM>())
            {
                blocVM.RaiseNuancierCouleurDeFondChangedEvent();
            }
        }
    }

    /// <summary>
    /// Both accessors hand out the single instance built in the constructor.
    /// </summary>
    internal NuancierTitre GetNuancierTitre()
    {
        return _nuancierTitre;
    }

    internal NuancierCouleurDeFondReportTexte GetNuancierCouleurDeFondReportTexte()
    {
        return _nuancierReportTextuel;
    }

    #endregion

    #region Propriétés

    public Color CouleurBoutonsActions
    {
        get
        {
            return _couleurBoutonsActions;
        }
        set
        {
            // Stops re-entry: when SetCouleurBoutonAction writes the colour back through this
            // setter, the field already holds it and the method returns here.
            if (_couleurBoutonsActions == value)
            {
                return;
            }
            _couleurBoutonsActions = value;
            // Wraps the plain colour as an independent theme colour with index 0 before handing it
            // to the undo path.
            this.ModifierCouleurTheme(new(EnumTypeCouleur.Independante, 0, _couleurBoutonsActions));
            this.OnPropertyChanged(_couleurBoutonsActionsName);
        }
    }

    /// <summary>
    /// The == test on CouleurTheme decides whether anything is recorded, so a colour equal to the
    /// model's is ignored.
    /// </summary>
    private void ModifierCouleurTheme(CouleurTheme pCouleurTheme)
    {
        if (pCouleurTheme == ObjetBinded.CouleurBoutonAction)
        {
            return;
        }

        UndoRedoGenerique<CouleurTheme> undoRedo = new(ObjetBinded.CouleurBoutonAction, pCouleurTheme, SetCouleurBoutonAction, Traduction.rs_FormatTitres + " : " + Traduction.rs_Position);
        _undoRedoManager.AjouterEtDo(undoRedo);
    }

    /// <summary>
    /// Writes the model first, then syncs the bound colour and redraws the blocks; it always
    /// reports success.
    /// </summary>
    private RetourAvecErreur SetCouleurBoutonAction(CouleurTheme couleurBoutonAction)
    {
        ObjetBinded.CouleurBoutonAction = couleurBoutonAction;
        CouleurBoutonsActions = couleurBoutonAction.Couleur;
        MettreAJourTitresVMDuDashboard();

        return RetourAvecErreur.OperationReussie;
    }

    /// <summary>
    /// Replaced as a whole rather than mutated, and PropertyChanged makes bindings pick up the new
    /// picker.
    /// </summary>
    public NuancierVM CouleurIconeDashboard
    {
        get
        {
            return _couleurIconeDashboard;
        }
        set
        {
            _couleurIconeDashboard = value;
            this.OnPropertyChanged(_couleurIconeDashboardName);
        }
    }

    public AllignementTexteVM PositionHorizontaleTitreVM
    {
        get
        {
            return _positionHorizontaleTitreVM;
        }
        set
        {
            _positionHorizontaleTitreVM = value;
            this.OnPropertyChanged(_positionHorizontaleTitreVMName);
        }
    }

    /// <summary>
    /// Built on first access with ??, then cached in the field.
    /// </summary>
    public ICommand ModifierCouleursThemeCommand => _modifierCouleursThemeCommand ?? (_modifierCouleursThemeCommand = new DelegateCommand(OpenWindowChangementCouleurThemeDashboard));

    #endregion

    #region Actions
    private void OpenWindowChangementCouleurThemeDashboard()
    {
        // RefreshDashboard is passed as the callback, so palette changes made in the window redraw
        // the icon and blocks.
        PaletteSelectionVM vm = new(_constructionDashboardVM.ObjetBinded.PalettesManager, _constructionDashboardVM.ObjetBinded.Theme, _undoRedoManager, Traduction.rs_PaletteDuTableauDeBord, false,
        Traduction.rs_SelectionnezPaletteDeCouleurDashboard, RefreshDashboard, null, null);
        WindowManager.ShowWindow(new Dialogs.PaletteSelectorWindow(vm), vm, true, true);
    }

    /// <summary>
    /// Méthode appellé lorsqu'on modifie une des couleurs d'un thème. On met donc à jour la couleur de l'icône du dashboard,
    /// la décoration des blocs ainsi que l'affichage de chaque bloc des onglets.
    /// </summary>
    internal void RefreshDashboard()
    {
        // A fresh picker is built from the bound theme, so it reflects colours the palette window
        // has just changed.
        CouleurIconeDashboard = GetNuancierIconeDashboard(ObjetBinded);
        _constructionDashboardVM.DashboardVM!.UpdateCouleurIconeDashboard();

        // Unlike MettreAJourTitresVMDuDashboard, this loop has no null check on Onglets.
        foreach (OngletVM ongletVM in _constructionDashboardVM.Onglets!)
        {
            foreach (BlocVM blocVM in ongletVM.Blocs.OfType<BlocVM>())
            {
                blocVM.RaiseNuancierCouleurDeFondChangedEvent();
            }
        }
    }
    /// <summary>
    /// Each call builds a new picker with a single-colour selector keyed on SelectedCouleurNuancier
    /// and with ActionMiseAJourApercu as its preview callback.
    /// </summary>
    private NuancierVM GetNuancierIconeDashboard(ThemeDashboard theme)
    {
        return new(theme.IconeTableauDeBord, new NuancierIconeDashboard(theme), Traduction.rs_ChangementCouleurIconeDashboard, _undoRedoManager, new SelecteurUnique<CouleurNuancierVM>(nameof(NuancierVM.SelectedCouleurNuancier)), ActionMiseAJourApercu);
    }

    private void ActionMiseAJourApercu()
    {
        // Only the icon is refreshed here; block backgrounds are left untouched.
        _constructionDashboardVM.DashboardVM!.UpdateCouleurIconeDashboard();
    }

    #endregion
}
