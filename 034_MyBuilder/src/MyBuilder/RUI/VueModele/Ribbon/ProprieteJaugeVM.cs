/*
 * Exposes the settings of a gauge (activation, standalone mode, title position, gauge type, size,
 * proportion lock, placement and value display) to ribbon bindings, and stores them in the wrapped
 * ProprieteJauge. The public setters whose names end in UndoRedo do not write the model directly.
 * Each one wraps the change in a ChangerPropriete action and hands it to the report's
 * UndoRedoManager, which then runs a private Changer* callback that calls an internal Set* method.
 * The Set* method writes ObjetBinded and raises PropertyChanged using member names cached in
 * static fields. Some actions are composites: enabling the gauge with several visible fields also
 * hides the extra fields, and toggling standalone mode also resets placement and size fitting.
 * Height, width and the proportion lock share the stored Proportion, and the two gallery lists are
 * built on first read and then cached.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using App.Views;
using MyBuilder.BI.BI.Classe;
using MyBuilder.RUI.Vue;
using MyCore.FW.Helper;
using GalroVik.FW.Classe;
using GalroVik.FW.Helper;
using GalroVik.FW.MyEnum;
using GalroVik.RUI.Helper;
using GalroVik.RUI.Vue;
using GalroVik.RUI.VueModele;
using GalroVik.RUI.VueModele.RibbonVueModele;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.MyEnum;
using MyTableur.FW.FW.MyEnum;
using MyTranslation.FW;

namespace MyBuilder.RUI.VueModele.Ribbon
{
    /// <summary>
    /// Représente la <see cref="ProprieteJauge"/> au niveau de la vue
    /// </summary>
    public sealed class ProprieteJaugeVM : VueModeleBase<ProprieteJauge>
    {
        #region Fields

        /// <summary>
        /// The owning report. It supplies the undo/redo manager, the list of report fields, the
        /// cell view model that holds the JaugeDC, and the rule objects that are re-checked after
        /// some changes.
        /// </summary>
        private readonly ReportVM _report;

        /// <summary>
        /// Property names are computed once for the whole type and passed to OnPropertyChanged, so
        /// bindings are notified without hand-written string literals.
        /// </summary>
        private static readonly string NomMembreActiverJauge = ReflexionHelper<ProprieteJaugeVM>.GetNomMembreAvecAjout(_ => _.IsActiverJauge);
        private static readonly string NomMembreActiverJaugeUndoRedo = ReflexionHelper<ProprieteJaugeVM>.GetNomMembreAvecAjout(_ => _.IsActiverJaugeUndoRedo);

        private static readonly string NomMembreIsAutonomeUndoRedo = ReflexionHelper<ProprieteJaugeVM>.GetNomMembreAvecAjout(_ => _.IsAutonomeUndoRedo);

        private static readonly string NomMembreSelectedPositionTitreUndoRedo = ReflexionHelper<ProprieteJaugeVM>.GetNomMembreAvecAjout(_ => _.SelectedPositionTitreUndoRedo);
        /// <summary>
        /// Null until PositionTitre is first read, then reused for the lifetime of this view model.
        /// </summary>
        private GalleryData<ItemListeVM<EnumPositionTitreGraphique>>? _galeryPositionTitre;

        private static readonly string NomMembreSelectedTypeJaugeUndoRedo = ReflexionHelper<ProprieteJaugeVM>.GetNomMembreAvecAjout(_ => _.SelectedTypeJaugeUndoRedo);
        private GalleryData<ItemListeVM<EnumTypeJauge>>? _galeryTypeJauge;

        private static readonly string NomMembreHauteurUndoRedo = ReflexionHelper<ProprieteJaugeVM>.GetNomMembreAvecAjout(_ => _.HauteurUndoRedo);
        private static readonly string NomMembreLibelleHauteur = ReflexionHelper<ProprieteJaugeVM>.GetNomMembreAvecAjout(_ => _.LibelleHauteur);
        private static readonly string NomMembreLargeurUndoRedo = ReflexionHelper<ProprieteJaugeVM>.GetNomMembreAvecAjout(_ => _.LargeurUndoRedo);
        private static readonly string NomMembreLibelleLargeur = ReflexionHelper<ProprieteJaugeVM>.GetNomMembreAvecAjout(_ => _.LibelleLargeur);
        private static readonly string NomMembreIsConserverProportionUndoRedo = ReflexionHelper<ProprieteJaugeVM>.GetNomMembreAvecAjout(_ => _.IsConserverProportionUndoRedo);
        private static readonly string NomMembreSelectedPositionGraphiqueUndoRedo = ReflexionHelper<ProprieteJaugeVM>.GetNomMembreAvecAjout(_ => _.SelectedPositionGraphiqueUndoRedo);
        /// <summary>
        /// Built once in the constructor from EnumPositionGraphiqueHelper.Positions. The reference
        /// is never replaced, so bindings to Positions stay attached to the same collection.
        /// </summary>
        private readonly ObservableCollection<NommableValeurTraduisibleVM<EnumPositionGraphique>> _positions;


        private static readonly string NomMembreIsAjusterTailleUndoRedo = ReflexionHelper<ProprieteJaugeVM>.GetNomMembreAvecAjout(_ => _.IsAjusterTailleUndoRedo);

        private static readonly string NomMembreSelectedAffichageUndoRedo = ReflexionHelper<ProprieteJaugeVM>.GetNomMembreAvecAjout(_ => _.SelectedAffichageUndoRedo);
        /// <summary>
        /// Holds one entry per EnumAffichageJauge value, built once in the constructor.
        /// SelectedAffichageUndoRedo searches this collection.
        /// </summary>
        private readonly ObservableCollection<NommableValeurTraduisibleVM<EnumAffichageJauge>> _affichageValeurPourcent;

        /// <summary>
        /// Created lazily by AfficherOptionsCommand and then reused.
        /// </summary>
        private ICommand? _configurerCommand;

        #endregion

        #region Constructeur

        /// <summary>
        /// Both selection lists are filled here, before any binding reads them. The title-position
        /// and gauge-type galleries are built later, on first access.
        /// </summary>
        internal ProprieteJaugeVM(ProprieteJauge proprieteJauge, ReportVM report)
            : base(proprieteJauge)
        {
            _report = report;

            // Each position is wrapped in a NommableValeurTraduisibleVM. The selected item is
            // later found by comparing its Valeur with ObjetBinded.PositionGraphe.
            _positions = new ObservableCollection<NommableValeurTraduisibleVM<EnumPositionGraphique>>(EnumPositionGraphiqueHelper.Positions.Select(_ => new NommableValeurTraduisibleVM<EnumPositionGraphique>(_)).ToList());
            // Unlike the position list, which takes its members from a helper, this list takes
            // every value declared in EnumAffichageJauge.
            _affichageValeurPourcent = new ObservableCollection<NommableValeurTraduisibleVM<EnumAffichageJauge>>(EnumHelper.GetValeurs<EnumAffichageJauge>().Select(_ => new NommableValeurTraduisibleVM<EnumAffichageJauge>(_)).ToList());
        }

        #endregion

        #region Vues

        /// <summary>
        /// Indique que les jauges sont activées
        /// </summary>
        /// <remarks>
        /// Doit appeler <see cref="RegleVM.ChampsNecessairesVM.Verifier()"/> lors d'un changement de valeur
        /// </remarks>
        public bool IsActiverJauge
        {
            get => ObjetBinded.IsExecuterAvecGraphe;
            set
            {
                ObjetBinded.IsExecuterAvecGraphe = value;
                // A JaugeDC is created only when the gauge is switched on and none exists yet. It
                // is built from the cell's ProprieteJauge.Tranches and the report's undo manager.
                // Switching the gauge off does not remove it.
                if (value && _report.CelluleVM.JaugeDC == null)
                {
                    _report.CelluleVM.JaugeDC = new JaugeDC(_report.CelluleVM.ObjetBinded.ProprieteJauge.Tranches, _report.UndoRedoManager);
                }
                // Both names are raised because the plain property and its UndoRedo wrapper read
                // the same model value. Bindings on either one must refresh.
                OnPropertyChanged(NomMembreActiverJauge);
                OnPropertyChanged(NomMembreActiverJaugeUndoRedo);
            }
        }

        /// <inheritdoc cref="IsActiverJauge"/>
        public bool IsActiverJaugeUndoRedo
        {
            get => IsActiverJauge;
            set
            {
                // The confirmation path applies only when enabling the gauge while more than one
                // report field is visible. Disabling the gauge, or enabling it with zero or one
                // visible field, goes straight to the simple action below.
                if (value &&
                    _report.ListeChampsCellules.Count(_ => _.IsChampVisible) > 1)
                {
                    // The filter keeps every field that is not the first visible one. For example,
                    // with fields A (visible), B (hidden) and C (visible), the list is B and C.
                    // Fields that are already hidden are therefore listed and hidden again.
                    List<ChampReportVM>? champsVisibles = _report.ListeChampsCellules.Where(IsAutreQuePremierChampVisible).ToList();
                    string libelleChampVisible = string.Join(Helper.Constante.SEPARATION_LIGNE, champsVisibles.Select(_ => _.Nom));
                    // The names of the collected fields are joined with the line separator and
                    // shown in a yes/no question. Nothing is recorded on the undo stack unless the
                    // user answers Yes.
                    if (Prompt.ShowMessage(string.Format(Traduction.rs_LaJaugeNeSeCreeQueSurUnChampLesAutresChampsSerontMasque, libelleChampVisible), EnumCustomDialogIcons.Interrogation, EnumBoutonsDialog.YesNo) == EnumDialogResult.Yes)
                    {
                        // A composite action. Its main step turns the gauge on through
                        // ChangerActiverJauge, with true as the new value, and each extra field is
                        // attached as a sub-action, so one undo reverts the gauge and the field
                        // visibility together.
                        ChangerPropriete<ProprieteJaugeVM, bool> changerProprieteJauge = new ChangerPropriete<ProprieteJaugeVM, bool>(this, ChangerActiverJauge, IsActiverJauge, true, Traduction.rs_ActiverLesJauges);
                        // The list is reversed, so the sub-actions are added from the last
                        // collected field back to the first one.
                        champsVisibles.Reverse();
                        foreach (ChampReportVM champ in champsVisibles)
                        {
                            // Each sub-action records the field's current visibility as the old
                            // value and false as the new one, and it carries no description of its
                            // own.
                            ChangerPropriete<ChampReportVM, bool> changerChampNonVisible = new ChangerPropriete<ChampReportVM, bool>(champ, (c, visible) => c.IsChampVisible = visible, champ.IsChampVisible, false, string.Empty);
                            changerProprieteJauge.AddSousAction(changerChampNonVisible);
                        }
                        _report.UndoRedoManager.AjouterEtDo(changerProprieteJauge);
                        return;
                    }
                    // The answer was No, so the change is abandoned: the gauge stays off and no
                    // field changes.
                    return;
                }
                // The simple path records the current state and the requested value. Its callback
                // re-runs the required-fields rule after the change is applied.
                ChangerPropriete<ProprieteJaugeVM, bool> changerAfficherJauge = new ChangerPropriete<ProprieteJaugeVM, bool>(this, ChangerActiverJaugeAvecVerif, IsActiverJauge, value, Traduction.rs_ActiverLesJauges);
                _report.UndoRedoManager.AjouterEtDo(changerAfficherJauge);
            }
        }

        /// <summary>
        /// Inidique que la jauge est autonome
        /// </summary>
        public bool IsAutonomeUndoRedo
        {
            get => ObjetBinded.IsGraphiqueAutonome;
            set
            {
                // The description shown for the undo entry depends on the direction of the switch:
                // becoming standalone, or going back to graph-plus-report.
                ChangerPropriete<ProprieteJaugeVM, bool> changerIsAutonome = new ChangerPropriete<ProprieteJaugeVM, bool>(this, ChangerIsAutonome, ObjetBinded.IsGraphiqueAutonome, value, value ? Traduction.rs_PassageGrahiqueAutonome : Traduction.rs_PassageGraphiqueEtReport);
                // Whichever way standalone mode is switched, placement is reset to AuMilieu. First
                // throws if Positions has no AuMilieu entry.
                ChangerPropriete<ProprieteJaugeVM, NommableValeurTraduisibleVM<EnumPositionGraphique>> changerPrositionGraph = new ChangerPropriete<ProprieteJaugeVM, NommableValeurTraduisibleVM<EnumPositionGraphique>>(this, ChangerPositionGraphe, SelectedPositionGraphiqueUndoRedo, Positions.First(_ => _.Valeur == EnumPositionGraphique.AuMilieu), string.Empty);
                changerIsAutonome.AddSousAction(changerPrositionGraph);
                // Size fitting to the report is also forced off in both directions. This
                // sub-action is recorded with its own description.
                ChangerPropriete<ProprieteJaugeVM, bool> changerAdapterTaille = new ChangerPropriete<ProprieteJaugeVM, bool>(this, ChangerIsAjusterTaille, IsAjusterTailleUndoRedo, false, Traduction.rs_AdapteeAuReport);
                changerIsAutonome.AddSousAction(changerAdapterTaille);
                // ChangerIsAutonome only writes the model flag, so the notification for
                // IsAutonomeUndoRedo is attached to the action here.
                changerIsAutonome.AjouterPropertyChanged(this, NomMembreIsAutonomeUndoRedo);

                // The main flag and both sub-actions go onto the undo stack as one entry and are
                // applied together.
                _report.UndoRedoManager.AjouterEtDo(changerIsAutonome);
            }
        }

        /// <inheritdoc cref="ProprieteJauge.PositionTitreGraphe"/>
        internal EnumPositionTitreGraphique GetPositionTitre()
        {
            return ObjetBinded.PositionTitreGraphe;
        }

        /// <inheritdoc cref="ProprieteJauge.PositionTitreGraphe"/>
        internal void SetPositionTitre(EnumPositionTitreGraphique value)
        {
            // Only the selected-title-position name is raised. Bindings on the title text are not
            // notified here.
            ObjetBinded.PositionTitreGraphe = value;
            OnPropertyChanged(NomMembreSelectedPositionTitreUndoRedo);
        }
        /// <inheritdoc cref="ProprieteJauge.PositionTitreGraphe"/>
        public ItemListeVM<EnumPositionTitreGraphique> SelectedPositionTitreUndoRedo
        {
            // Finds the gallery item whose enum value matches the stored position. The gallery
            // holds every EnumPositionTitreGraphique value, so any declared value is found, but
            // First throws for a value outside the enum.
            get => PositionTitre.CategoryDataCollection[0].GalleryItemDataCollection.First(ComparerPositionItemTitreGraph);
            set
            {
                // Only value.Item is kept in the action, so undo and redo work on the enum value
                // rather than on the gallery item object.
                ChangerPropriete<ProprieteJaugeVM, EnumPositionTitreGraphique> changerPositionTitreGraphique = new ChangerPropriete<ProprieteJaugeVM, EnumPositionTitreGraphique>(this, ChangerPositionTitreGraphe, GetPositionTitre(), value.Item, Traduction.rs_PositionTitre);
                _report.UndoRedoManager.AjouterEtDo(changerPositionTitreGraphique);
            }
        }
        /// <summary>
        /// Liste des positions du titre du graphique
        /// </summary>
        public GalleryData<ItemListeVM<EnumPositionTitreGraphique>> PositionTitre
        {
            get
            {
                // Built once. All title positions go into a single category, which is why the
                // selection getter reads CategoryDataCollection[0].
                if (_galeryPositionTitre is null)
                {
                    _galeryPositionTitre = new GalleryData<ItemListeVM<EnumPositionTitreGraphique>>();
                    GalleryCategoryData<ItemListeVM<EnumPositionTitreGraphique>>? category = new GalleryCategoryData<ItemListeVM<EnumPositionTitreGraphique>>();
                    foreach (EnumPositionTitreGraphique item in EnumHelper.GetValeurs<EnumPositionTitreGraphique>())
                    {
                        // The label is passed as a delegate, so the text comes from
                        // EnumPositionTitreGraphiqueHelper each time it is read. The image is
                        // fetched once, with GetImage(true).
                        category.GalleryItemDataCollection.Add(new ItemListeVM<EnumPositionTitreGraphique>(item, () => EnumPositionTitreGraphiqueHelper.GetLibelle(item), item.GetImage(true)));
                    }
                    _galeryPositionTitre.CategoryDataCollection.Add(category);
                }
                return _galeryPositionTitre;
            }
        }


        /// <inheritdoc cref="ProprieteJauge.TitreGraphe"/>
        internal string GetTitreGraphe()
        {
            return ObjetBinded.TitreGraphe;
        }

        /// <inheritdoc cref="ProprieteJauge.TitreGraphe"/>
        internal void SetTitreGraphe(string value)
        {
            // The order matters. When the old title is empty, the position becomes DEFAUT.
            // When the new title is empty, PAS_DE_TITRE then overrides it. For example, "" to "X"
            // gives DEFAUT, and "X" to "" gives PAS_DE_TITRE.
            if (string.IsNullOrEmpty(ObjetBinded.TitreGraphe))
            {
                SetPositionTitre(EnumPositionTitreGraphique.DEFAUT);
            }
            if (string.IsNullOrEmpty(value))
            {
                SetPositionTitre(EnumPositionTitreGraphique.PAS_DE_TITRE);
            }
            // The title is stored only after any position change, and no notification is raised
            // for the title itself.
            ObjetBinded.TitreGraphe = value;
        }

        /// <inheritdoc cref="ProprieteJauge.TypeJauge"/>
        internal EnumTypeJauge GetTypeJauge()
        {
            return ObjetBinded.TypeJauge;
        }

        /// <inheritdoc cref="ProprieteJauge.TypeJauge"/>
        internal void SetTypeJauge(EnumTypeJauge value)
        {
            // Default sizes are applied only when the type actually changes. Re-selecting the
            // current type leaves a user-set height and width as they are.
            if (ObjetBinded.TypeJauge != value)
            {
                switch (value)
                {
                    case (EnumTypeJauge.BAR_H):
                        // Both dimensions are written straight to the model and not through
                        // SetHauteur or SetLargeur. The proportion lock is therefore not applied,
                        // and Proportion keeps its previous value.
                        ObjetBinded.HauteurGraphe = 200;
                        ObjetBinded.LargeurGraphe = 250;
                        break;
                    case (EnumTypeJauge.BAR_H_TINY):
                        ObjetBinded.HauteurGraphe = 100;
                        ObjetBinded.LargeurGraphe = 400;
                        break;
                    case (EnumTypeJauge.BAR_V):
                        ObjetBinded.HauteurGraphe = 300;
                        ObjetBinded.LargeurGraphe = 150;
                        break;
                    default:
                        // Any type other than the three handled values throws before TypeJauge is
                        // assigned, so the model keeps its previous type and size.
                        throw new ArgumentOutOfRangeException(nameof(value));
                }
            }
            // Height and width are notified even when the type was unchanged and no size was
            // written.
            ObjetBinded.TypeJauge = value;
            OnPropertyChanged(NomMembreSelectedTypeJaugeUndoRedo);
            OnPropertyChanged(NomMembreHauteurUndoRedo);
            OnPropertyChanged(NomMembreLargeurUndoRedo);
        }
        /// <inheritdoc cref="ProprieteJauge.TypeJauge"/>
        public ItemListeVM<EnumTypeJauge> SelectedTypeJaugeUndoRedo
        {
            // Same lookup as the title position, but against the single category of the TypeJauge
            // gallery.
            get => TypeJauge.CategoryDataCollection[0].GalleryItemDataCollection.First(ComparerPositionItemTypeJauge);
            set
            {
                // Undo restores the previous type through SetTypeJauge. That also writes the
                // default size of the restored type, not the size the user had before.
                ChangerPropriete<ProprieteJaugeVM, EnumTypeJauge> changerTypeJauge = new ChangerPropriete<ProprieteJaugeVM, EnumTypeJauge>(this, ChangerTypeJauge, GetTypeJauge(), value.Item, Traduction.rs_TypeDeJauge);
                _report.UndoRedoManager.AjouterEtDo(changerTypeJauge);
            }
        }

        /// <summary>
        /// Liste des types de jauge
        /// </summary>
        public GalleryData<ItemListeVM<EnumTypeJauge>> TypeJauge
        {
            get
            {
                // Lazy construction with one category holding every EnumTypeJauge value. Its
                // images come from GetImage() without an argument.
                if (_galeryTypeJauge is null)
                {
                    _galeryTypeJauge = new GalleryData<ItemListeVM<EnumTypeJauge>>();
                    GalleryCategoryData<ItemListeVM<EnumTypeJauge>>? category = new GalleryCategoryData<ItemListeVM<EnumTypeJauge>>();
                    foreach (EnumTypeJauge positionItem in EnumHelper.GetValeurs<EnumTypeJauge>())
                    {
                        category.GalleryItemDataCollection.Add(new ItemListeVM<EnumTypeJauge>(positionItem, () => EnumTypeJaugeHelper.GetLibelle(positionItem), positionItem.GetImage()));
                    }
                    _galeryTypeJauge.CategoryDataCollection.Add(category);
                }
                return _galeryTypeJauge;
            }
        }
        /// <inheritdoc cref="ProprieteJauge.HauteurGraphe"/>
        internal int GetHauteur()
        {
            return ObjetBinded.HauteurGraphe;
        }

        /// <inheritdoc cref="ProprieteJauge.HauteurGraphe"/>
        internal void SetHauteur(int value)
        {
            // With the proportion lock on, width follows height. Proportion is width divided by
            // height, so with Proportion 1.25 a height of 200 gives a width of Math.Round(200 ×
            // 1.25) = 250.
            if (GetIsConserverProportion())
            {
                ObjetBinded.LargeurGraphe = (int)Math.Round(value * ObjetBinded.Proportion);
                OnPropertyChanged(NomMembreLargeurUndoRedo);
            }
            // Height is stored after width, and each dimension gets its own notification.
            ObjetBinded.HauteurGraphe = value;
            OnPropertyChanged(NomMembreHauteurUndoRedo);
        }
        /// <inheritdoc cref="ProprieteJauge.HauteurGraphe"/>
        public int HauteurUndoRedo
        {
            get => GetHauteur();
            set
            {
                // The action keeps only the height. Under the proportion lock, undo passes the old
                // height back through SetHauteur, which recomputes the width from Proportion.
                ChangerPropriete<ProprieteJaugeVM, int> changerHauteur = new ChangerPropriete<ProprieteJaugeVM, int>(this, ChangerHauteurGraphique, GetHauteur(), value, Traduction.rs_HauteurJauge, true);
                _report.UndoRedoManager.AjouterEtDo(changerHauteur);
            }
        }
        /// <inheritdoc cref="ProprieteJauge.HauteurGraphe"/>
        public string LibelleHauteur => string.Format(Traduction.rs_Hauteur, IsAjusterTailleUndoRedo && ObjetBinded.PositionGraphe.IsIn(EnumPositionGraphique.Droite, EnumPositionGraphique.DroiteEtBas) ? Traduction.rs_Minimale_ : string.Empty);


        /// <inheritdoc cref="ProprieteJauge.LargeurGraphe"/>
        internal int GetLargeur()
        {
            return ObjetBinded.LargeurGraphe;
        }

        /// <inheritdoc cref="ProprieteJauge.LargeurGraphe"/>
        internal void SetLargeur(int value)
        {
            // The inverse of SetHauteur. With Proportion 1.25, a width of 400 gives a height of
            // Math.Round(400 / 1.25) = 320. Integer rounding can make a round trip drift by one
            // unit.
            if (GetIsConserverProportion())
            {
                ObjetBinded.HauteurGraphe = (int)Math.Round(value / ObjetBinded.Proportion);
                OnPropertyChanged(NomMembreHauteurUndoRedo);
            }
            ObjetBinded.LargeurGraphe = value;
            OnPropertyChanged(NomMembreLargeurUndoRedo);
        }

        /// <inheritdoc cref="ProprieteJauge.LargeurGraphe"/>
        public int LargeurUndoRedo
        {
            get => GetLargeur();
            set
            {
                // Recorded the same way as the height: only the width is stored, and the linked
                // height is recomputed on undo and redo.
                ChangerPropriete<ProprieteJaugeVM, int> changerLargeur = new ChangerPropriete<ProprieteJaugeVM, int>(this, ChangerLargeurGraphique, GetLargeur(), value, Traduction.rs_LargeurJauge, true);
                _report.UndoRedoManager.AjouterEtDo(changerLargeur);
            }
        }

        /// <inheritdoc cref="ProprieteJauge.LargeurGraphe"/>
        public string LibelleLargeur => string.Format(Traduction.rs_Largeur, IsAjusterTailleUndoRedo && ObjetBinded.PositionGraphe.IsIn(EnumPositionGraphique.Bas, EnumPositionGraphique.DroiteEtBas) ? Traduction.rs_Minimale_ : string.Empty);

        /// <inheritdoc cref="ProprieteJauge.IsConserverProportion"/>
        internal bool GetIsConserverProportion()
        {
            return ObjetBinded.IsConserverProportion;
        }

        /// <inheritdoc cref="ProprieteJauge.IsConserverProportion"/>
        internal void SetIsConserverProportion(bool value)
        {
            ObjetBinded.IsConserverProportion = value;

            // The ratio is captured only when the lock is switched on. Turning it off keeps the
            // last Proportion, and SetHauteur and SetLargeur ignore it while the lock is off.
            if (value)
            {
                int largeur = ObjetBinded.LargeurGraphe;
                int hauteur = ObjetBinded.HauteurGraphe;
                // The float casts make this a real division. A width of 250 and a height of 200
                // give 1.25, not the integer result 1.
                ObjetBinded.Proportion = (float)largeur / (float)hauteur;
            }

            OnPropertyChanged(NomMembreIsConserverProportionUndoRedo);
        }

        /// <inheritdoc cref="GetIsConserverProportion()"/>
        public bool IsConserverProportionUndoRedo
        {
            get => GetIsConserverProportion();
            set
            {
                // Undoing a switch-on does not restore an earlier Proportion. Redoing it captures
                // the ratio again from the current size.
                ChangerPropriete<ProprieteJaugeVM, bool> changerConserverProportion = new ChangerPropriete<ProprieteJaugeVM, bool>(this, ChangerConserverProportion, GetIsConserverProportion(), value, Traduction.rs_ConserverProportions);
                _report.UndoRedoManager.AjouterEtDo(changerConserverProportion);
            }
        }

        /// <inheritdoc cref="ProprieteJauge.PositionGraphe"/>
        internal EnumPositionGraphique GetPositionGraphique()
        {
            return ObjetBinded.PositionGraphe;
        }


        /// <inheritdoc cref="ProprieteJauge.PositionGraphe"/>
        internal void SetPositionGraphique(EnumPositionGraphique value)
        {
            // Writes the placement without notifying SelectedPositionGraphiqueUndoRedo. Only the
            // two size labels are refreshed, because the word "minimum" in them depends on the
            // placement.
            ObjetBinded.PositionGraphe = value;

            // The height label gets the minimum wording when size fitting is on and placement is
            // Droite or DroiteEtBas. The width label gets it for Bas or DroiteEtBas, so
            // DroiteEtBas marks both.
            OnPropertyChanged(NomMembreLibelleHauteur);
            OnPropertyChanged(NomMembreLibelleLargeur);
        }
        private NommableValeurTraduisibleVM<EnumPositionGraphique>? ChangerSelectedPositionGraphique()
        {
            // Returns null when the stored placement has no entry in Positions. The setter then
            // records null as the old value.
            return Positions.FirstOrDefault(ComparerPositionItem);
        }
        private void ChangerSelectedPositionGraphique(NommableValeurTraduisibleVM<EnumPositionGraphique>? nvPositionGraphique)
        {
            // A null item is ignored. Undoing to a null old value therefore leaves the current
            // placement in place.
            if (nvPositionGraphique != null)
            {
                ObjetBinded.PositionGraphe = nvPositionGraphique.Valeur;
                // Unlike SetPositionGraphique, this path refreshes the selection binding as well
                // as both size labels.
                OnPropertyChanged(NomMembreSelectedPositionGraphiqueUndoRedo);
                OnPropertyChanged(NomMembreLibelleHauteur);
                OnPropertyChanged(NomMembreLibelleLargeur);
            }
        }
        /// <summary>
        /// Indique l'emplacement du graphique par rapport au champ
        /// </summary>
        public NommableValeurTraduisibleVM<EnumPositionGraphique>? SelectedPositionGraphiqueUndoRedo
        {
            get => ChangerSelectedPositionGraphique();
            set
            {
                // The action stores the list items themselves, not the enum values. Undo reapplies
                // the earlier item's Valeur.
                ChangerPropriete<ProprieteJaugeVM, NommableValeurTraduisibleVM<EnumPositionGraphique>?> changerPositionGraphique = new ChangerPropriete<ProprieteJaugeVM, NommableValeurTraduisibleVM<EnumPositionGraphique>?>(this, ChangerSelectedPositionGraphe, ChangerSelectedPositionGraphique(), value, Traduction.rs_PositionDuGraphique);
                _report.UndoRedoManager.AjouterEtDo(changerPositionGraphique);
            }
        }
        /// <summary>
        /// Liste des positions du graphique
        /// </summary>
        public ObservableCollection<NommableValeurTraduisibleVM<EnumPositionGraphique>> Positions
        {
            get => _positions;
        }

        /// <inheritdoc cref="ProprieteJauge.IsAjusterTaille"/>
        internal bool GetIsAjusterTaille()
        {
            return ObjetBinded.IsAjusterTaille;
        }


        /// <inheritdoc cref="ProprieteJauge.IsAjusterTaille"/>
        internal void SetIsAjusterTaille(bool value)
        {
            // Notifies the flag and both size labels, since the labels show the minimum wording
            // only while fitting is on.
            ObjetBinded.IsAjusterTaille = value;
            OnPropertyChanged(NomMembreIsAjusterTailleUndoRedo);
            OnPropertyChanged(NomMembreLibelleHauteur);
            OnPropertyChanged(NomMembreLibelleLargeur);
        }

        /// <inheritdoc cref="GetIsAjusterTaille()"/>
        public bool IsAjusterTailleUndoRedo
        {
            get => GetIsAjusterTaille();
            set
            {
                // This is the standalone setting's size-fitting sub-action, but recorded as a
                // separate undo entry with the same description.
                ChangerPropriete<ProprieteJaugeVM, bool> changerAdapterTaille = new ChangerPropriete<ProprieteJaugeVM, bool>(this, ChangerAdapterTaille, GetIsAjusterTaille(), value, Traduction.rs_AdapteeAuReport);
                _report.UndoRedoManager.AjouterEtDo(changerAdapterTaille);
            }
        }
        /// <inheritdoc cref="ProprieteJauge.AffichageValeur"/>
        internal EnumAffichageJauge GetAffichageValeur()
        {
            return ObjetBinded.AffichageValeur;
        }

        /// <inheritdoc cref="ProprieteJauge.AffichageValeur"/>
        internal void SetAffichageValeur(EnumAffichageJauge value)
        {
            ObjetBinded.AffichageValeur = value;
            // The selection is refreshed by name. The getter finds the matching item again in
            // AffichageValeurPourcent.
            OnPropertyChanged(NomMembreSelectedAffichageUndoRedo);
        }
        private NommableValeurTraduisibleVM<EnumAffichageJauge>? ChangerAffichageValeurPourcent()
        {
            // Returns null if the stored value has no entry in AffichageValeurPourcent.
            return AffichageValeurPourcent.FirstOrDefault(ComparerAffichageValeur);
        }
        private void ChangerAffichageValeurPourcent(NommableValeurTraduisibleVM<EnumAffichageJauge>? nvEnum)
        {
            // Null selections are skipped, as with the graph position, so the stored display mode
            // is kept.
            if (nvEnum != null)
            {
                SetAffichageValeur(nvEnum.Valeur);
            }
        }

        /// <inheritdoc cref="ChangerAffichageValeurPourcent()"/>
        public NommableValeurTraduisibleVM<EnumAffichageJauge>? SelectedAffichageUndoRedo
        {
            get => ChangerAffichageValeurPourcent();
            set
            {
                // Records the selected list item before and after. Undo passes the earlier item
                // back through ChangerAffichageValeurPourcent.
                ChangerPropriete<ProprieteJaugeVM, NommableValeurTraduisibleVM<EnumAffichageJauge>?> changerAffichageValeurPourcent = new ChangerPropriete<ProprieteJaugeVM, NommableValeurTraduisibleVM<EnumAffichageJauge>?>(this, ChangerAffichageValeur, ChangerAffichageValeurPourcent(), value, Traduction.rs_AffichageJauge);
                _report.UndoRedoManager.AjouterEtDo(changerAffichageValeurPourcent);
            }
        }
        /// <summary>
        /// Type d'affichage des valeurs du graphique
        /// </summary>
        public ObservableCollection<NommableValeurTraduisibleVM<EnumAffichageJauge>> AffichageValeurPourcent
        {
            get => _affichageValeurPourcent;
        }


        /// <summary>
        /// Commande pour afficher l'assistant de saisie pour le paramétrage de cet objet
        /// </summary>
        public ICommand AfficherOptionsCommand
        {
            // The DelegateCommand is created on first read and reused, so bindings always see the
            // same command instance.
            get => _configurerCommand ?? (_configurerCommand = new DelegateCommand(ObsoleteAfficherOptions));
        }
        private void ObsoleteAfficherOptions()
        {
            // The wait cursor is set before the options view model and window are built.
            WindowHelper.SetCursorWait();

            // The options view model shares the report's undo manager, so edits made in the window
            // are recorded on the same stack. It opens on the Graphique tab.
            ReportPropertiesVM configurerGraphiqueVM = new ReportPropertiesVM(_report, _report.UndoRedoManager)
            {
                OngletSelected = EnumOnglet.Graphique
            };
            _ = WindowManager.ShowWindow(new ReportOptionsWindow(configurerGraphiqueVM), configurerGraphiqueVM, true, true);
            // Rules are re-checked only after ShowWindow returns. The null-forgiving operator
            // means a null RegleVM throws here instead of being skipped.
            _report.RegleVM!.Verifier();
        }

        #endregion

        #region private

        #region Méthodes

        /// <summary>
        /// The first visible field is searched again for each field tested. Any field not equal to
        /// it passes, whether or not it is visible.
        /// </summary>
        private bool IsAutreQuePremierChampVisible(ChampReportVM champ)
        {
            return !champ.Equals(_report.ListeChampsCellules.FirstOrDefault(_ => _.IsChampVisible));
        }
        /// <summary>
        /// The undo callback of the confirmation path. Going through IsActiverJauge creates the
        /// JaugeDC when needed and raises both notifications before the required-fields rule is
        /// checked.
        /// </summary>
        private void ChangerActiverJauge(ProprieteJaugeVM _, bool value)
        {
            IsActiverJauge = value;
            _report.RegleChampsNecessaires!.Verifier();
        }
        /// <summary>
        /// The callback of the simple enable/disable path. It does the same work as
        /// ChangerActiverJauge: it sets the flag through IsActiverJauge, then re-checks the
        /// required fields.
        /// </summary>
        private void ChangerActiverJaugeAvecVerif(ProprieteJaugeVM _, bool value)
        {
            IsActiverJauge = value;
            _report.RegleChampsNecessaires!.Verifier();
        }
        /// <summary>
        /// Writes only the model flag. The matching notification is attached to the action in
        /// IsAutonomeUndoRedo.
        /// </summary>
        private void ChangerIsAutonome(ProprieteJaugeVM _, bool value)
        {
            ObjetBinded.IsGraphiqueAutonome = value;
        }
        /// <summary>
        /// Used by the standalone composite to apply the reset placement. It goes through the
        /// method that raises the selection and label notifications.
        /// </summary>
        private void ChangerPositionGraphe(ProprieteJaugeVM _, NommableValeurTraduisibleVM<EnumPositionGraphique>? value)
        {
            ChangerSelectedPositionGraphique(value);
        }
        /// <summary>
        /// Callback of IsAjusterTailleUndoRedo. It applies the flag through SetIsAjusterTaille, so
        /// the labels refresh as well.
        /// </summary>
        private void ChangerAdapterTaille(ProprieteJaugeVM _, bool value)
        {
            SetIsAjusterTaille(value);
        }
        /// <summary>
        /// Predicate for SelectedPositionTitreUndoRedo. It reads the stored title position for each
        /// item tested.
        /// </summary>
        private bool ComparerPositionItemTitreGraph(ItemListeVM<EnumPositionTitreGraphique> item)
        {
            return item.Item == GetPositionTitre();
        }
        private void ChangerPositionTitreGraphe(ProprieteJaugeVM _, EnumPositionTitreGraphique value)
        {
            SetPositionTitre(value);
        }
        /// <summary>
        /// Predicate for SelectedTypeJaugeUndoRedo. It matches gallery items on the stored gauge
        /// type.
        /// </summary>
        private bool ComparerPositionItemTypeJauge(ItemListeVM<EnumTypeJauge> item)
        {
            return item.Item == GetTypeJauge();
        }
        private void ChangerTypeJauge(ProprieteJaugeVM _, EnumTypeJauge value)
        {
            SetTypeJauge(value);
        }
        /// <summary>
        /// The height callback goes through SetHauteur, so the proportion lock also applies on undo
        /// and redo.
        /// </summary>
        private void ChangerHauteurGraphique(ProprieteJaugeVM _, int value)
        {
            SetHauteur(value);
        }
        private void ChangerLargeurGraphique(ProprieteJaugeVM _, int value)
        {
            SetLargeur(value);
        }
        /// <summary>
        /// Going through SetIsConserverProportion means every redo of a switch-on recomputes
        /// Proportion from the current width and height.
        /// </summary>
        private void ChangerConserverProportion(ProprieteJaugeVM _, bool value)
        {
            SetIsConserverProportion(value);
        }
        /// <summary>
        /// Compares against ObjetBinded.PositionGraphe directly, not through GetPositionGraphique,
        /// which reads the same field.
        /// </summary>
        private bool ComparerPositionItem(NommableValeurTraduisibleVM<EnumPositionGraphique> item)
        {
            return item.Valeur == ObjetBinded.PositionGraphe;
        }
        /// <summary>
        /// Callback of SelectedPositionGraphiqueUndoRedo. It shares the null-skipping behaviour of
        /// ChangerSelectedPositionGraphique.
        /// </summary>
        private void ChangerSelectedPositionGraphe(ProprieteJaugeVM _, NommableValeurTraduisibleVM<EnumPositionGraphique>? value)
        {
            ChangerSelectedPositionGraphique(value);
        }
        /// <summary>
        /// Sub-action callback of the standalone composite. It sets the fitting flag and refreshes
        /// both size labels.
        /// </summary>
        private void ChangerIsAjusterTaille(ProprieteJaugeVM _, bool value)
        {
            SetIsAjusterTaille(value);
        }
        /// <summary>
        /// Matches display-mode items by Valeur against the value stored in the model.
        /// </summary>
        private bool ComparerAffichageValeur(NommableValeurTraduisibleVM<EnumAffichageJauge> item)
        {
            return item.Valeur == GetAffichageValeur();
        }
        /// <summary>
        /// Callback of SelectedAffichageUndoRedo. A null item leaves the stored display mode as it
        /// is.
        /// </summary>
        private void ChangerAffichageValeur(ProprieteJaugeVM _, NommableValeurTraduisibleVM<EnumAffichageJauge>? value)
        {
            ChangerAffichageValeurPourcent(value);
        }
        #endregion

        #endregion
    }
}
