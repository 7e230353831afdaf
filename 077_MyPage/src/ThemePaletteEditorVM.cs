/*
 * Backs an editor for the order and number of colours a theme uses in charts. The colours are
 * shown as a list of swatch view models built from the theme through a NuancierGraphique. Every
 * add, remove or drag-and-drop reorder relabels the swatches and sets IsOrdreModified. For a
 * TelbeZa palette a variation can also be chosen, and picking a different one rebuilds the list
 * from that variation's source colours. Changes are recorded through ModifierOrdreCouleursUndo,
 * which receives this view model and the saved theme.
 */
using VelmeRex.BI.Classe;
using VelmeRex.BI.Classe.Theme;
using VelmeRex.BI.Classe.Theme.Nuancier;
using VelmeRex.BI.Interface.Theme;
using VelmeRex.BI.MyEnum;
using VelmeRex.BI.MyEnum.Theme;
using MyCore.FW.Classe;
using MyCore.FW.Helper;
using GalroVik.RUI.VueModele;
using GalroVik.RUI.VueModele.Interface;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.Vue.DragAndDropManager;
using MyKernel.RUI.VueModele;
using MyPage.RUI.Helper;
using MyPage.RUI.Phrase;
using MyPage.RUI.UndoRedo;
using MyPage.RUI.VueModele;
using MyPage.RUI.VueModele.Interface;
using MyPage.RUI.VueModele.Popup;
using MyTranslation.FW;
using System.Windows;

internal sealed partial class ThemePaletteEditorVM : ProprieteVueModeleDCBase, IConteneurDraggable<NuancierVM>, IConteneurDroppable<NuancierVM>
{
    private readonly ThemeGraphique ObjetSauvegarde;
    private readonly IThemeDashboard themeBinded;
    private readonly NuancierGraphique nuancierGraphique;

    /// <summary>
    /// Builds the colour list from the theme. The variation list and the selected variation are
    /// filled only for a TelbeZa palette; otherwise both stay null.
    /// </summary>
    internal ThemePaletteEditorVM(ThemeGraphique theme, IThemeDashboard themeBinded, UndoRedoManager undoRedoManager)
        : base(false, undoRedoManager, true)
    {
        this.ObjetSauvegarde = theme;
        this.themeBinded = themeBinded;
        // One NuancierGraphique is shared by every swatch and is also the source of the palette
        // colours on variation change and reset.
        this.nuancierGraphique = new NuancierGraphique(this.themeBinded, theme.VariationPalette, theme.CouleursComplementaires);
        this._selecteur = new SelecteurUnique<NuancierVM>(nameof(ThemePaletteEditorVM));
        this._couleursGraphique = new MyObservableCollectionSimple<NuancierVM>();

        this.AjouterNuanciers(theme.GetCouleursGraphique(this.nuancierGraphique));

        // A theme that already stores an order opens with the order marked as modified.
        if (theme.Ordre.Any())
        {
            this.IsOrdreModified = true;
        }

        // Only a TelbeZa palette has variations, so other palettes stop here with ListVariation
        // and Variation left null.
        if (!this.IsPaletteTelbeZa)
        {
            return;
        }

        List<EnumVariationPalette> listeVariation = new();
        listeVariation.AddRange(EnumVariationPaletteHelper.GetVariations());
        this.ListVariation = new MyObservableNommableValeurCollection<EnumVariationPalette>(
            listeVariation,
            o => EnumVariationPaletteHelper.GetLibelle((EnumVariationPalette)o)
        );

        if (theme.VariationPalette != null)
        {
            // First throws if no listed variation matches the stored one or the current one.
            this.Variation = this.ListVariation.First(w => w.Valeur == theme.VariationPalette.Value);
        }
        else
        {
            this.Variation = this.ListVariation.First(w => w.Valeur == this.nuancierGraphique.VariationCourante);
        }
    }

    /// <summary>
    /// Null when the selected palette is not a PaletteTelbeZa.
    /// </summary>
    public EnumVariationPalette? VariationPaletteTelbeZa => (this.themeBinded.GetPaletteSelectionned() as PaletteTelbeZa)?.Variation;

    private NommableValeurVM<EnumVariationPalette>? _variation;
    private static readonly string NomProprieteVariation = ReflexionHelper<ThemePaletteEditorVM>.GetNomMembreAvecAjout(w => w.Variation);

    public NommableValeurVM<EnumVariationPalette>? Variation
    {
        get
        {
            return this._variation;
        }

        set
        {
            // The list is rebuilt only when an existing variation is replaced by a different one;
            // the constructor's first assignment, from null, keeps the colours loaded from the
            // theme.
            if (value != null && this.Variation != null && !value.Valeur.Equals(this.Variation.Valeur))
            {
                this.CouleursGraphique.Clear();
                this.nuancierGraphique.MettreAJourVariation(value.Valeur);
                // Rebuilding replaces any custom order with the source colours of the new
                // variation, but IsOrdreModified is left as it was.
                this.AjouterNuanciers(this.nuancierGraphique.GetCouleursPaletteSources());
            }

            this._variation = value;

            this.OnPropertyChanged(NomProprieteVariation);
        }
    }

    private bool _isOrdreModified;
    private static readonly string NomProprieteIsOrdreModified = ReflexionHelper<ThemePaletteEditorVM>.GetNomMembreAvecAjout(w => w.IsOrdreModified);
    public bool IsOrdreModified
    {
        get => this._isOrdreModified;
        set
        {
            this._isOrdreModified = value;
            this.OnPropertyChanged(NomProprieteIsOrdreModified);
        }
    }

    // <summary>
    // Si le thème est une palette TelbeZa, on retourne true.
    // </summary>
    public bool IsPaletteTelbeZa => this.themeBinded.GetPaletteSelectionned() is PaletteTelbeZa;

    private MyObservableNommableValeurCollection<EnumVariationPalette>? _listVariation;
    public MyObservableNommableValeurCollection<EnumVariationPalette>? ListVariation
    {
        get
        {
            return this._listVariation;
        }

        // The setter raises no PropertyChanged, so a binding is not told of a later replacement.
        set
        {
            this._listVariation = value;
        }
    }

    private readonly MyObservableCollectionSimple<NuancierVM> _couleursGraphique;
    public MyObservableCollectionSimple<NuancierVM> CouleursGraphique => this._couleursGraphique;
    private System.Windows.Input.ICommand? _ajouterCouleurCommand;
    public System.Windows.Input.ICommand AjouterCouleurCommand => this._ajouterCouleurCommand ??= new DelegateCommand(this.AjouterCouleur);
    private System.Windows.Input.ICommand? _supprimerCouleurCommand;
    /// <summary>
    /// Deleting is enabled through PeutSupprimerCouleur, which blocks a null swatch and the last
    /// remaining one.
    /// </summary>
    public System.Windows.Input.ICommand SupprimerCouleurCommand => this._supprimerCouleurCommand ??= new DelegateCommand<NuancierVM>(this.SupprimerCouleur, this.PeutSupprimerCouleur, false);
    private System.Windows.Input.ICommand? _reinitialiserCouleursCommand;
    public System.Windows.Input.ICommand ReinitialiserCouleursCommand => this._reinitialiserCouleursCommand ??= new DelegateCommand(this.ReinitialiserNuanciers);
    public override UndoRedoBase CreerUndoRedoPourCreation()
    {
        // This editor only modifies an existing theme; asking for a creation action throws.
        throw new NotSupportedException();
    }

    public override UndoRedoBase CreerUndoRedoPourModification()
    {
        return new ModifierOrdreCouleursUndo(this, this.ObjetSauvegarde);
    }

    public void FinaliserDrag()
    {
    }

    /// <summary>
    /// Only swatches can be dragged from this list, and IsAllowDrop(NuancierVM) accepts any swatch
    /// as a move.
    /// </summary>
    public bool IsAllowDrag(object objetAMonter)
    {
        return objetAMonter is NuancierVM;
    }

    private readonly ISelecteur<NuancierVM> _selecteur;
    public ISelecteur<NuancierVM> Selecteur => this._selecteur;

    public DragDropEffects IsAllowDrop(object objet)
    {
        NuancierVM? colonne = objet as NuancierVM;
        if (colonne == null)
        {
            return DragDropEffects.None;
        }

        return this.IsAllowDrop(colonne);
    }

    public void Dropper(object objet, int index, IConteneurDraggable draggable)
    {
        NuancierVM? colonne = objet as NuancierVM;
        if (colonne != null)
        {
            this.Dropper(colonne, index, draggable);
        }
    }

    public bool IsReceveurGroupe(object objet)
    {
        return false;
    }

    public DragDropEffects IsAllowDrop(NuancierVM nuancier)
    {
        return DragDropEffects.Move;
    }

    public void Dropper(NuancierVM nuanceDrag, int indexDrop, IConteneurDraggable draggable)
    {
        // indexDrop is an insertion gap counted in the list before removal, so a forward drag is
        // shifted by one. Example with A B C D E: dragging B (1) to gap 4, before E, gives
        // indexDrop 3, and Move(1, 3) yields A C D B E. Dragging D (3) to gap 1 gives Move(3, 1)
        // and A D B C E. Dropping B at gap 2 becomes Move(1, 1), which keeps the order but still
        // marks it modified.
        int indexDrag = this.CouleursGraphique.IndexOf(nuanceDrag);

        if (indexDrag < indexDrop)
        {
            indexDrop--;
        }
        else if (indexDrag == indexDrop)
        {
            return;
        }

        this.CouleursGraphique.Move(indexDrag, indexDrop);
        this.RemettreAZero();
    }

    /// <summary>
    /// One swatch per colour, labelled by its place in the list.
    /// </summary>
    private void AjouterNuanciers(IEnumerable<CouleurTheme> couleurs)
    {
        foreach (CouleurTheme couleur in couleurs)
        {
            this.CouleursGraphique.Add(new NuancierVM(new CouleurNuancier(couleur.TypeCouleur, couleur.Numero), this.nuancierGraphique, this._selecteur, null, this.GetLibelleCouleur));
        }
    }

    /// <summary>
    /// The label is computed on each call from the swatch's current position, so the third swatch
    /// reads as rs_Couleur followed by 3.
    /// </summary>
    private string GetLibelleCouleur(NuancierVM nuancier) => Traduction.rs_Couleur + " " + (this.CouleursGraphique.IndexOf(nuancier) + 1);

    /// <summary>
    /// A new swatch takes the next colour of the palette (the swatch wraps past its last colour).
    /// </summary>
    private void AjouterCouleur()
    {
        // The new palette colour number is the current count: with four swatches the new one asks
        // for palette colour 4.
        this.AjouterNuanciers([new CouleurTheme(EnumTypeCouleur.Palette, this.CouleursGraphique.Count, System.Drawing.Color.Empty)]);
        this.RemettreAZero();
    }

    private void SupprimerCouleur(NuancierVM nuancier)
    {
        this.CouleursGraphique.Remove(nuancier);
        this.RemettreAZero();
    }

    /// <summary>
    /// A chart keeps at least one colour.
    /// </summary>
    private bool PeutSupprimerCouleur(NuancierVM nuancier) => nuancier != null && this.CouleursGraphique.Count > 1;

    /// <summary>
    /// Back to the palette's colours in their own order: the theme keeps no order of its own.
    /// </summary>
    private void ReinitialiserNuanciers()
    {
        this.CouleursGraphique.Clear();
        this.AjouterNuanciers(this.nuancierGraphique.GetCouleursPaletteSources());
        // Reset clears the modified flag, unlike add, remove and move, which set it.
        this.IsOrdreModified = false;
    }

    /// <summary>
    /// After a move, an addition or a removal the colours are numbered again from the first, and the theme keeps
    /// their order.
    /// </summary>
    private void RemettreAZero()
    {
        foreach (NuancierVM nuancier in this.CouleursGraphique)
        {
            // Labels are refreshed after every list change because they depend on position.
            nuancier.MettreAJourLibelle();
        }

        this.IsOrdreModified = true;
    }
}
