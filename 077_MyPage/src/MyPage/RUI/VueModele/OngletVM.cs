using MyBuilder.BI.Builder;
using MyBuilder.BI.Interface.Builder;
using VelmeRex.BI.Classe;
using VelmeRex.BI.Interface;
using MyCore.FW.Helper;
using MyException.FW.Classe;
using GalroVik.FW.Classe;
using GalroVik.FW.Helper;
using GalroVik.FW.Win.Classe;
using GalroVik.FW.Win.Helper;
using GalroVik.RUI.Helper;
using GalroVik.RUI.Vue.Resources;
using GalroVik.RUI.VueModele;
using GalroVik.RUI.VueModele.Interface;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;
using MyPage.RUI.Vue.UserControls;
using MyPage.RUI.VueModele.Interface;
using MyPage.RUI.VueModele.Regles;
using MyTranslation.FW;
using System;
using System.Linq;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

namespace MyPage.RUI.VueModele;

/// <summary>
/// Vue-modèle représentant un onglet.
/// </summary>
public sealed partial class OngletVM : SelectedBaseVM<Onglet>
{
    #region Champs privés

    /// <summary>
    /// Pile d'actions pour le undo redo.
    /// </summary>
    private readonly UndoRedoManager _undoRedo;

    /// <summary>
    /// Vue-modèle du tableau de bord.
    /// </summary>
    private readonly ConstructionDashboardVM _constructionDashboardLocal;

    /// <summary>
    /// Collection de blocs.
    /// </summary>
    private readonly MyObservableBlocsCollection _blocs;

    /// <summary>
    /// Nom de la propriété <see cref="Nom"/>.
    /// </summary>
    private static readonly string _pr_Nom;

    /// <summary>
    /// <see cref="string"/> représentant le code HTML de l'onglet.
    /// </summary>
    private string? _informationHtml;

    /// <summary>
    /// Nom de la propriété <see cref="InformationHtml"/>.
    /// </summary>
    private static readonly string _pr_InformationHtml;

    /// <summary>
    /// Nom de la propriété <see cref="InformationHtmlPreview"/>.
    /// </summary>
    private static readonly string _pr_InformationHtmlPreview;

    /// <summary>
    /// Evènement déclenché lors du changement de la valeur de la propriété <see cref="InformationHtml"/>.
    /// </summary>
    private Action<string?>? _updateBindableHtmlText;

    /// <summary>
    /// Nom de la propriété <see cref="IsInformationHtmlHasValue"/>.
    /// </summary>
    private static readonly string _pr_IsInformationHtmlHasValue;

    /// <summary>
    /// Boolean indiquant si on est en mode édition du nom de l'onglet (pour mise à jour de la liste quand on en ajoute
    /// un nouveau).
    /// </summary>
    private bool _isInEdition;

    /// <summary>
    /// Nom de la propriété <see cref="IsInEdition"/>.
    /// </summary>
    private static readonly string _pr_IsInEdition;

    /// <summary>
    /// Variable locale pour le nom qui se modifie pendant l'édition.
    /// </summary>
    private string? _nomEnCoursRenommage;

    /// <summary>
    /// Nom de la propriété <see cref="NomEnCoursRenommage"/>.
    /// </summary>
    private static readonly string _pr_NomEnCoursRenommage;

    /// <summary>
    /// Nom de la propriété <see cref="Lignes"/>.
    /// </summary>
    private static readonly string _pr_Lignes;

    /// <summary>
    /// Nom de la propriété <see cref="Colonnes"/>.
    /// </summary>
    private static readonly string _pr_Colonnes;

    /// <summary>
    /// Commande pour le bouton renommer l'onglet.
    /// </summary>
    private ICommand? _renommerOngletCommand;

    /// <summary>
    /// Commande pour le bouton valider le renommage de l'onglet.
    /// </summary>
    private ICommand? _validerRenommageOngletCommand;

    /// <summary>
    /// Nom de la propriété <see cref="IsSelectionCarreeActive"/>.
    /// </summary>
    private static readonly string _pr_IsSelectionCarreeActive;

    /// <summary>
    /// Vaut <see langword="true"/> quand on peut faire une sélection carrée avec la souris.
    /// </summary>
    private bool _isSelectionCarreeActive = true;

    #endregion

    #region Constructeur

    static OngletVM()
    {
        // Property names are resolved once through expressions, so renaming a property keeps its
        // change notifications in step.
        _pr_Nom = ReflexionHelper<OngletVM>.GetNomMembreAvecAjout(x => x.Nom);
        _pr_InformationHtml = ReflexionHelper<OngletVM>.GetNomMembreAvecAjout(x => x.InformationHtml);
        _pr_InformationHtmlPreview = ReflexionHelper<OngletVM>.GetNomMembreAvecAjout(x => x.InformationHtmlPreview);
        _pr_IsInformationHtmlHasValue = ReflexionHelper<OngletVM>.GetNomMembreAvecAjout(x => x.IsInformationHtmlHasValue);
        _pr_IsInEdition = ReflexionHelper<OngletVM>.GetNomMembreAvecAjout(x => x.IsInEdition);
        _pr_NomEnCoursRenommage = ReflexionHelper<OngletVM>.GetNomMembreAvecAjout(x => x.NomEnCoursRenommage);
        _pr_Lignes = ReflexionHelper<OngletVM>.GetNomMembreAvecAjout(x => x.Lignes);
        _pr_Colonnes = ReflexionHelper<OngletVM>.GetNomMembreAvecAjout(x => x.Colonnes);
        _pr_IsSelectionCarreeActive = ReflexionHelper<OngletVM>.GetNomMembreAvecAjout(x => x.IsSelectionCarreeActive);
    }

    /// <summary>
    /// Instancie un(e) nouveau/nouvelle <see cref="OngletVM"/>.
    /// </summary>
    internal OngletVM(Onglet onglet,
                      ConstructionDashboardVM vueModeleTableauDeBord,
                      UndoRedoManager undoRedo,
                      SelecteurUnique<OngletVM> selecteurOnglet,
                      SelecteurMultiple<IBlocVM> selecteurBlocMultiple)
        : base(onglet, selecteurOnglet)
    {
        _undoRedo = undoRedo;
        _constructionDashboardLocal = vueModeleTableauDeBord;
        // The block collection wraps the model's own block list and shares the same undo manager,
        // so block edits join the tab's undo history.
        _blocs = new MyObservableBlocsCollection(onglet.Blocs, selecteurBlocMultiple, this, undoRedo);
        _informationHtml = onglet.InformationHTML;
        // The rule object must exist before the rule check runs, and the check runs at
        // construction so the outdated-content state is correct from the start.
        _regleObsolescenceOngletVM = new RegleObsolescenceOngletVM(this);
        RegleObsolescenceOngletVM.Verifier();
    }

    #endregion

    #region Propriétés

    /// <summary>
    /// Obtient le <see cref="ConstructionDashboardVM"/> parent.
    /// </summary>
    public ConstructionDashboardVM ConstructionDashboardVM => _constructionDashboardLocal;

    /// <summary>
    /// Obtient les blocs de l'onglet.
    /// </summary>
    public MyObservableBlocsCollection Blocs => _blocs;

    /// <summary>
    /// Content is a text block's HTML, which the grid shows in a web view. Only BlocVM items count
    /// here. Other IBlocVM implementations in the collection are ignored by
    /// both this test and the selection test below.
    /// </summary>
    internal bool HasBlocWithContent() => Blocs.OfType<BlocVM>().Any(x => x.ObjetBinded.Report is ReportTexte texte && !string.IsNullOrEmpty(texte.HTML));

    private bool IsAtLeastOneBlocSelected () => Blocs.OfType<BlocVM>().Any(x => x.IsSelected);

    /// <summary>
    /// Obtient ou définit le nom de l'onglet.
    /// </summary>
    public string Nom
    {
        get => ObjetBinded.Nom;
        set
        {
            // Returns without a notification when the name is unchanged, so undo and redo of a
            // rename to the same name raise no event.
            if (value != ObjetBinded.Nom)
            {
                ObjetBinded.Nom = value;
                OnPropertyChanged(_pr_Nom);
            }
        }
    }

    private string DefaultBackGround => CouleursHelper.ToHexaString(Couleurs.White.Color);
    private string DefaultForeGround => CouleursHelper.ToHexaString(Couleurs.BleuProfond.Color);

    /// <summary>
    /// Code HTML de l'onglet.
    /// </summary>
    public string? InformationHtml
    {
        get => _informationHtml;
        set
        {
            // Equality is judged by the HTML editor's own comparison rather than plain string
            // equality, so an edit that yields an equivalent value adds no undo entry and raises
            // no change notification.
            if (UserControlEditeurInformationHtmlPage.ValeursHtmlSontEgales(_informationHtml, value))
            {
                return;
            }

            var oldValue = _informationHtml;
            _informationHtml = value;
            // Markup that holds no text once tags and line breaks are removed is stored as null,
            // so the undo entry records null as the new value and the preview and the has-value
            // flag treat the info as absent.
            if (IsHtmlEmpty(_informationHtml))
            {
                _informationHtml = null;
            }

            // Listeners are told before the undo action runs, and they receive the
            // already-normalised value, which may be null for empty markup.
            _updateBindableHtmlText?.Invoke(_informationHtml);
            // The field is already set at this point, so InformationHtml here gives the new value
            // and oldValue gives the one to restore. The entry is both recorded and applied, and
            // applying it writes the value into the bound Onglet.
            AjouterEtDoInformationHtmlModified(oldValue);
            OnPropertyChanged(_pr_InformationHtml);
            OnPropertyChanged(_pr_InformationHtmlPreview);
        }
    }

    /// <summary>
    /// A style block is put in after the first "&lt;html&gt;" tag so that the preview uses the
    /// application font and colours. Markup without that tag is returned unchanged and gets no
    /// styling.
    /// </summary>
    public string? InformationHtmlPreview => InformationHtml is null ? null : StringHelper.Remplacer(InformationHtml,
                                                                                                     "<html>",
                                                                                                     $$"""
                                                                                        <html>
                                                                                            <style>
                                                                                                body {
                                                                                                    font-size: 13px;
                                                                                                    font-family: {{Valeurs.FontFamily}};
                                                                                                min-height: 95px;
                                                                                                color: {{DefaultBackGround}}; 
                                                                                                background-color: {{DefaultForeGround}}; 
                                                                                                }
                                                                                            </style>
                                                                                        """);

    /// <summary>
    /// Indique si l'information Html n'est pas vide.
    /// </summary>
    public bool IsInformationHtmlHasValue => InformationHtml is not null && !string.IsNullOrEmpty(InformationHtml);

    /// <summary>
    /// Strips the tags and then the line endings before the whitespace test. For example,
    /// "&lt;p&gt;&lt;br&gt;&lt;/p&gt;" counts as empty.
    /// </summary>
    private static bool IsHtmlEmpty(string? text) => string.IsNullOrWhiteSpace(RegexHelper.SupprimeBaliseHtml(text).ReplaceLineEndings(string.Empty));

    /// <summary>
    /// Evènement déclenché lors du changement de la valeur de la propriété <see cref="InformationHtml"/>.
    /// </summary>
    public event Action<string>? UpdateBindableHtmlText
    {
        add => _updateBindableHtmlText += value;
        remove => _updateBindableHtmlText -= value;
    }

    /// <summary>
    /// Ajoute dans la pile l'action de modification du code Html.
    /// </summary>
    /// <param name="oldValue">Ancienne valeur.</param>
    public void AjouterEtDoInformationHtmlModified(string? oldValue)
    {
        // The same local setter serves both directions: undo calls it with oldValue and redo calls
        // it with the new value.
        var undo = new OngletTitleUndoRedo(this,
                                           oldValue,
                                           InformationHtml,
                                           ValueInformationHtml,
                                           null,
                                           string.Format(MyTranslation.FW.Traduction.rs_ModificationDeLInformationDeLOngletX, ObjetBinded.Nom));

        ConstructionDashboardVM.UndoRedoService.AjouterEtDo(undo);
        return;

        //Locale
        RetourAvecErreur ValueInformationHtml(string? value)
        {
            ObjetBinded.InformationHTML = value;
            if (_informationHtml != value)
            {
                _informationHtml = value;
                _updateBindableHtmlText?.Invoke(_informationHtml);
                OnPropertyChanged(_pr_InformationHtml);
                OnPropertyChanged(_pr_InformationHtmlPreview);
            }

            OnPropertyChanged(_pr_IsInformationHtmlHasValue);
            // Every apply, including undo and redo, brings the Information tab of the left panel
            // to the front, so the user sees the content that changed.
            ConstructionDashboardVM.SelectionnerOngletDeGauche(ConstructionDashboardVM.EnumIndexOngletDeGauche.Information);
            return RetourAvecErreur.OperationReussie;

        }
    }

    /// <summary>
    /// Obtient/définit <see langword="true"/> si on est en mode d'édition de nom de l'onglet.
    /// </summary>
    public bool IsInEdition
    {
        get => _isInEdition;
        set
        {
            // Raises a notification on every assignment, even when the value is the same.
            _isInEdition = value;
            OnPropertyChanged(_pr_IsInEdition);
        }
    }

    /// <summary>
    /// Obtient/définit le nom en cours de renommage de l'onglet.
    /// </summary>
    public string? NomEnCoursRenommage
    {
        get => _nomEnCoursRenommage;
        set
        {
            _nomEnCoursRenommage = value;
            OnPropertyChanged(_pr_NomEnCoursRenommage);
        }
    }

    /// <summary>
    /// Obtient ou définit le nombre de lignes dans l'onglet.
    /// </summary>
    public int Lignes
    {
        get => ObjetBinded.Lignes;
        set
        {
            // Writes straight to the model with no undo entry and no check of the range.
            ObjetBinded.Lignes = value;
            OnPropertyChanged(_pr_Lignes);
        }
    }

    /// <summary>
    /// Obtient ou définit le nombre de colonnes dans l'onglet.
    /// </summary>
    public int Colonnes
    {
        get => ObjetBinded.Colonnes;
        set
        {
            ObjetBinded.Colonnes = value;
            OnPropertyChanged(_pr_Colonnes);
        }
    }

    /// <summary>
    /// Obtient la commande pour le bouton renommer l'onglet.
    /// </summary>
    public ICommand RenommerOngletCommand => _renommerOngletCommand ??= new DelegateCommand(RenommerOnglet);

    /// <summary>
    /// Only enters edit mode. The new name is applied when the rename is validated.
    /// </summary>
    private void RenommerOnglet() => IsInEdition = true;

    /// <summary>
    /// Obtient la commande pour le bouton de validationde renommage de l'onglet.
    /// </summary>
    public ICommand ValiderRenommageOngletCommand => _validerRenommageOngletCommand ??= new DelegateCommand(ValideZRenommerOnglet);

    private void ValideZRenommerOnglet()
    {
        // An empty name is refused with a warning. A name made only of whitespace passes this
        // test.
        if (!string.IsNullOrEmpty(NomEnCoursRenommage))
        {
            // Nom is read before the change takes effect, so the undo label shows the tab's
            // previous name.
            var undo = new ChangerPropriete<OngletVM, string>(this,
                                          setPropriete: static (onglet, nom) => onglet.Nom = nom,
                                          oldValue: Nom,
                                          newValue: NomEnCoursRenommage,
                                          string.Format(MyTranslation.FW.Traduction.rs_RenommagePageX, Nom),
                                          isFusionnable: false);

            // The glossary update is attached as a sub-action, so it is undone and redone together
            // with the rename.
            undo.AddSousAction(new UpdateGlossaryTabAction(ConstructionDashboardVM.ListeTuilesItemGlossaireVM.Tuiles, ObjetBinded, false));
            // The rename goes through the undo manager passed in at construction, whereas info
            // edits go through the dashboard's UndoRedoService.
            _undoRedo.AjouterEtDo(undo);
        }
        else
        {
            Prompt.ShowWarning(MyTranslation.FW.Traduction.rs_NomPageNePeutEtreVide);
        }
    }

    /// <summary>
    /// Obtient ou définit <see langword="true"/> si la sélection carrée est actuellement possible.
    /// </summary>
    public bool IsSelectionCarreeActive
    {
        get => _isSelectionCarreeActive;
        private set
        {
            // Raises a notification only on a real change of the value.
            if (_isSelectionCarreeActive != value)
            {
                _isSelectionCarreeActive = value;
                OnPropertyChanged(_pr_IsSelectionCarreeActive);
            }
        }
    }

    /// <summary>
    /// Box selection with the mouse is possible only when neither test finds a matching block. This
    /// must be called again whenever blocks or their selection change, because the flag is not
    /// recomputed by itself.
    /// </summary>
    internal void UpdateSelectionCarree() => IsSelectionCarreeActive = !HasBlocWithContent() && !IsAtLeastOneBlocSelected();
    private readonly RegleObsolescenceOngletVM _regleObsolescenceOngletVM;
    public RegleObsolescenceOngletVM RegleObsolescenceOngletVM => _regleObsolescenceOngletVM;

    /// <summary>
    /// The tab's rules are checked first and the dashboard's afterwards, since the dashboard-level
    /// check may depend on the state of each tab.
    /// </summary>
    internal void RefreshRegles()
    {
        RegleObsolescenceOngletVM.Verifier();
        ConstructionDashboardVM.DashboardVM.VerifierRegles();
    }

    #endregion
}
