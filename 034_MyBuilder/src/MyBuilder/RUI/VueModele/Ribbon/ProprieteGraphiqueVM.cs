/*
 * Presents one chart's settings to the ribbon. Each bound value reads or writes the bound chart
 * model and raises property-change notifications so that dependent controls read it again. The
 * code works in two layers. The private or internal setters (the Set methods and the Ruban
 * properties) change the model and notify. The public UndoRedo properties wrap such a setter in a
 * ChangerPropriete step that holds the current and requested values, and hand it to an undo
 * manager. Colors fall back from the chart's own value to the report's default format and then to
 * red, and the gradient flag is kept only in this view model and derived from the two background
 * colors.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using App.Views;
using MyBuilder.BI.BI.Classe;
using MyBuilder.BI.BI.Interface;
using MyBuilder.Engine.Moteur.Helper;
using MyBuilder.Engine.MyEnum;
using MyCore.FW.Helper;
using GalroVik.FW;
using GalroVik.FW.Helper;
using GalroVik.RUI.Helper;
using GalroVik.RUI.Vue;
using GalroVik.RUI.VueModele;
using GalroVik.RUI.VueModele.Interface;
using GalroVik.RUI.VueModele.RibbonVueModele;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.Vue.Helper;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Interface;
using MyKernel.RUI.VueModele.MyEnum;
using MyTableur.FW.FW.Helper;
using MyTableur.FW.FW.Interface;
using MyTableur.FW.FW.MyEnum;
using MyTranslation.FW;

namespace MyBuilder.RUI.VueModele.Ribbon
{
  /// <summary>
  /// View model over one ProprieteGraphique, reached through ObjetBinded. It relies on the owning
  /// ReportVM for rule checks, function notifications and the undo manager that most of its steps
  /// go through.
  /// </summary>
  public sealed class ProprieteGraphiqueVM : VueModeleBase<ProprieteGraphique>
  {
    #region Membres de données

    /// <summary>
    /// Owning report view model. It supplies the undo manager used by nearly every UndoRedo setter
    /// and the rule sets re-checked after changes. Its bound report decides, through HasTitre,
    /// whether the standalone switch also moves the title.
    /// </summary>
    private readonly ReportVM m_ReportVM;
    /// <summary>
    /// Default format of the report, resolved once in the constructor. Each color getter falls back
    /// to it when the chart has no color of its own, and each color UndoRedo setter stores null
    /// instead of a value equal to it.
    /// </summary>
    private readonly IReadOnlyFormat m_ProprieteFormat;
    /// <summary>
    /// Undo manager passed in by the caller. In this class only the color swap command adds steps
    /// through it; all the other steps go through m_ReportVM.UndoRedoManager.
    /// </summary>
    private readonly UndoRedoManager m_UndoRedoManager;

    #endregion

    #region Constructeur

    /// <summary>
    /// Builds the fixed option lists, resolves the default format and wires one color selector per
    /// color setting. The format is assigned before the gradient flag is computed at the end,
    /// because the background getters read it whenever the model holds no background color.
    /// </summary>
    internal ProprieteGraphiqueVM( ProprieteGraphique propriete, ReportVM reportVM, UndoRedoManager undoredo )
      : base( propriete )
    {
      m_ReportVM = reportVM;
      m_UndoRedoManager = undoredo;
      // Wraps each position from the helper in a translatable item. GetPositionGraphique later
      // looks up the model's position in this list, so a position missing here reads back as null.
      Positions = new ReadOnlyObservableCollection<NommableValeurTraduisibleVM<EnumPositionGraphique>>(
        new ObservableCollection<NommableValeurTraduisibleVM<EnumPositionGraphique>>(
          EnumPositionGraphiqueHelper.Positions.Select( n => new NommableValeurTraduisibleVM<EnumPositionGraphique>(
                                                                n ) ) ) );

      // The two entries are translated texts. SelectedAbscisseUndoRedo maps between them and the
      // boolean IsAbscisseColonneGraphe by comparing with rs_Colonne.
      Abscisses = new ObservableCollection<string> { Traduction.rs_Ligne, Traduction.rs_Colonne };
      m_borders = new ObservableCollection<EnumEpaisseurBordure>( EnumEpaisseurBordureHelper.Bordures );

      // Only a ReportBuilder yields a computed format. Any other bound object gives null here, and
      // the branch below then uses a plain new Format as the fallback source.
      var format = reportVM.ObjetBinded as ReportBuilder;
      m_ProprieteFormat = format != null
                            ? FormatHelper.GetFormat( format,
                                                     EnumDisposition.Bordure,
                                                     true,
                                                     new FusionneurFormat(),
                                                     EnumTypeReport.Report )
                            : new Format();

      // Initialilisation du selecteur de couleur de bordure.
      var defaultBorderColorSelector = new SelecteurUnique<NommableCouleurVM>( string.Empty );
      // The selector raises SelectionChanged when a swatch is picked. The handler turns the pick
      // into an undoable change of the matching color, so the palette never writes the model
      // directly.
      defaultBorderColorSelector.SelectionChanged += BorderSelectorChanged;
      // The view lists the selector's brush collection. The group description groups swatches by
      // their category property, so the palette shows in sections.
      BorderColorControl = new ListCollectionView( defaultBorderColorSelector.FillCollectionBrush() );
      BorderColorControl.GroupDescriptions.Add( new PropertyGroupDescription( NommableCategorieValeurBaseVM<Color>.CategorieName ) );

      // Initialilisation du selecteur de couleur de fond.
      var fillSelector = new SelecteurUnique<NommableCouleurVM>( string.Empty );
      fillSelector.SelectionChanged += FillColor1SelectorChanged;
      BackColor1Control = new ListCollectionView( fillSelector.FillCollectionBrush() );
      BackColor1Control.GroupDescriptions.Add( new PropertyGroupDescription( NommableCategorieValeurBaseVM<Color>.CategorieName ) );

      // The same local is reused for the second background selector. It is a new instance with its
      // own handler, so the two fill pickers drive different colors.
      fillSelector = new SelecteurUnique<NommableCouleurVM>( string.Empty );
      fillSelector.SelectionChanged += FillColor2SelectorChanged;
      BackColor2Control = new ListCollectionView( fillSelector.FillCollectionBrush() );
      BackColor2Control.GroupDescriptions.Add( new PropertyGroupDescription( NommableCategorieValeurBaseVM<Color>.CategorieName ) );

      // The total, positive and negative colors get their own selectors, built the same way as the
      // border one, each feeding its own UndoRedo property.
      var totalColorSelector = new SelecteurUnique<NommableCouleurVM>( string.Empty );
      totalColorSelector.SelectionChanged += TotalColorSelectorChanged;
      TotalColorControl = new ListCollectionView( totalColorSelector.FillCollectionBrush() );
      TotalColorControl.GroupDescriptions.Add( new PropertyGroupDescription( NommableCategorieValeurBaseVM<Color>.CategorieName ) );

      var positiveColorSelector = new SelecteurUnique<NommableCouleurVM>( string.Empty );
      positiveColorSelector.SelectionChanged += PositiveColorSelectorChanged;
      PositiveColorControl = new ListCollectionView( positiveColorSelector.FillCollectionBrush() );
      PositiveColorControl.GroupDescriptions.Add( new PropertyGroupDescription( NommableCategorieValeurBaseVM<Color>.CategorieName ) );


      var negativeSelector = new SelecteurUnique<NommableCouleurVM>( string.Empty );
      negativeSelector.SelectionChanged += NegativeColorSelectorChanged;
      NegativeColorControl = new ListCollectionView( negativeSelector.FillCollectionBrush() );
      NegativeColorControl.GroupDescriptions.Add( new PropertyGroupDescription( NommableCategorieValeurBaseVM<Color>.CategorieName ) );

      // The gradient is on exactly when the two effective background colors differ. The flag is
      // not stored in the model, so it is derived here at start and again in RefreshColorState.
      // Example: with both backgrounds null in the model and a format background set, both getters
      // return that color, so the flag starts off.
      var backColor1 = BackColorRuban1;
      var backColor2 = BackColorRuban2;
      IsDegradeRuban = backColor1 != backColor2;
    }

    #endregion

    #region Binding Graphique

    #region Graphique

    /// <summary>
    /// Key raised through OnPropertyChanged for IsActiverGraphique. It is obtained from the member
    /// expression rather than typed as a literal; the other static name fields follow the same
    /// pattern for their own properties.
    /// </summary>
    private static readonly string IsActiverGraphiqueName = ReflexionHelper<ProprieteGraphiqueVM>.GetNomMembreAvecAjout( n => n.IsActiverGraphique );
    /// <summary>
    /// Turns chart output on or off for the report and creates no undo step of its own. The setter
    /// writes IsExecuterAvecGraphe and then notifies the title, the legend and all eleven
    /// chart-type family bindings. It also refreshes the colors, tells the report that the
    /// Graphique, Outils and Position functions changed, and reruns both rule sets.
    /// </summary>
    public bool IsActiverGraphique
    {
      get
      {
        return ObjetBinded.IsExecuterAvecGraphe;
      }
      set
      {
        ObjetBinded.IsExecuterAvecGraphe = value;
        OnPropertyChanged( IsActiverGraphiqueName );
        OnPropertyChanged( IsActiverGraphiqueUndoRedoName );
        OnPropertyChanged( SelectedPositionTitreUndoRedoName );
        OnPropertyChanged( SelectedPositionLegendeRubanUndoRedoName );
        OnPropertyChanged( SelectedTypeGraphiqueName );
        OnPropertyChanged( SelectedTypeGraphiqueUndoRedoName );
        OnPropertyChanged( SelectedTypeGraphiqueHistogrammeUndoRedoName );
        OnPropertyChanged( SelectedTypeGraphiqueAiresUndoRedoName );
        OnPropertyChanged( SelectedTypeGraphiqueAnneauUndoRedoName );
        OnPropertyChanged( SelectedTypeGraphiqueBarresUndoRedoName );
        OnPropertyChanged( SelectedTypeGraphiqueBoursierUndoRedoName );
        OnPropertyChanged( SelectedTypeGraphiqueBullesUndoRedoName );
        OnPropertyChanged( SelectedTypeGraphiqueCourbesUndoRedoName );
        OnPropertyChanged( SelectedTypeGraphiqueNuageDePointsUndoRedoName );
        OnPropertyChanged( SelectedTypeGraphiqueRadarUndoRedoName );
        OnPropertyChanged( SelectedTypeGraphiqueSecteursUndoRedoName );
        OnPropertyChanged( SelectedTypeGraphiqueSurfaceUndoRedoName );
        // Re-raises the border and color bindings and recomputes the gradient flag from the
        // effective backgrounds.
        RefreshColorState();
        m_ReportVM.NotifyFonctionChanged( EnumFonction.Graphique );
        m_ReportVM.NotifyFonctionChanged( EnumFonction.Outils );
        m_ReportVM.NotifyFonctionChanged( EnumFonction.Position );
        m_ReportVM.NotifierProprieteGraphique();
        // Both rule sets are checked last, after the model write and every notification, so they
        // evaluate the new activation state.
        m_ReportVM.GetReportKwRules().Verifier();
        ( (RegleBase)m_ReportVM.GetReportDossierRules() ).Verifier();
      }
    }

    private static readonly string IsActiverGraphiqueUndoRedoName = ReflexionHelper<ProprieteGraphiqueVM>.GetNomMembreAvecAjout( n => n.IsActiverGraphiqueUndoRedo );
    /// <summary>
    /// Ribbon entry point for activation. The step's setter lambda is IsActiverGraphique itself, so
    /// applying the step with either value runs the whole notification and rule sequence above.
    /// </summary>
    public bool IsActiverGraphiqueUndoRedo
    {
      get
      {
        return IsActiverGraphique;
      }
      set
      {
        var undo = new ChangerPropriete<ProprieteGraphiqueVM, bool>( this,
                                                                    ( c, v ) => c.IsActiverGraphique = v,
                                                                    IsActiverGraphique,
                                                                    value,
                                                                    Traduction.rs_ActiverGraphique );
        m_ReportVM.UndoRedoManager.AjouterEtDo( undo );
      }
    }

    private static readonly string IsAutonomeUndoRedoName = ReflexionHelper<ProprieteGraphiqueVM>.GetNomMembreAvecAjout( n => n.IsAutonomeUndoRedo );
    /// <summary>
    /// Switches the chart between standalone and report-bound in one grouped step. Besides the
    /// flag, sub-steps reset the layout: position to AuMilieu, size adjustment off, title position
    /// ToutEnHaut when the report has a title, and title separation off. These resets are added
    /// whichever direction the switch goes.
    /// </summary>
    public bool IsAutonomeUndoRedo
    {
      get
      {
        return ObjetBinded.IsGraphiqueAutonome;
      }
      set
      {
        // The main lambda writes the model directly and notifies nothing itself. That is why the
        // IsAutonomeUndoRedo notification is attached to the step further down. The step caption
        // depends on the direction of the switch.
        var undo = new ChangerPropriete<ProprieteGraphiqueVM, bool>( this, ( c, v ) => c.ObjetBinded.IsGraphiqueAutonome = v, ObjetBinded.IsGraphiqueAutonome, value,
                                                                     value ? Traduction.rs_PassageGrahiqueAutonome : Traduction.rs_PassageGraphiqueEtReport );

        // First throws if Positions holds no AuMilieu entry, so that position must remain in the
        // helper's list.
        var undo2 = new ChangerPropriete<ProprieteGraphiqueVM, NommableValeurTraduisibleVM<EnumPositionGraphique>>( this, ( c, v ) => c.SetPositionGraphique( v ),
                                                                                                                  GetPositionGraphique(), Positions.First( p => p.Valeur == EnumPositionGraphique.AuMilieu ), string.Empty, false );
        undo.AddSousAction( undo2 );
        var undo3 = new ChangerPropriete<ProprieteGraphiqueVM, bool>( this, ( c, v ) => c.SetIsAjusterTaille( v ), GetIsAjusterTaille(), false, Traduction.rs_AdapteeAuReport );
        undo.AddSousAction( undo3 );
        // Whether the title sub-step is included is decided once, while the step is built, from
        // the report's title at that moment.
        if ( m_ReportVM.ObjetBinded.HasTitre() )
        {
          var undo4 = new ChangerPropriete<ProprieteGraphiqueVM, EnumPositionTitreGraphique>( this, ( c, v ) => c.SetPositionTitre( v ),
                                                                                            GetPositionTitre(), EnumPositionTitreGraphique.ToutEnHaut, Traduction.rs_PositionTitre );
          undo.AddSousAction( undo4 );
        }

        // Writes the model flag directly; no property change is raised for it by this sub-step.
        var undo5 = new ChangerPropriete<ProprieteGraphiqueVM, bool>( this, ( c, v ) => c.ObjetBinded.IsSeparationAvecTitreReport = v, ObjetBinded.IsSeparationAvecTitreReport, false, string.Empty );
        undo.AddSousAction( undo5 );

        undo.AjouterPropertyChanged( this, IsAutonomeUndoRedoName );
        // The report's rule set is attached to the step along with the property-change
        // notification registered just above.
        undo.AjouterRegle( m_ReportVM.GetReportKwRules() );
        m_ReportVM.UndoRedoManager.AjouterEtDo( undo );
      }
    }

    #region Position du graphe

    /// <summary>
    /// Fixed list of position choices built in the constructor. Its items are the objects the
    /// ribbon selects and that GetPositionGraphique returns.
    /// </summary>
    public ReadOnlyObservableCollection<NommableValeurTraduisibleVM<EnumPositionGraphique>> Positions { get; private set; }

    // The chart's settings as the undo steps set them, without a new undo step.
    internal NommableValeurTraduisibleVM<EnumPositionGraphique> Position { get => GetPositionGraphique(); set => SetPositionGraphique( value ); }
    internal EnumPositionTitreGraphique SelectedPositionTitre { get => GetPositionTitre(); set => SetPositionTitre( value ); }
    internal EnumPositionLegendeGraphique SelectedPositionLegende { get => GetPositionLegende(); set => SetPositionLegende( value ); }
    internal int Hauteur { get => GetHauteur(); set => SetHauteur( value ); }
    internal int Largeur { get => GetLargeur(); set => SetLargeur( value ); }
    internal bool IsAjusterTaille { get => GetIsAjusterTaille(); set => SetIsAjusterTaille( value ); }
    internal bool IsConserverProportion { get => GetConserverProportion(); set => SetConserverProportion( value ); }
    internal bool IsAbscisseColonne { get => GetAbscisseColonne(); set => SetAbscisseColonne( value ); }
    /// <summary>
    /// Title text passes straight through to the model with no notification raised here.
    /// </summary>
    internal string TitreGraphe { get => ObjetBinded.TitreGraphe; set => ObjetBinded.TitreGraphe = value; }
    // The chart's rules are checked again once an undo step has put its settings back.
    internal void MettreAJourIsRespected() => RegleHelper.Verifier( Regles );

    /// <summary>
    /// Maps the model's position enum back to its list item, returning null when no item carries
    /// that value.
    /// </summary>
    internal NommableValeurTraduisibleVM<EnumPositionGraphique> GetPositionGraphique()
    {
      return Positions.FirstOrDefault( p => p.Valeur == ObjetBinded.PositionGraphe );
    }

    /// <summary>
    /// A null item is ignored, so a cleared selection writes nothing. The height and width captions
    /// are re-raised because their minimal wording depends on the position.
    /// </summary>
    internal void SetPositionGraphique( NommableValeurTraduisibleVM<EnumPositionGraphique> value )
    {
      if ( value != null )
      {
        ObjetBinded.PositionGraphe = value.Valeur;

        OnPropertyChanged( SelectedPositionGraphiqueRubanUndoRedoName );
        OnPropertyChanged( LibelleHauteurName );
        OnPropertyChanged( LibelleLargeurName );
      }
    }

    private static readonly string SelectedPositionGraphiqueRubanUndoRedoName = ReflexionHelper<ProprieteGraphiqueVM>.GetNomMembreAvecAjout( n => n.SelectedPositionGraphiqueRubanUndoRedo );
    /// <summary>
    /// Ribbon binding for the chart position. Each new selection becomes one step applying
    /// SetPositionGraphique, with the current item as the old value and the chosen item as the new
    /// one.
    /// </summary>
    public NommableValeurTraduisibleVM<EnumPositionGraphique> SelectedPositionGraphiqueRubanUndoRedo
    {
      get
      {
        return GetPositionGraphique();
      }
      set
      {
        var undo = new ChangerPropriete<ProprieteGraphiqueVM, NommableValeurTraduisibleVM<EnumPositionGraphique>>(
          this,
          ( c, v ) => c.SetPositionGraphique( v ),
          GetPositionGraphique(),
          value,
          Traduction.rs_PositionDuGraphique );
        m_ReportVM.UndoRedoManager.AjouterEtDo( undo );
      }
    }

    #endregion

    #region Titre de l'oben

    internal EnumPositionTitreGraphique GetPositionTitre()
    {
      return ObjetBinded.PositionTitreGraphe;
    }

    /// <summary>
    /// Writes the title position and re-raises the ribbon selection, which looks the gallery item
    /// up again.
    /// </summary>
    internal void SetPositionTitre( EnumPositionTitreGraphique value )
    {
      ObjetBinded.PositionTitreGraphe = value;
      OnPropertyChanged( SelectedPositionTitreUndoRedoName );
    }

    private static readonly string SelectedPositionTitreUndoRedoName = ReflexionHelper<ProprieteGraphiqueVM>.GetNomMembreAvecAjout( n => n.SelectedPositionTitreUndoRedo );
    /// <summary>
    /// The getter finds the gallery item holding the model's title position. The gallery has one
    /// category with an item per enum value, so any defined value is found, while a value absent
    /// from the gallery makes First throw. The setter records a step from the chosen item's enum
    /// value.
    /// </summary>
    public ItemListeVM<EnumPositionTitreGraphique> SelectedPositionTitreUndoRedo
    {
      get
      {
        return PositionTitre.CategoryDataCollection[0].GalleryItemDataCollection.First( p => p.Item == GetPositionTitre() );
      }
      set
      {
        var undo = new ChangerPropriete<ProprieteGraphiqueVM, EnumPositionTitreGraphique>(
          this,
          ( c, v ) => c.SetPositionTitre( v ),
          GetPositionTitre(),
          value.Item,
          Traduction.rs_PositionTitre );
        m_ReportVM.UndoRedoManager.AjouterEtDo( undo );
      }
    }

    /// <summary>
    /// Built lazily on first read and kept from then on. Each enum value gets an item with an image
    /// and a label function. The label is a lambda, so it is produced when read rather than at
    /// build time.
    /// </summary>
    public GalleryData<ItemListeVM<EnumPositionTitreGraphique>> PositionTitre
    {
      get
      {
        if ( m_positionTitre == null )
        {
          m_positionTitre = new GalleryData<ItemListeVM<EnumPositionTitreGraphique>>();
          var galleryCategoryData = new GalleryCategoryData<ItemListeVM<EnumPositionTitreGraphique>>();
          foreach (
            EnumPositionTitreGraphique position in EnumHelper.GetValeurs<EnumPositionTitreGraphique>() )
          {
            // Local copy inside the loop so each item's label lambda captures its own title value.
            EnumPositionTitreGraphique titre = position;
            galleryCategoryData.GalleryItemDataCollection.Add(
              new ItemListeVM<EnumPositionTitreGraphique>( titre, () => EnumPositionTitreGraphiqueHelper.GetLibelle( titre ),
                                                          EnumPositionTitreGraphiqueHelper.GetImage( titre, false ) ) );
          }

          m_positionTitre.CategoryDataCollection.Add( galleryCategoryData );
        }

        return m_positionTitre;
      }
    }

    #endregion

    #region Position de la légende

    internal EnumPositionLegendeGraphique GetPositionLegende()
    {
      return ObjetBinded.PositionLegendeGraphe;
    }

    /// <summary>
    /// Writes the legend position and re-raises the ribbon selection so the legend gallery shows
    /// the new item.
    /// </summary>
    internal void SetPositionLegende( EnumPositionLegendeGraphique value )
    {
      ObjetBinded.PositionLegendeGraphe = value;
      OnPropertyChanged( SelectedPositionLegendeRubanUndoRedoName );
    }

    private static readonly string SelectedPositionLegendeRubanUndoRedoName = ReflexionHelper<ProprieteGraphiqueVM>.GetNomMembreAvecAjout( n => n.SelectedPositionLegendeRubanUndoRedo );
    /// <summary>
    /// Same pattern as the title: the getter looks up the item by value in the single gallery
    /// category, and the setter turns the chosen item's value into a step over SetPositionLegende.
    /// </summary>
    public NommableValeurVM<EnumPositionLegendeGraphique> SelectedPositionLegendeRubanUndoRedo
    {
      get
      {
        return PositionLegende.CategoryDataCollection[0].GalleryItemDataCollection.First( p => p.Valeur == GetPositionLegende() );
      }
      set
      {
        var undo = new ChangerPropriete<ProprieteGraphiqueVM, EnumPositionLegendeGraphique>(
          this,
          ( c, v ) => c.SetPositionLegende( v ),
          GetPositionLegende(),
          value.Valeur,
          Traduction.rs_PositionLegende );
        m_ReportVM.UndoRedoManager.AjouterEtDo( undo );
      }
    }

    /// <summary>
    /// Built lazily, with one item per legend enum value. The label helper is passed as a method
    /// group together with each value.
    /// </summary>
    public GalleryData<NommableValeurVM<EnumPositionLegendeGraphique>> PositionLegende
    {
      get
      {
        if ( m_positionLegende == null )
        {
          m_positionLegende = new GalleryData<NommableValeurVM<EnumPositionLegendeGraphique>>();
          var galleryCategoryData = new GalleryCategoryData<NommableValeurVM<EnumPositionLegendeGraphique>>();
          foreach ( EnumPositionLegendeGraphique position in
            EnumHelper.GetValeurs<EnumPositionLegendeGraphique>() )
            galleryCategoryData.GalleryItemDataCollection.Add(
              new NommableValeurVM<EnumPositionLegendeGraphique>( position, EnumPositionLegendeGraphiqueHelper.GetLibelle ) );

          m_positionLegende.CategoryDataCollection.Add( galleryCategoryData );
        }

        return m_positionLegende;
      }
    }

    #endregion

    #region Hauteur

    internal int GetHauteur()
    {
      return ObjetBinded.HauteurGraphe;
    }

    /// <summary>
    /// Writes the height and, when proportions are locked, derives the width as round(height ×
    /// Proportion) using Math.Round's default round-half-to-even. Example: Proportion 1.5 and
    /// height 200 give width 300, while Proportion 0.5 and height 5 give 2.5, which rounds to 2.
    /// The width is notified only when it was recomputed.
    /// </summary>
    internal void SetHauteur( int value )
    {
      ObjetBinded.HauteurGraphe = value;
      if ( GetConserverProportion() )
      {
        ObjetBinded.LargeurGraphe = (int)System.Math.Round( value * ObjetBinded.Proportion );
        OnPropertyChanged( LargeurUndoRedoName );
      }

      OnPropertyChanged( HauteurUndoRedoName );
    }

    private static readonly string HauteurUndoRedoName = ReflexionHelper<ProprieteGraphiqueVM>.GetNomMembreAvecAjout( n => n.HauteurUndoRedo );
    /// <summary>
    /// Each edit is one step over SetHauteur, and the derived width is not stored in it. Whenever
    /// the step applies a height, the width is recomputed from the Proportion in force at that
    /// time.
    /// </summary>
    public int HauteurUndoRedo
    {
      get
      {
        return GetHauteur();
      }
      set
      {
        var undo = new ChangerPropriete<ProprieteGraphiqueVM, int>( this, ( c, v ) => c.SetHauteur( v ), GetHauteur(), value,
                                                                    Traduction.rs_HauteurGraphique, true );
        m_ReportVM.UndoRedoManager.AjouterEtDo( undo );
      }
    }

    private static readonly string LibelleHauteurName = ReflexionHelper<ProprieteGraphiqueVM>.GetNomMembreAvecAjout( n => n.LibelleHauteur );
    /// <summary>
    /// Fills rs_Hauteur with rs_Minimale_ only when the chart is adjusted to the report and sits at
    /// Droite or DroiteEtBas; otherwise the placeholder gets an empty string. SetPositionGraphique
    /// and SetIsAjusterTaille re-raise it.
    /// </summary>
    public string LibelleHauteur
    {
      get
      {
        return string.Format( Traduction.rs_Hauteur,
                              GetIsAjusterTaille() && ObjetBinded.PositionGraphe.IsIn( EnumPositionGraphique.Droite, EnumPositionGraphique.DroiteEtBas )
                                ? Traduction.rs_Minimale_
                                : string.Empty );
      }
    }

    #endregion

    #region Largeur

    internal int GetLargeur()
    {
      return ObjetBinded.LargeurGraphe;
    }

    /// <summary>
    /// Mirror of SetHauteur: with proportions locked, the height becomes round(width ÷ Proportion).
    /// Example: Proportion 1.5 and width 301 give 200.67, so the height is 201.
    /// </summary>
    internal void SetLargeur( int value )
    {
      ObjetBinded.LargeurGraphe = value;
      if ( GetConserverProportion() )
      {
        ObjetBinded.HauteurGraphe = (int)System.Math.Round( value / ObjetBinded.Proportion );
        OnPropertyChanged( HauteurUndoRedoName );
      }

      OnPropertyChanged( LargeurUndoRedoName );
    }

    private static readonly string LargeurUndoRedoName = ReflexionHelper<ProprieteGraphiqueVM>.GetNomMembreAvecAjout( n => n.LargeurUndoRedo );
    /// <summary>
    /// One step over SetLargeur; like the height, the other dimension is recomputed rather than
    /// recorded.
    /// </summary>
    public int LargeurUndoRedo
    {
      get
      {
        return GetLargeur();
      }
      set
      {
        var undo = new ChangerPropriete<ProprieteGraphiqueVM, int>( this, ( c, v ) => c.SetLargeur( v ), GetLargeur(), value,
                                                                    Traduction.rs_LargeurGraphique, true );
        m_ReportVM.UndoRedoManager.AjouterEtDo( undo );
      }
    }

    private static readonly string LibelleLargeurName = ReflexionHelper<ProprieteGraphiqueVM>.GetNomMembreAvecAjout( n => n.LibelleLargeur );
    /// <summary>
    /// Fills rs_Largeur with rs_Minimale_ when size adjustment is on and the position is Bas or
    /// DroiteEtBas. DroiteEtBas therefore marks both captions as minimal.
    /// </summary>
    public string LibelleLargeur
    {
      get
      {
        return string.Format( Traduction.rs_Largeur,
                              GetIsAjusterTaille() && ObjetBinded.PositionGraphe.IsIn( EnumPositionGraphique.Bas, EnumPositionGraphique.DroiteEtBas )
                                ? Traduction.rs_Minimale_ : string.Empty );
      }
    }

    #endregion

    #region Conserver la proportion

    internal bool GetConserverProportion()
    {
      return ObjetBinded.IsConserverProportion;
    }

    /// <summary>
    /// Turning the lock on captures the current width-to-height ratio, computed in float and then
    /// widened to double. Example: width 400 and height 300 give about 1.3333334. Turning it off
    /// leaves Proportion as it was, so a later lock takes a new ratio.
    /// </summary>
    internal void SetConserverProportion( bool value )
    {
      ObjetBinded.IsConserverProportion = value;
      if ( value )
      {
        ObjetBinded.Proportion = (double)( ObjetBinded.LargeurGraphe / (float)ObjetBinded.HauteurGraphe );
      }
      OnPropertyChanged( IsConserverProportionUndoRedoName );
    }

    /// <summary>
    /// Locks or frees the proportion without taking a new ratio, so that a height and a width written next
    /// both stand as given.
    /// </summary>
    internal void ChangementElementDimensionnement( bool isConserverProportion )
    {
      ObjetBinded.IsConserverProportion = isConserverProportion;
      OnPropertyChanged( IsConserverProportionUndoRedoName );
    }

    private static readonly string IsConserverProportionUndoRedoName = ReflexionHelper<ProprieteGraphiqueVM>.GetNomMembreAvecAjout( n => n.IsConserverProportionUndoRedo );
    /// <summary>
    /// Step over SetConserverProportion, so each time the step applies true, the ratio is taken
    /// again from the sizes current at that moment.
    /// </summary>
    public bool IsConserverProportionUndoRedo
    {
      get
      {
        return GetConserverProportion();
      }
      set
      {
        var undo = new ChangerPropriete<ProprieteGraphiqueVM, bool>( this, ( c, v ) => c.SetConserverProportion( v ), GetConserverProportion(), value,
                                                                     Traduction.rs_ConserverProportions );
        m_ReportVM.UndoRedoManager.AjouterEtDo( undo );
      }
    }

    #endregion

    #region Abscisses

    internal bool GetAbscisseColonne()
    {
      return ObjetBinded.IsAbscisseColonneGraphe;
    }

    /// <summary>
    /// Writes the axis orientation, re-raises the ribbon text, then re-runs the dossier rule set so
    /// its checks see the new orientation.
    /// </summary>
    internal void SetAbscisseColonne( bool value )
    {
      ObjetBinded.IsAbscisseColonneGraphe = value;
      OnPropertyChanged( SelectedAbscisseUndoRedoName );
      ( (RegleBase)m_ReportVM.GetReportDossierRules() ).Verifier();
    }

    private static readonly string SelectedAbscisseUndoRedoName = ReflexionHelper<ProprieteGraphiqueVM>.GetNomMembreAvecAjout( n => n.SelectedAbscisseUndoRedo );
    /// <summary>
    /// Exposes the orientation as one of the two translated strings in Abscisses. The setter treats
    /// only an exact match of rs_Colonne as true; rs_Ligne or any other text means rows.
    /// </summary>
    public string SelectedAbscisseUndoRedo
    {
      get
      {
        return GetAbscisseColonne() ? Traduction.rs_Colonne : Traduction.rs_Ligne;
      }
      set
      {
        var undo = new ChangerPropriete<ProprieteGraphiqueVM, bool>( this,
                                                                    ( c, v ) => c.SetAbscisseColonne( v ),
                                                                    GetAbscisseColonne(),
                                                                    string.Equals( value, Traduction.rs_Colonne ),
                                                                    Traduction.rs_AbscisseDuGraphique );
        m_ReportVM.UndoRedoManager.AjouterEtDo( undo );
      }
    }

    private static readonly string AbscissesName = ReflexionHelper<ProprieteGraphiqueVM>.GetNomMembreAvecAjout( n => n.Abscisses );
    private ObservableCollection<string> m_abscisses;
    /// <summary>
    /// The private setter is used only by the constructor; it raises the change for the new list.
    /// </summary>
    public ObservableCollection<string> Abscisses
    {
      get
      {
        return m_abscisses;
      }

      private set
      {
        m_abscisses = value;
        OnPropertyChanged( AbscissesName );
      }
    }

    #endregion

    #region Type

    /// <summary>
    /// Writes the chart type without an undo step. It notifies the general binding and all eleven
    /// family bindings, because each family gallery derives its selection from this one value.
    /// </summary>
    public EnumTypeGraphique SelectedTypeGraphique
    {
      get
      {
        return ObjetBinded.TypeGraphe;
      }
      set
      {
        ObjetBinded.TypeGraphe = value;
        OnPropertyChanged( SelectedTypeGraphiqueName );
        OnPropertyChanged( SelectedTypeGraphiqueUndoRedoName );
        OnPropertyChanged( SelectedTypeGraphiqueHistogrammeUndoRedoName );
        OnPropertyChanged( SelectedTypeGraphiqueAiresUndoRedoName );
        OnPropertyChanged( SelectedTypeGraphiqueAnneauUndoRedoName );
        OnPropertyChanged( SelectedTypeGraphiqueBarresUndoRedoName );
        OnPropertyChanged( SelectedTypeGraphiqueBoursierUndoRedoName );
        OnPropertyChanged( SelectedTypeGraphiqueBullesUndoRedoName );
        OnPropertyChanged( SelectedTypeGraphiqueCourbesUndoRedoName );
        OnPropertyChanged( SelectedTypeGraphiqueNuageDePointsUndoRedoName );
        OnPropertyChanged( SelectedTypeGraphiqueRadarUndoRedoName );
        OnPropertyChanged( SelectedTypeGraphiqueSecteursUndoRedoName );
        OnPropertyChanged( SelectedTypeGraphiqueSurfaceUndoRedoName );
      }
    }

    private static readonly string SelectedTypeGraphiqueName = ReflexionHelper<ProprieteGraphiqueVM>.GetNomMembreAvecAjout( n => n.SelectedTypeGraphique );
    private static readonly string SelectedTypeGraphiqueUndoRedoName = ReflexionHelper<ProprieteGraphiqueVM>.GetNomMembreAvecAjout( n => n.SelectedTypeGraphiqueUndoRedo );
    /// <summary>
    /// Step over SelectedTypeGraphique for the full type gallery.
    /// </summary>
    public EnumTypeGraphique SelectedTypeGraphiqueUndoRedo
    {
      get
      {
        return SelectedTypeGraphique;
      }
      set
      {
        var undo = new ChangerPropriete<ProprieteGraphiqueVM, EnumTypeGraphique>( this, ( c, v ) => c.SelectedTypeGraphique = v, SelectedTypeGraphique, value,
                                                                                 Traduction.rs_TypeDeGraphique );
        m_ReportVM.UndoRedoManager.AjouterEtDo( undo );
      }
    }

    /// <summary>
    /// Master gallery of all chart types, built lazily and filled by FillTypeGraphique. Each family
    /// gallery below takes one category from it, so reading any of them builds this one first.
    /// </summary>
    public GalleryData<EnumTypeGraphique> TypeGraphiqueAll
    {
      get
      {
        if ( m_typeGraphiqueAll == null )
        {
          m_typeGraphiqueAll = new GalleryData<EnumTypeGraphique>();
          m_typeGraphiqueAll.FillTypeGraphique();
        }

        return m_typeGraphiqueAll;
      }
    }

    /// <summary>
    /// Holds only the category whose attribute matches the histogram title; First throws if the
    /// master gallery has no such category.
    /// </summary>
    public GalleryData<EnumTypeGraphique> TypeGraphiqueHistogramme
    {
      get
      {
        if ( m_typeGraphiqueHistogramme == null )
        {
          m_typeGraphiqueHistogramme = new GalleryData<EnumTypeGraphique>();
          m_typeGraphiqueHistogramme.CategoryDataCollection.Add( TypeGraphiqueAll.CategoryDataCollection.First( n => n.IsAttributeSame( EnumTypeGraphiqueHelper.HistogrammesTitle ) ) );
        }

        return m_typeGraphiqueHistogramme;
      }
    }

    private static readonly string SelectedTypeGraphiqueHistogrammeUndoRedoName = ReflexionHelper<ProprieteGraphiqueVM>.GetNomMembreAvecAjout( n => n.SelectedTypeGraphiqueHistogrammeUndoRedo );
    /// <summary>
    /// Returns the current type only when the histogram helper's list contains it, and null
    /// otherwise, so galleries of other families show no selection. The setter skips null, so a
    /// gallery that loses its selection records no step. Example: with a curve type, this returns
    /// null while SelectedTypeGraphiqueCourbesUndoRedo returns the type.
    /// </summary>
    public EnumTypeGraphique? SelectedTypeGraphiqueHistogrammeUndoRedo
    {
      get
      {
        return EnumTypeGraphiqueHelper.GetHistogrammes( true ).Contains( SelectedTypeGraphique ) ? SelectedTypeGraphique : (EnumTypeGraphique?)null;
      }
      set
      {
        if ( value != null )
        {
          var undo = new ChangerPropriete<ProprieteGraphiqueVM, EnumTypeGraphique>( this, ( c, v ) => c.SelectedTypeGraphique = v, SelectedTypeGraphique,
                                                                                   value.Value, Traduction.rs_TypeDeGraphique );
          m_ReportVM.UndoRedoManager.AjouterEtDo( undo );
        }
      }
    }

    /// <summary>
    /// The remaining families repeat the histogram pattern. Each has a lazily built gallery holding
    /// the matching category from TypeGraphiqueAll, and a nullable selection filtered by that
    /// family's helper list.
    /// </summary>
    public GalleryData<EnumTypeGraphique> TypeGraphiqueCourbes
    {
      get
      {
        if ( m_typeGraphiqueCourbes == null )
        {
          m_typeGraphiqueCourbes = new GalleryData<EnumTypeGraphique>();
          m_typeGraphiqueCourbes.CategoryDataCollection.Add( TypeGraphiqueAll.CategoryDataCollection.First( n => n.IsAttributeSame( EnumTypeGraphiqueHelper.CourbesTitle ) ) );
        }

        return m_typeGraphiqueCourbes;
      }
    }

    private static readonly string SelectedTypeGraphiqueCourbesUndoRedoName = ReflexionHelper<ProprieteGraphiqueVM>.GetNomMembreAvecAjout( n => n.SelectedTypeGraphiqueCourbesUndoRedo );
    public EnumTypeGraphique? SelectedTypeGraphiqueCourbesUndoRedo
    {
      get
      {
        return EnumTypeGraphiqueHelper.GetCourbes( true ).Contains( SelectedTypeGraphique ) ? SelectedTypeGraphique : (EnumTypeGraphique?)null;
      }
      set
      {
        if ( value != null )
        {
          var undo = new ChangerPropriete<ProprieteGraphiqueVM, EnumTypeGraphique>( this, ( c, v ) => c.SelectedTypeGraphique = v, SelectedTypeGraphique,
                                                                                   value.Value, Traduction.rs_TypeDeGraphique );
          m_ReportVM.UndoRedoManager.AjouterEtDo( undo );
        }
      }
    }

    public GalleryData<EnumTypeGraphique> TypeGraphiqueSecteurs
    {
      get
      {
        if ( m_typeGraphiqueSecteurs == null )
        {
          m_typeGraphiqueSecteurs = new GalleryData<EnumTypeGraphique>();
          m_typeGraphiqueSecteurs.CategoryDataCollection.Add( TypeGraphiqueAll.CategoryDataCollection.First( n => n.IsAttributeSame( EnumTypeGraphiqueHelper.SecteursTitle ) ) );
        }

        return m_typeGraphiqueSecteurs;
      }
    }

    private static readonly string SelectedTypeGraphiqueSecteursUndoRedoName = ReflexionHelper<ProprieteGraphiqueVM>.GetNomMembreAvecAjout( n => n.SelectedTypeGraphiqueSecteursUndoRedo );
    public EnumTypeGraphique? SelectedTypeGraphiqueSecteursUndoRedo
    {
      get
      {
        return EnumTypeGraphiqueHelper.GetSecteurs( true ).Contains( SelectedTypeGraphique ) ? SelectedTypeGraphique : (EnumTypeGraphique?)null;
      }
      set
      {
        if ( value != null )
        {
          var undo = new ChangerPropriete<ProprieteGraphiqueVM, EnumTypeGraphique>( this, ( c, v ) => c.SelectedTypeGraphique = v, SelectedTypeGraphique,
                                                                                   value.Value, Traduction.rs_TypeDeGraphique );
          m_ReportVM.UndoRedoManager.AjouterEtDo( undo );
        }
      }
    }

    public GalleryData<EnumTypeGraphique> TypeGraphiqueBarres
    {
      get
      {
        if ( m_typeGraphiqueBarres == null )
        {
          m_typeGraphiqueBarres = new GalleryData<EnumTypeGraphique>();
          m_typeGraphiqueBarres.CategoryDataCollection.Add( TypeGraphiqueAll.CategoryDataCollection.First( n => n.IsAttributeSame( EnumTypeGraphiqueHelper.BarresTitle ) ) );
        }

        return m_typeGraphiqueBarres;
      }
    }

    private static readonly string SelectedTypeGraphiqueBarresUndoRedoName = ReflexionHelper<ProprieteGraphiqueVM>.GetNomMembreAvecAjout( n => n.SelectedTypeGraphiqueBarresUndoRedo );
    public EnumTypeGraphique? SelectedTypeGraphiqueBarresUndoRedo
    {
      get
      {
        return EnumTypeGraphiqueHelper.GetBarres( true ).Contains( SelectedTypeGraphique ) ? SelectedTypeGraphique : (EnumTypeGraphique?)null;
      }
      set
      {
        if ( value != null )
        {
          var undo = new ChangerPropriete<ProprieteGraphiqueVM, EnumTypeGraphique>( this, ( c, v ) => c.SelectedTypeGraphique = v, SelectedTypeGraphique,
                                                                                   value.Value, Traduction.rs_TypeDeGraphique );
          m_ReportVM.UndoRedoManager.AjouterEtDo( undo );
        }
      }
    }

    public GalleryData<EnumTypeGraphique> TypeGraphiqueAires
    {
      get
      {
        if ( m_typeGraphiqueAires == null )
        {
          m_typeGraphiqueAires = new GalleryData<EnumTypeGraphique>();
          m_typeGraphiqueAires.CategoryDataCollection.Add( TypeGraphiqueAll.CategoryDataCollection.First( n => n.IsAttributeSame( EnumTypeGraphiqueHelper.AiresTitle ) ) );
        }

        return m_typeGraphiqueAires;
      }
    }

    private static readonly string SelectedTypeGraphiqueAiresUndoRedoName = ReflexionHelper<ProprieteGraphiqueVM>.GetNomMembreAvecAjout( n => n.SelectedTypeGraphiqueAiresUndoRedo );
    public EnumTypeGraphique? SelectedTypeGraphiqueAiresUndoRedo
    {
      get
      {
        return EnumTypeGraphiqueHelper.GetAires( true ).Contains( SelectedTypeGraphique ) ? SelectedTypeGraphique : (EnumTypeGraphique?)null;
      }
      set
      {
        if ( value != null )
        {
          var undo = new ChangerPropriete<ProprieteGraphiqueVM, EnumTypeGraphique>( this, ( c, v ) => c.SelectedTypeGraphique = v, SelectedTypeGraphique,
                                                                                   value.Value, Traduction.rs_TypeDeGraphique );
          m_ReportVM.UndoRedoManager.AjouterEtDo( undo );
        }
      }
    }

    public GalleryData<EnumTypeGraphique> TypeGraphiqueNuageDePoints
    {
      get
      {
        if ( m_typeGraphiqueNuageDePoints == null )
        {
          m_typeGraphiqueNuageDePoints = new GalleryData<EnumTypeGraphique>();
          m_typeGraphiqueNuageDePoints.CategoryDataCollection.Add( TypeGraphiqueAll.CategoryDataCollection.First( n => n.IsAttributeSame( EnumTypeGraphiqueHelper.NuageDePointsTitle ) ) );
        }

        return m_typeGraphiqueNuageDePoints;
      }
    }

    private static readonly string SelectedTypeGraphiqueNuageDePointsUndoRedoName = ReflexionHelper<ProprieteGraphiqueVM>.GetNomMembreAvecAjout( n => n.SelectedTypeGraphiqueNuageDePointsUndoRedo );
    public EnumTypeGraphique? SelectedTypeGraphiqueNuageDePointsUndoRedo
    {
      get
      {
        return EnumTypeGraphiqueHelper.GetNuageDePoints( true ).Contains( SelectedTypeGraphique ) ? SelectedTypeGraphique : (EnumTypeGraphique?)null;
      }
      set
      {
        if ( value != null )
        {
          var undo = new ChangerPropriete<ProprieteGraphiqueVM, EnumTypeGraphique>( this, ( c, v ) => c.SelectedTypeGraphique = v, SelectedTypeGraphique,
                                                                                   value.Value, Traduction.rs_TypeDeGraphique );
          m_ReportVM.UndoRedoManager.AjouterEtDo( undo );
        }
      }
    }

    public GalleryData<EnumTypeGraphique> TypeGraphiqueBoursier
    {
      get
      {
        if ( m_typeGraphiqueBoursier == null )
        {
          m_typeGraphiqueBoursier = new GalleryData<EnumTypeGraphique>();
          m_typeGraphiqueBoursier.CategoryDataCollection.Add( TypeGraphiqueAll.CategoryDataCollection.First( n => n.IsAttributeSame( EnumTypeGraphiqueHelper.BoursiersTitle ) ) );
        }

        return m_typeGraphiqueBoursier;
      }
    }

    private static readonly string SelectedTypeGraphiqueBoursierUndoRedoName = ReflexionHelper<ProprieteGraphiqueVM>.GetNomMembreAvecAjout( n => n.SelectedTypeGraphiqueBoursierUndoRedo );
    public EnumTypeGraphique? SelectedTypeGraphiqueBoursierUndoRedo
    {
      get
      {
        return EnumTypeGraphiqueHelper.GetBoursiers( true ).Contains( SelectedTypeGraphique ) ? SelectedTypeGraphique : (EnumTypeGraphique?)null;
      }
      set
      {
        if ( value != null )
        {
          var undo = new ChangerPropriete<ProprieteGraphiqueVM, EnumTypeGraphique>( this, ( c, v ) => c.SelectedTypeGraphique = v, SelectedTypeGraphique,
                                                                                   value.Value, Traduction.rs_TypeDeGraphique );
          m_ReportVM.UndoRedoManager.AjouterEtDo( undo );
        }
      }
    }

    public GalleryData<EnumTypeGraphique> TypeGraphiqueSurface
    {
      get
      {
        if ( m_typeGraphiqueSurface == null )
        {
          m_typeGraphiqueSurface = new GalleryData<EnumTypeGraphique>();
          m_typeGraphiqueSurface.CategoryDataCollection.Add( TypeGraphiqueAll.CategoryDataCollection.First( n => n.IsAttributeSame( EnumTypeGraphiqueHelper.SurfacesTitle ) ) );
        }

        return m_typeGraphiqueSurface;
      }
    }

    private static readonly string SelectedTypeGraphiqueSurfaceUndoRedoName = ReflexionHelper<ProprieteGraphiqueVM>.GetNomMembreAvecAjout( n => n.SelectedTypeGraphiqueSurfaceUndoRedo );
    public EnumTypeGraphique? SelectedTypeGraphiqueSurfaceUndoRedo
    {
      get
      {
        return EnumTypeGraphiqueHelper.GetSurface( true ).Contains( SelectedTypeGraphique ) ? SelectedTypeGraphique : (EnumTypeGraphique?)null;
      }
      set
      {
        if ( value != null )
        {
          var undo = new ChangerPropriete<ProprieteGraphiqueVM, EnumTypeGraphique>( this, ( c, v ) => c.SelectedTypeGraphique = v, SelectedTypeGraphique,
                                                                                   value.Value, Traduction.rs_TypeDeGraphique );
          m_ReportVM.UndoRedoManager.AjouterEtDo( undo );
        }
      }
    }

    public GalleryData<EnumTypeGraphique> TypeGraphiqueAnneau
    {
      get
      {
        if ( m_typeGraphiqueAnneau == null )
        {
          m_typeGraphiqueAnneau = new GalleryData<EnumTypeGraphique>();
          m_typeGraphiqueAnneau.CategoryDataCollection.Add( TypeGraphiqueAll.CategoryDataCollection.First( n => n.IsAttributeSame( EnumTypeGraphiqueHelper.AnneauxTitle ) ) );
        }

        return m_typeGraphiqueAnneau;
      }
    }

    private static readonly string SelectedTypeGraphiqueAnneauUndoRedoName = ReflexionHelper<ProprieteGraphiqueVM>.GetNomMembreAvecAjout( n => n.SelectedTypeGraphiqueAnneauUndoRedo );
    public EnumTypeGraphique? SelectedTypeGraphiqueAnneauUndoRedo
    {
      get
      {
        return EnumTypeGraphiqueHelper.GetAnneaux( true ).Contains( SelectedTypeGraphique ) ? SelectedTypeGraphique : (EnumTypeGraphique?)null;
      }
      set
      {
        if ( value != null )
        {
          var undo = new ChangerPropriete<ProprieteGraphiqueVM, EnumTypeGraphique>( this, ( c, v ) => c.SelectedTypeGraphique = v, SelectedTypeGraphique,
                                                                                   value.Value, Traduction.rs_TypeDeGraphique );
          m_ReportVM.UndoRedoManager.AjouterEtDo( undo );
        }
      }
    }

    public GalleryData<EnumTypeGraphique> TypeGraphiqueBulles
    {
      get
      {
        if ( m_typeGraphiqueBulles == null )
        {
          m_typeGraphiqueBulles = new GalleryData<EnumTypeGraphique>();
          m_typeGraphiqueBulles.CategoryDataCollection.Add( TypeGraphiqueAll.CategoryDataCollection.First( n => n.IsAttributeSame( EnumTypeGraphiqueHelper.BullesTitle ) ) );
        }

        return m_typeGraphiqueBulles;
      }
    }

    private static readonly string SelectedTypeGraphiqueBullesUndoRedoName = ReflexionHelper<ProprieteGraphiqueVM>.GetNomMembreAvecAjout( n => n.SelectedTypeGraphiqueBullesUndoRedo );
    public EnumTypeGraphique? SelectedTypeGraphiqueBullesUndoRedo
    {
      get
      {
        return EnumTypeGraphiqueHelper.GetBulles( true ).Contains( SelectedTypeGraphique ) ? SelectedTypeGraphique : (EnumTypeGraphique?)null;
      }
      set
      {
        if ( value != null )
        {
          var undo = new ChangerPropriete<ProprieteGraphiqueVM, EnumTypeGraphique>( this, ( c, v ) => c.SelectedTypeGraphique = v, SelectedTypeGraphique,
                                                                                   value.Value, Traduction.rs_TypeDeGraphique );
          m_ReportVM.UndoRedoManager.AjouterEtDo( undo );
        }
      }
    }

    public GalleryData<EnumTypeGraphique> TypeGraphiqueRadar
    {
      get
      {
        if ( m_typeGraphiqueRadar == null )
        {
          m_typeGraphiqueRadar = new GalleryData<EnumTypeGraphique>();
          m_typeGraphiqueRadar.CategoryDataCollection.Add( TypeGraphiqueAll.CategoryDataCollection.First( n => n.IsAttributeSame( EnumTypeGraphiqueHelper.RadarTitle ) ) );
        }

        return m_typeGraphiqueRadar;
      }
    }

    private static readonly string SelectedTypeGraphiqueRadarUndoRedoName = ReflexionHelper<ProprieteGraphiqueVM>.GetNomMembreAvecAjout( n => n.SelectedTypeGraphiqueRadarUndoRedo );
    public EnumTypeGraphique? SelectedTypeGraphiqueRadarUndoRedo
    {
      get
      {
        return EnumTypeGraphiqueHelper.GetRadars( true ).Contains( SelectedTypeGraphique ) ? SelectedTypeGraphique : (EnumTypeGraphique?)null;
      }
      set
      {
        if ( value != null )
        {
          var undo = new ChangerPropriete<ProprieteGraphiqueVM, EnumTypeGraphique>( this, ( c, v ) => c.SelectedTypeGraphique = v, SelectedTypeGraphique,
                                                                                   value.Value, Traduction.rs_TypeDeGraphique );
          m_ReportVM.UndoRedoManager.AjouterEtDo( undo );
        }
      }
    }

    #endregion

    #region Ajuster la taille du dessin

    internal bool GetIsAjusterTaille()
    {
      return ObjetBinded.IsAjusterTaille;
    }

    /// <summary>
    /// Writes the adjust-to-report flag and re-raises both size captions, whose minimal wording
    /// depends on it.
    /// </summary>
    internal void SetIsAjusterTaille( bool value )
    {
      ObjetBinded.IsAjusterTaille = value;
      OnPropertyChanged( IsAjusterTailleUndoRedoName );
      OnPropertyChanged( LibelleHauteurName );
      OnPropertyChanged( LibelleLargeurName );
    }

    private static readonly string IsAjusterTailleUndoRedoName = ReflexionHelper<ProprieteGraphiqueVM>.GetNomMembreAvecAjout( n => n.IsAjusterTailleUndoRedo );
    /// <summary>
    /// Step over SetIsAjusterTaille; the standalone switch uses the same setter in its sub-step to
    /// turn adjustment off.
    /// </summary>
    public bool IsAjusterTailleUndoRedo
    {
      get
      {
        return GetIsAjusterTaille();
      }
      set
      {
        var undo = new ChangerPropriete<ProprieteGraphiqueVM, bool>( this, ( c, v ) => c.SetIsAjusterTaille( v ), GetIsAjusterTaille(), value,
                                                                     Traduction.rs_AdapteeAuReport );
        m_ReportVM.UndoRedoManager.AjouterEtDo( undo );
      }
    }

    #endregion

    #region Bordure

    /// <summary>
    /// Direct write of the border thickness with notification. Within this class it is reached only
    /// through BorderUndoRedo.
    /// </summary>
    private EnumEpaisseurBordure BorderRuban
    {
      get
      {
        return ObjetBinded.Border;
      }
      set
      {
        ObjetBinded.Border = value;
        OnPropertyChanged( BorderUndoRedoName );
      }
    }

    private static readonly string BorderUndoRedoName = ReflexionHelper<ProprieteGraphiqueVM>.GetNomMembreAvecAjout( n => n.BorderUndoRedo );
    public EnumEpaisseurBordure BorderUndoRedo
    {
      get
      {
        return BorderRuban;
      }
      set
      {
        var undo = new ChangerPropriete<ProprieteGraphiqueVM, EnumEpaisseurBordure>( this,
                                                                                    ( c, v ) => c.BorderRuban = v,
                                                                                    BorderRuban,
                                                                                    value,
                                                                                    Traduction.rs_BordureGraphique );
        m_ReportVM.UndoRedoManager.AjouterEtDo( undo );
      }
    }

    /// <summary>
    /// Thickness choices, filled in the constructor from the helper's list.
    /// </summary>
    public ObservableCollection<EnumEpaisseurBordure> Borders
    {
      get
      {
        return m_borders;
      }
    }

    /// <summary>
    /// Grouped palette shown by the border color picker. Picks reach the model through
    /// BorderSelectorChanged, not through this view.
    /// </summary>
    public ListCollectionView BorderColorControl { get; private set; }

    /// <summary>
    /// Effective border color: the chart's own value, else the report format's, else red. The alpha
    /// is forced to 255, so the getter always returns an opaque color. The setter stores null for a
    /// null value, which lets the getter fall back again.
    /// </summary>
    private Color? BorderColorRuban
    {
      get
      {
        if ( ObjetBinded.BorderColor != null )
        {
          System.Drawing.Color couleur = ObjetBinded.BorderColor.Value;
          return Color.FromArgb( 255, couleur.R, couleur.G, couleur.B );
        }

        if ( m_ProprieteFormat.BorderColor != null )
        {
          System.Drawing.Color couleur = m_ProprieteFormat.BorderColor.Value;
          return Color.FromArgb( 255, couleur.R, couleur.G, couleur.B );
        }

        return Colors.Red;
      }
      set
      {
        if ( value != null )
        {
          ObjetBinded.BorderColor = CouleursHelper.ToDrawingColor( value.Value );
        }
        else
        {
          ObjetBinded.BorderColor = null;
        }

        OnPropertyChanged( BorderColorUndoRedoName );
      }
    }

    private static readonly string BorderColorUndoRedoName = ReflexionHelper<ProprieteGraphiqueVM>.GetNomMembreAvecAjout( n => n.BorderColorUndoRedo );
    /// <summary>
    /// A null value is ignored, so the picker cannot clear the color directly. A color whose ARGB
    /// equals the format's border color is stored as null instead. Example: with a black format
    /// border, picking black writes null and the getter still shows black. When the format has no
    /// border color, the comparison is false and the pick is kept.
    /// </summary>
    public Color? BorderColorUndoRedo
    {
      get
      {
        return BorderColorRuban;
      }
      set
      {
        if ( value != null )
        {
          if ( CouleursHelper.ToDrawingColor( value.Value ).ToArgb() == m_ProprieteFormat.BorderColor?.ToArgb() )
          {
            value = null;
          }

          var undo = new ChangerPropriete<ProprieteGraphiqueVM, Color?>( this, ( c, v ) => c.BorderColorRuban = v, BorderColorRuban, value,
                                                                        Traduction.rs_CouleurDeBordures );
          m_ReportVM.UndoRedoManager.AjouterEtDo( undo );
        }
      }
    }

    /// <summary>
    /// Forwards a palette pick to BorderColorUndoRedo so it becomes a step. An element that is not
    /// a NommableCouleurVM is ignored.
    /// </summary>
    private void BorderSelectorChanged( object sender, SelectionEventArgs e )
    {
      var couleur = e.Element as NommableCouleurVM;
      if ( couleur != null )
      {
        BorderColorUndoRedo = couleur.Valeur;
      }
    }

    #endregion

    #region Arrière Plan

    public ListCollectionView BackColor1Control { get; private set; }

    /// <summary>
    /// Effective first background: the chart value, else the format BackColor, else red, with alpha
    /// 255. Both backgrounds fall back to the same format color, so two null values compare equal.
    /// </summary>
    private Color? BackColorRuban1
    {
      get
      {
        if ( ObjetBinded.BackColor1 != null )
        {
          System.Drawing.Color couleur = ObjetBinded.BackColor1.Value;
          return Color.FromArgb( 255, couleur.R, couleur.G, couleur.B );
        }

        if ( m_ProprieteFormat.BackColor != null )
        {
          System.Drawing.Color couleur = m_ProprieteFormat.BackColor.Value;
          return Color.FromArgb( 255, couleur.R, couleur.G, couleur.B );
        }

        return Colors.Red;
      }
      set
      {
        if ( value != null )
        {
          ObjetBinded.BackColor1 = CouleursHelper.ToDrawingColor( value.Value );
        }
        else
        {
          ObjetBinded.BackColor1 = null;
        }

        OnPropertyChanged( BackColorUndoRedoName1 );
      }
    }

    private static readonly string BackColorUndoRedoName1 = ReflexionHelper<ProprieteGraphiqueVM>.GetNomMembreAvecAjout( n => n.BackColor1UndoRedo );
    /// <summary>
    /// Uses the same default-to-null rule as the border. With the gradient off, a sub-step sets the
    /// second background to the same value, keeping the two equal. With the gradient on, only the
    /// first changes.
    /// </summary>
    public Color? BackColor1UndoRedo
    {
      get
      {
        return BackColorRuban1;
      }
      set
      {
        if ( value != null )
        {
          if ( CouleursHelper.ToDrawingColor( value.Value ).ToArgb() == m_ProprieteFormat.BackColor?.ToArgb() )
          {
            value = null;
          }

          var undo = new ChangerPropriete<ProprieteGraphiqueVM, Color?>( this, ( c, v ) => c.BackColorRuban1 = v, BackColorRuban1, value,
                                                                        Traduction.rs_CouleurDeFond );
          if ( !IsDegradeRuban )
            undo.AddSousAction( new ChangerPropriete<ProprieteGraphiqueVM, Color?>( this, ( c, v ) => c.BackColorRuban2 = v, BackColorRuban2, value, Traduction.rs_CouleurDeFond ) );

          m_ReportVM.UndoRedoManager.AjouterEtDo( undo );
        }
      }
    }

    private void FillColor1SelectorChanged( object sender, SelectionEventArgs e )
    {
      var couleur = e.Element as NommableCouleurVM;
      if ( couleur != null )
      {
        BackColor1UndoRedo = couleur.Valeur;
      }
    }

    public ListCollectionView BackColor2Control { get; private set; }

    /// <summary>
    /// Second gradient color, with the same fallback chain as the first.
    /// </summary>
    private Color? BackColorRuban2
    {
      get
      {
        if ( ObjetBinded.BackColor2 != null )
        {
          System.Drawing.Color couleur = ObjetBinded.BackColor2.Value;
          return Color.FromArgb( 255, couleur.R, couleur.G, couleur.B );
        }

        if ( m_ProprieteFormat.BackColor != null )
        {
          System.Drawing.Color couleur = m_ProprieteFormat.BackColor.Value;
          return Color.FromArgb( 255, couleur.R, couleur.G, couleur.B );
        }

        return Colors.Red;
      }
      set
      {
        if ( value != null )
        {
          ObjetBinded.BackColor2 = CouleursHelper.ToDrawingColor( value.Value );
        }
        else
        {
          ObjetBinded.BackColor2 = null;
        }

        OnPropertyChanged( BackColorUndoRedoName2 );
      }
    }

    private static readonly string BackColorUndoRedoName2 = ReflexionHelper<ProprieteGraphiqueVM>.GetNomMembreAvecAjout( n => n.BackColor2UndoRedo );
    /// <summary>
    /// Mirror of BackColor1UndoRedo: without a gradient, the first background follows in a
    /// sub-step.
    /// </summary>
    public Color? BackColor2UndoRedo
    {
      get
      {
        return BackColorRuban2;
      }
      set
      {
        if ( value != null )
        {
          if ( CouleursHelper.ToDrawingColor( value.Value ).ToArgb() == m_ProprieteFormat.BackColor?.ToArgb() )
          {
            value = null;
          }

          var undo = new ChangerPropriete<ProprieteGraphiqueVM, Color?>( this, ( c, v ) => c.BackColorRuban2 = v, BackColorRuban2, value,
                                                                        Traduction.rs_CouleurDeFond );
          if ( !IsDegradeRuban )
            undo.AddSousAction( new ChangerPropriete<ProprieteGraphiqueVM, Color?>( this, ( c, v ) => c.BackColorRuban1 = v, BackColorRuban1, value, Traduction.rs_CouleurDeFond ) );

          m_ReportVM.UndoRedoManager.AjouterEtDo( undo );
        }
      }
    }

    private void FillColor2SelectorChanged( object sender, SelectionEventArgs e )
    {
      var couleur = e.Element as NommableCouleurVM;
      if ( couleur != null )
      {
        BackColor2UndoRedo = couleur.Valeur;
      }
    }

    /// <summary>
    /// Gradient flag held only in m_isDegrade. It is set by steps and recomputed by the constructor
    /// and RefreshColorState. Changing it re-raises the toggle and its caption.
    /// </summary>
    private bool IsDegradeRuban
    {
      get
      {
        return m_isDegrade;
      }
      set
      {
        m_isDegrade = value;
        OnPropertyChanged( IsDegradeUndoRedoName );
        OnPropertyChanged( LibelleIsDegradeName );
      }
    }

    private static readonly string IsDegradeUndoRedoName = ReflexionHelper<ProprieteGraphiqueVM>.GetNomMembreAvecAjout( n => n.IsDegradeUndoRedo );
    /// <summary>
    /// Turning the gradient off adds a sub-step that copies the first background into the second
    /// when they differ. Turning it on only flips the flag. Example: with the first background blue
    /// and the second white, switching off makes the second blue.
    /// </summary>
    public bool IsDegradeUndoRedo
    {
      get
      {
        return IsDegradeRuban;
      }
      set
      {
        var undo = new ChangerPropriete<ProprieteGraphiqueVM, bool>( this, ( c, v ) => c.IsDegradeRuban = v, IsDegradeRuban, value, Traduction.rs_Degraded );

        if ( !value )
        {
          // These locals serve only the comparison; the inequality gives the same result whichever
          // order they are read in.
          var backColor1 = BackColorRuban2;
          var backColor2 = BackColorRuban1;
          if ( backColor1 != backColor2 )
            undo.AddSousAction( new ChangerPropriete<ProprieteGraphiqueVM, Color?>( this, ( c, v ) => c.BackColorRuban2 = v, BackColorRuban2, BackColorRuban1, Traduction.rs_CouleurDeBordures ) );
        }

        m_ReportVM.UndoRedoManager.AjouterEtDo( undo );
      }
    }

    private static readonly string LibelleIsDegradeName = ReflexionHelper<ProprieteGraphiqueVM>.GetNomMembreAvecAjout( n => n.LibelleIsDegrade );
    /// <summary>
    /// Caption for the gradient toggle, chosen between the activated and deactivated texts.
    /// </summary>
    public string LibelleIsDegrade
    {
      get
      {
        return IsDegradeRuban ? Traduction.rs_DegradeActived : Traduction.rs_DegradeDesactived;
      }
    }

    #endregion

    #region Couleur Totale

    public ListCollectionView TotalColorControl { get; private set; }

    /// <summary>
    /// Effective total color, with the same chart, then format, then red fallback.
    /// </summary>
    private Color? TotalColorRuban
    {
      get
      {
        if ( ObjetBinded.TotalColor != null )
        {
          System.Drawing.Color couleur = ObjetBinded.TotalColor.Value;
          return Color.FromArgb( 255, couleur.R, couleur.G, couleur.B );
        }

        if ( m_ProprieteFormat.TotalColor != null )
        {
          System.Drawing.Color couleur = m_ProprieteFormat.TotalColor.Value;
          return Color.FromArgb( 255, couleur.R, couleur.G, couleur.B );
        }

        return Colors.Red;
      }
      set
      {
        if ( value != null )
        {
          ObjetBinded.TotalColor = CouleursHelper.ToDrawingColor( value.Value );
        }
        else
        {
          ObjetBinded.TotalColor = null;
        }

        OnPropertyChanged( TotalColorUndoRedoName );
      }
    }

    private static readonly string TotalColorUndoRedoName = ReflexionHelper<ProprieteGraphiqueVM>.GetNomMembreAvecAjout( n => n.TotalColorUndoRedo );
    /// <summary>
    /// Same rule as the border: null is ignored, and a pick equal to the format's total color is
    /// stored as null.
    /// </summary>
    public Color? TotalColorUndoRedo
    {
      get
      {
        return TotalColorRuban;
      }
      set
      {
        if ( value != null )
        {
          if ( CouleursHelper.ToDrawingColor( value.Value ).ToArgb() == m_ProprieteFormat.TotalColor?.ToArgb() )
          {
            value = null;
          }

          var undo = new ChangerPropriete<ProprieteGraphiqueVM, Color?>( this, ( c, v ) => c.TotalColorRuban = v, TotalColorRuban, value,
                                                                        Traduction.rs_CouleurDeBordures );
          m_ReportVM.UndoRedoManager.AjouterEtDo( undo );
        }
      }
    }

    private void TotalColorSelectorChanged( object sender, SelectionEventArgs e )
    {
      var couleur = e.Element as NommableCouleurVM;
      if ( couleur != null )
      {
        TotalColorUndoRedo = couleur.Valeur;
      }
    }

    #endregion

    #region Couleur positive

    public ListCollectionView PositiveColorControl { get; private set; }

    /// <summary>
    /// Effective positive color, with the same fallback chain; the swap command writes it directly.
    /// </summary>
    private Color? PositiveColorRuban
    {
      get
      {
        if ( ObjetBinded.PositiveColor != null )
        {
          System.Drawing.Color couleur = ObjetBinded.PositiveColor.Value;
          return Color.FromArgb( 255, couleur.R, couleur.G, couleur.B );
        }

        if ( m_ProprieteFormat.PositiveColor != null )
        {
          System.Drawing.Color couleur = m_ProprieteFormat.PositiveColor.Value;
          return Color.FromArgb( 255, couleur.R, couleur.G, couleur.B );
        }

        return Colors.Red;
      }
      set
      {
        if ( value != null )
        {
          ObjetBinded.PositiveColor = CouleursHelper.ToDrawingColor( value.Value );
        }
        else
        {
          ObjetBinded.PositiveColor = null;
        }

        OnPropertyChanged( PositiveColorUndoRedoName );
      }
    }

    private static readonly string PositiveColorUndoRedoName = ReflexionHelper<ProprieteGraphiqueVM>.GetNomMembreAvecAjout( n => n.PositiveColorUndoRedo );
    /// <summary>
    /// A pick equal to the format's positive color is stored as null; a null value records no step.
    /// </summary>
    public Color? PositiveColorUndoRedo
    {
      get
      {
        return PositiveColorRuban;
      }
      set
      {
        if ( value != null )
        {
          if ( CouleursHelper.ToDrawingColor( value.Value ).ToArgb() == m_ProprieteFormat.PositiveColor?.ToArgb() )
          {
            value = null;
          }

          var undo = new ChangerPropriete<ProprieteGraphiqueVM, Color?>( this, ( c, v ) => c.PositiveColorRuban = v, PositiveColorRuban, value,
                                                                        Traduction.rs_CouleurDeBordures );
          m_ReportVM.UndoRedoManager.AjouterEtDo( undo );
        }
      }
    }

    private void PositiveColorSelectorChanged( object sender, SelectionEventArgs e )
    {
      var couleur = e.Element as NommableCouleurVM;
      if ( couleur != null )
      {
        PositiveColorUndoRedo = couleur.Valeur;
      }
    }

    #endregion

    #region Couleur négative

    public ListCollectionView NegativeColorControl { get; private set; }

    /// <summary>
    /// Effective negative color, with the same fallback chain; the swap command writes it directly.
    /// </summary>
    private Color? NegativeColorRuban
    {
      get
      {
        if ( ObjetBinded.NegativeColor != null )
        {
          System.Drawing.Color couleur = ObjetBinded.NegativeColor.Value;
          return Color.FromArgb( 255, couleur.R, couleur.G, couleur.B );
        }

        if ( m_ProprieteFormat.NegativeColor != null )
        {
          System.Drawing.Color couleur = m_ProprieteFormat.NegativeColor.Value;
          return Color.FromArgb( 255, couleur.R, couleur.G, couleur.B );
        }

        return Colors.Red;
      }
      set
      {
        if ( value != null )
        {
          ObjetBinded.NegativeColor = CouleursHelper.ToDrawingColor( value.Value );
        }
        else
        {
          ObjetBinded.NegativeColor = null;
        }

        OnPropertyChanged( NegativeColorUndoRedoName );
      }
    }

    private static readonly string NegativeColorUndoRedoName = ReflexionHelper<ProprieteGraphiqueVM>.GetNomMembreAvecAjout( n => n.NegativeColorUndoRedo );
    /// <summary>
    /// A pick equal to the format's negative color is stored as null; a null value records no step.
    /// </summary>
    public Color? NegativeColorUndoRedo
    {
      get
      {
        return NegativeColorRuban;
      }
      set
      {
        if ( value != null )
        {
          if ( CouleursHelper.ToDrawingColor( value.Value ).ToArgb() == m_ProprieteFormat.NegativeColor?.ToArgb() )
          {
            value = null;
          }

          var undo = new ChangerPropriete<ProprieteGraphiqueVM, Color?>( this, ( c, v ) => c.NegativeColorRuban = v, NegativeColorRuban, value,
                                                                        Traduction.rs_CouleurDeBordures );
          m_ReportVM.UndoRedoManager.AjouterEtDo( undo );
        }
      }
    }

    private void NegativeColorSelectorChanged( object sender, SelectionEventArgs e )
    {
      var couleur = e.Element as NommableCouleurVM;
      if ( couleur != null )
      {
        NegativeColorUndoRedo = couleur.Valeur;
      }
    }

    #endregion

    #endregion

    #region Propriété binded


    #region Membres de données

    /// <summary>
    /// Galleries built on first read of their property; null until then.
    /// </summary>
    private GalleryData<ItemListeVM<EnumPositionTitreGraphique>> m_positionTitre;
    private GalleryData<NommableValeurVM<EnumPositionLegendeGraphique>> m_positionLegende;

    private readonly ObservableCollection<EnumEpaisseurBordure> m_borders;

    /// <summary>
    /// Backing store of the gradient flag; this class never writes it to the model.
    /// </summary>
    private bool m_isDegrade;

    /// <summary>
    /// Master chart-type gallery and the family galleries filled from its categories on first read.
    /// </summary>
    private GalleryData<EnumTypeGraphique> m_typeGraphiqueAll;
    private GalleryData<EnumTypeGraphique> m_typeGraphiqueHistogramme;
    private GalleryData<EnumTypeGraphique> m_typeGraphiqueCourbes;
    private GalleryData<EnumTypeGraphique> m_typeGraphiqueSecteurs;
    private GalleryData<EnumTypeGraphique> m_typeGraphiqueBarres;
    private GalleryData<EnumTypeGraphique> m_typeGraphiqueAires;
    private GalleryData<EnumTypeGraphique> m_typeGraphiqueNuageDePoints;
    private GalleryData<EnumTypeGraphique> m_typeGraphiqueBoursier;
    private GalleryData<EnumTypeGraphique> m_typeGraphiqueSurface;
    private GalleryData<EnumTypeGraphique> m_typeGraphiqueAnneau;
    private GalleryData<EnumTypeGraphique> m_typeGraphiqueBulles;
    private GalleryData<EnumTypeGraphique> m_typeGraphiqueRadar;

    /// <summary>
    /// Commands created on first read by their properties and reused afterwards.
    /// </summary>
    private ICommand m_afficherOptionsCommand;
    private ICommand m_InverserColor;

    #endregion

    #endregion

    #endregion

    #region Boutons

    public ICommand AfficherOptionsCommand
    {
      get
      {
        return m_afficherOptionsCommand ?? ( m_afficherOptionsCommand = new DelegateCommand( AfficherOptionsCommandExecuted ) );
      }
    }

    /// <summary>
    /// Sets the wait cursor, then opens the report options window on the extended chart properties
    /// tab. Once ShowWindow returns, it re-runs the report's rule check.
    /// </summary>
    private void AfficherOptionsCommandExecuted()
    {
      WindowHelper.SetCursorWait();
      ReportPropertiesVM extendViewModel = new ReportPropertiesVM( m_ReportVM,
                                                                   m_ReportVM.UndoRedoManager );
      extendViewModel.OngletSelected = EnumOnglet.ExtendedPropertiesGraphique;
      WindowManager.ShowWindow( new ReportOptionsWindow( extendViewModel ), extendViewModel, true, true );

      m_ReportVM.RegleVM.Verifier();
    }

    public ICommand InverserColorCommand
    {
      get
      {
        return m_InverserColor ?? ( m_InverserColor = new DelegateCommand( InverserColorCommandExecuted ) );
      }
    }

    /// <summary>
    /// Swaps the positive and negative colors in one step with a sub-step. Both new values are read
    /// while the step is built, before either setter runs, so the swap never reads a half-updated
    /// pair. Because effective values are used, an inherited color becomes explicit. Example: with
    /// positive null over a green format default and negative red, positive ends red and negative
    /// ends green, both stored.
    /// </summary>
    private void InverserColorCommandExecuted()
    {
      var undo = new ChangerPropriete<ProprieteGraphiqueVM, Color?>( this, ( c, v ) =>
                                                                           {
                                                                             c.PositiveColorRuban = v;
                                                                             c.RefreshColorState();
                                                                           }, PositiveColorRuban, NegativeColorRuban, Traduction.rs_InversionCouleursWaterfall );

      undo.AddSousAction( new ChangerPropriete<ProprieteGraphiqueVM, Color?>( this, ( c, v ) =>
                                                                                    {
                                                                                      c.NegativeColorRuban = v;
                                                                                      c.RefreshColorState();
                                                                                    }, NegativeColorRuban, PositiveColorRuban, string.Empty ) );

      // Added through the manager passed to the constructor rather than through the report's
      // manager.
      m_UndoRedoManager.AjouterEtDo( undo );
    }

    #endregion

    /// <summary>
    /// Re-raises the border thickness and each color binding, then recomputes the gradient flag
    /// from the effective backgrounds. It is called from the IsActiverGraphique setter and from
    /// both parts of the color swap.
    /// </summary>
    internal void RefreshColorState()
    {
      OnPropertyChanged( BorderUndoRedoName );
      OnPropertyChanged( BorderColorUndoRedoName );
      OnPropertyChanged( BackColorUndoRedoName1 );
      OnPropertyChanged( BackColorUndoRedoName2 );
      OnPropertyChanged( TotalColorUndoRedoName );
      OnPropertyChanged( PositiveColorUndoRedoName );
      OnPropertyChanged( NegativeColorUndoRedoName );
      var backColor1 = BackColorRuban1;
      var backColor2 = BackColorRuban2;
      IsDegradeRuban = backColor1 != backColor2;
    }
  }
}
