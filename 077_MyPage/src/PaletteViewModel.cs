/*
 * Edits a working copy of a palette held by a palette editor. The constructor copies the editor's
 * name, colour list and three trend colours into local items. Nothing reaches the editor until
 * Appliquer writes them back and marks it modified. Dragging a colour within the list swaps two
 * colours in place rather than moving items. For TelbeZa palettes a variation list is built, and
 * choosing another variation passes it to AppliquerVariation.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Drawing;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using GalroVik.RUI.VueModele;
using GalroVik.RUI.VueModele.Interface;
using VelmeRex.BI.MyEnum;
using MyCore.FW.Helper;
using MyKernel.BI.BI.Interface;
using MyKernel.RUI.VueModele;
using MyPage.RUI.VueModele;

#nullable disable
internal sealed partial class PaletteViewModel : 
    ProprieteVueModeleDCBaseBase,
    INom,
    MyKernel.RUI.Vue.DragAndDropManager.IConteneurDraggable<ItemPaletteVM>,
    MyKernel.RUI.Vue.DragAndDropManager.IConteneurDraggable,
    MyKernel.RUI.Vue.DragAndDropManager.IConteneurDroppable<ItemPaletteVM>,
    MyKernel.RUI.Vue.DragAndDropManager.IConteneurDroppable
{
    private readonly Dialogs.PaletteEditorVM paletteEditeur;
    private string nom;
    private static readonly string NomPropertyName;
    private NommableValeurVM<EnumVariationPalette> variation;
    private static readonly string VariationPropertyName;
    private bool isAjouterCouleurVisible;
    private static readonly string IsAjouterCouleurVisiblePropertyName;
    private ICommand ajouterCouleurCommand;
    private ICommand supprimerCouleurCommand;
    private ICommand reinitialiserCouleursCommand;
    private readonly ObservableCollectionAddRange<ItemPaletteVM> listeCouleur;
    private ItemPaletteVM tendancePositive;
    private ItemPaletteVM tendanceNeutre;
    private ItemPaletteVM tendanceNegative;
    private readonly MyObservableNommableValeurCollection<EnumVariationPalette> listVariation;
    private readonly ISelecteur<ItemPaletteVM> selecteur;

    internal PaletteViewModel(Dialogs.PaletteEditorVM paramPaletteEditorVM)
    {
      this.paletteEditeur = paramPaletteEditorVM;
      this.nom = this.paletteEditeur.Nom;
      this.selecteur = (ISelecteur<ItemPaletteVM>) new SelecteurUnique<ItemPaletteVM>(ConfigStore.zt(1897961983));
      this.listeCouleur = new ObservableCollectionAddRange<ItemPaletteVM>();
      // The handler is attached before InitialiserListeCouleur runs, so any items that call adds
      // to the list also reach it.
      this.ListeCouleur.CollectionChanged += new NotifyCollectionChangedEventHandler(this.OnListeCouleurCollectionChanged);
      this.InitialiserListeCouleur();
      this.TendancePositive = new ItemPaletteVM(this.paletteEditeur.CouleurTendancePositive, null, new Func<ItemPaletteVM, string>(PaletteViewModel.GetLibelleTendancePositive));
      this.TendanceNeutre = new ItemPaletteVM(this.paletteEditeur.CouleurTendanceNeutre, null, new Func<ItemPaletteVM, string>(PaletteViewModel.GetLibelleTendanceNeutre));
      this.TendanceNegative = new ItemPaletteVM(this.paletteEditeur.CouleurTendanceNegative, null, new Func<ItemPaletteVM, string>(PaletteViewModel.GetLibelleTendanceNegative));
      // Variations exist only for TelbeZa palettes; for any other palette ListVariation and
      // Variation stay null.
      if (!this.paletteEditeur.IsPaletteTelbeZa)
        return;
      List<EnumVariationPalette> list = new List<EnumVariationPalette>();
      list.AddRange((IEnumerable<EnumVariationPalette>) EnumVariationPaletteHelper.GetVariations());
      this.listVariation = new MyObservableNommableValeurCollection<EnumVariationPalette>((IList<EnumVariationPalette>) list, new Func<EnumVariationPalette, string>(PaletteViewModel.GetLibelleVariation), (ISelecteur) null);
      // First throws if no variation satisfies IsVariationInitiale. The variation field is still
      // null here, so this first assignment does not call AppliquerVariation.
      this.Variation = this.ListVariation.First<NommableValeurVM<EnumVariationPalette>>(new Func<NommableValeurVM<EnumVariationPalette>, bool>(this.IsVariationInitiale));
    }

    static PaletteViewModel()
    {
      // The property names used in change notifications are resolved once per type from these
      // expressions, not once per instance.
      PaletteViewModel.NomPropertyName = ReflexionHelper<PaletteViewModel>.GetNomMembreAvecAjout<string>(p => p.Nom);
      PaletteViewModel.VariationPropertyName = ReflexionHelper<PaletteViewModel>.GetNomMembreAvecAjout<NommableValeurVM<EnumVariationPalette>>(p => p.Variation);
      PaletteViewModel.IsAjouterCouleurVisiblePropertyName = ReflexionHelper<PaletteViewModel>.GetNomMembreAvecAjout<bool>(p => p.IsAjouterCouleurVisible);
    }

    public string Nom
    {
      get => this.nom;
      set
      {
        this.nom = value;
        this.OnPropertyChanged(PaletteViewModel.NomPropertyName);
      }
    }

    public NommableValeurVM<EnumVariationPalette> Variation
    {
      get => this.variation;
      set
      {
        // This is skipped for the first assignment, made by the constructor. After that,
        // value.Valeur is read, so a null value throws.
        if (this.variation != null)
          this.AppliquerVariation(value.Valeur);
        this.variation = value;
        this.OnPropertyChanged(PaletteViewModel.VariationPropertyName);
      }
    }

    public bool IsPaletteTelbeZa => this.paletteEditeur.IsPaletteTelbeZa;

    public bool IsAjouterCouleurVisible
    {
      get => this.isAjouterCouleurVisible;
      set
      {
        this.isAjouterCouleurVisible = value;
        this.OnPropertyChanged(PaletteViewModel.IsAjouterCouleurVisiblePropertyName);
      }
    }

    public ICommand AjouterCouleurCommand
    {
      // The command is created on first read and reused afterwards; the other two commands follow
      // the same lazy pattern.
      get => this.ajouterCouleurCommand ?? (this.ajouterCouleurCommand = new DelegateCommand(new Action(this.AjouterCouleur)));
    }

    public ICommand SupprimerCouleurCommand
    {
      get
      {
        // Deleting is allowed only for items that CanSupprimerCouleur accepts.
        return this.supprimerCouleurCommand ?? (this.supprimerCouleurCommand = new DelegateCommand<ItemPaletteVM>(new Action<ItemPaletteVM>(this.SupprimerCouleur), new Func<ItemPaletteVM, bool>(this.CanSupprimerCouleur), false));
      }
    }

    public ICommand ReinitialiserCouleursCommand
    {
      get => this.reinitialiserCouleursCommand ?? (this.reinitialiserCouleursCommand = new DelegateCommand(new Action(this.ReinitialiserCouleurs)));
    }

    public ObservableCollectionAddRange<ItemPaletteVM> ListeCouleur => this.listeCouleur;

    public ItemPaletteVM TendancePositive
    {
      get => this.tendancePositive;
      private set => this.tendancePositive = value;
    }

    public ItemPaletteVM TendanceNeutre
    {
      get => this.tendanceNeutre;
      private set => this.tendanceNeutre = value;
    }

    public ItemPaletteVM TendanceNegative
    {
      get => this.tendanceNegative;
      private set => this.tendanceNegative = value;
    }

    public MyObservableNommableValeurCollection<EnumVariationPalette> ListVariation => this.listVariation;

    public ISelecteur<ItemPaletteVM> Selecteur => this.selecteur;

    /// <summary>
    /// Nothing is left to do after a drag, because Dropper completes the change.
    /// </summary>
    public void FinaliserDrag()
    {
    }

    /// <summary>
    /// Only palette items can be dragged or dropped here; any other object gets
    /// DragDropEffects.None.
    /// </summary>
    public bool IsAllowDrag(object paramObject) => paramObject is ItemPaletteVM;

    public DragDropEffects IsAllowDrop(object paramObject)
    {
      return !(paramObject is ItemPaletteVM paramItemPaletteVM) ? DragDropEffects.None : this.IsAllowDrop(paramItemPaletteVM);
    }

    public void Dropper(object paramObject, int paramInt, MyKernel.RUI.Vue.DragAndDropManager.IConteneurDraggable paramIConteneurDraggable)
    {
      if (!(paramObject is ItemPaletteVM paramItemPaletteVM))
        return;
      this.Dropper(paramItemPaletteVM, paramInt, paramIConteneurDraggable);
    }

    public bool IsReceveurGroupe(object paramObject) => false;

    public DragDropEffects IsAllowDrop(ItemPaletteVM paramItemPaletteVM) => DragDropEffects.Move;

    /// <summary>
    /// paramInt is the insertion index in the list. When the dragged item sits before it, the index
    /// drops by one to point at the item actually displaced. For example, an item at 1 dropped at 4
    /// swaps the colours at 1 and 3. Dropping an item at its own index changes nothing.
    /// </summary>
    public void Dropper(ItemPaletteVM paramItemPaletteVM, int paramInt, MyKernel.RUI.Vue.DragAndDropManager.IConteneurDraggable paramIConteneurDraggable)
    {
      int index1 = this.ListeCouleur.IndexOf(paramItemPaletteVM);
      if (index1 < paramInt)
        --paramInt;
      else if (index1 == paramInt)
        return;
      // Both colours are read before either write; otherwise the second assignment would copy back
      // the colour just written.
      Color couleur1 = this.ListeCouleur[paramInt].Couleur;
      Color couleur2 = paramItemPaletteVM.Couleur;
      this.ListeCouleur[index1].Couleur = couleur1;
      this.ListeCouleur[paramInt].Couleur = couleur2;
      // The items keep their places and only their colours change, so this notification tells
      // bindings to refresh.
      this.OnPropertyChanged(ConfigStore.zt(1897961885));
    }

    protected override void Appliquer()
    {
      this.paletteEditeur.Nom = this.Nom;
      // The editor's list is emptied and refilled with this view model's items in their current
      // order.
      this.paletteEditeur.ListeCouleur.Clear();
      EnumerableHelper.AddRange<ItemPaletteVM>((ICollection<ItemPaletteVM>) this.paletteEditeur.ListeCouleur, (IEnumerable<ItemPaletteVM>) this.ListeCouleur);
      // Trend colours are copied onto the editor's existing trend objects rather than replacing
      // those objects with the local items.
      this.paletteEditeur.CouleurTendancePositive.Couleur = this.TendancePositive.Couleur;
      this.paletteEditeur.CouleurTendanceNeutre.Couleur = this.TendanceNeutre.Couleur;
      this.paletteEditeur.CouleurTendanceNegative.Couleur = this.TendanceNegative.Couleur;
      // Without this guard, Variation.Valeur would be read while Variation is null.
      if (this.IsPaletteTelbeZa)
        this.paletteEditeur.Variation = this.Variation.Valeur;
      // This is set even when nothing was changed in the dialog.
      this.paletteEditeur.IsModified = true;
    }
}
