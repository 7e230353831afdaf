using MyKernel.RUI.VueModele;
using MyBuilder.BI.BI.Classe;
using MyKernel.RUI.UndoRedo;
using System.Windows.Input;
using MyTranslation.FW;
using System.Linq;
using MyCore.FW.Helper;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using GalroVik.RUI.VueModele;
using GalroVik.RUI.Helper;
using MyBuilder.Engine.MyEnum;
using GalroVik.RUI.Vue;
using MyKernel.RUI.VueModele.MyEnum;
using App.Views;

namespace MyBuilder.RUI.VueModele
{
    /// <summary>
    /// UI VueModele of the cross table.
    /// </summary>
    public sealed partial class TableauCroiseVM : VueModeleBase<ReportExecutableBase>
    {
        #region Fields

        /// <summary>
        /// Backreference on the <see cref="ReportVM"/>.
        /// </summary>
        private readonly ReportVM _reportVM;

        /// <summary>
        /// Reference on the <see cref="UndoRedoManager"/>.
        /// </summary>
        private readonly UndoRedoManager _undoRedoM;

        /// <summary>
        /// Names are taken from the property expressions once, so notifications stay in step if a
        /// property is renamed.
        /// </summary>
        private static readonly string IsTotalHautUndoRedoName = ReflexionHelper<TableauCroiseVM>.GetNomMembreAvecAjout(p => p.IsTotalHautUndoRedo);
        private static readonly string IsTotalBasUndoRedoName = ReflexionHelper<TableauCroiseVM>.GetNomMembreAvecAjout(p => p.IsTotalBasUndoRedo);
        private static readonly string IsTotalGaucheUndoRedoName = ReflexionHelper<TableauCroiseVM>.GetNomMembreAvecAjout(p => p.IsTotalGaucheUndoRedo);
        private static readonly string IsTotalDroiteUndoRedoName = ReflexionHelper<TableauCroiseVM>.GetNomMembreAvecAjout(p => p.IsTotalDroiteUndoRedo);
        private static readonly string IsSparklineLigneHautName = ReflexionHelper<TableauCroiseVM>.GetNomMembreAvecAjout(p => p.IsSparklineLigneHaut);
        private static readonly string IsSparklineLigneHautUndoRedoName = ReflexionHelper<TableauCroiseVM>.GetNomMembreAvecAjout(p => p.IsSparklineLigneHautUndoRedo);
        private static readonly string IsSparklineLigneBasName = ReflexionHelper<TableauCroiseVM>.GetNomMembreAvecAjout(p => p.IsSparklineLigneBas);
        private static readonly string IsSparklineLigneBasUndoRedoName = ReflexionHelper<TableauCroiseVM>.GetNomMembreAvecAjout(p => p.IsSparklineLigneBasUndoRedo);
        private static readonly string IsSparklineColonneGaucheName = ReflexionHelper<TableauCroiseVM>.GetNomMembreAvecAjout(p => p.IsSparklineColonneGauche);
        private static readonly string IsSparklineColonneGaucheUndoRedoName = ReflexionHelper<TableauCroiseVM>.GetNomMembreAvecAjout(p => p.IsSparklineColonneGaucheUndoRedo);
        private static readonly string IsSparklineColonneDroiteName = ReflexionHelper<TableauCroiseVM>.GetNomMembreAvecAjout(p => p.IsSparklineColonneDroite);
        private static readonly string IsSparklineColonneDroiteUndoRedoName = ReflexionHelper<TableauCroiseVM>.GetNomMembreAvecAjout(p => p.IsSparklineColonneDroiteUndoRedo);
        private static readonly string IsSparkLineColonneEnabledName = ReflexionHelper<TableauCroiseVM>.GetNomMembreAvecAjout(p => p.IsSparkLineColonneEnabled);
        private static readonly string IsSparkLineLigneEnabledName = ReflexionHelper<TableauCroiseVM>.GetNomMembreAvecAjout(p => p.IsSparkLineLigneEnabled);

        #endregion //Fields

        #region Constructor

        /// <summary>
        /// The base is bound to the report's own object, so this model and ReportVM edit the same
        /// report.
        /// </summary>
        internal TableauCroiseVM(ReportVM reportVM, UndoRedoManager undoRedoM) : base(reportVM.ObjetBinded)
        {
            _reportVM = reportVM;
            _undoRedoM = undoRedoM;
        }

        #endregion //Constructor

        #region Properties

        #region IsTotalHaut

        /// <summary>
        /// <b>True</b> if the total have to be on the top of the cross table (<see cref="EnumPositionElement.Tete"/>).<br/>
        /// <b>False</b> if the total is invisible (<see cref="EnumPositionElement.Aucun"/>) or at the bottom of the cross table (<see cref="EnumPositionElement.Pied"/>)<br/>
        /// <b>Null</b> if there are several totals
        /// </summary>
        private bool? GetIsTotalHaut()
        {
            // The position is checked before the count, so any totals kept while the row position
            // is not UnSeulZalralin still read as false. With UnSeulZalralin, 0 totals reads false, 1
            // reads true, and 2 or more read null. For example, UnSeulZalralin with 3 totals gives
            // null, which makes the public setter open the options window.
            if (ObjetBinded.ProprieteTableauCroise.ProprieteTotalEnLigne.PositionTotal != EnumPositionElement.Tete)
                return false;

            if (ObjetBinded.ProprieteTableauCroise.ProprieteTotalEnLigne.Totaux.Count == 0)
                return false;

            if (ObjetBinded.ProprieteTableauCroise.ProprieteTotalEnLigne.Totaux.Count == 1)
                return true;

            return null;
        }

        private void SetIsTotalHaut(bool? value)
        {
            if (value != null)
            {
                // Choosing top keeps every existing row total and only moves the position. A
                // default Sum total is added only when the list is empty, so the flag can read
                // true afterwards.
                if (value.Value) //<== Premier Cas
                {
                    if (!ObjetBinded.ProprieteTableauCroise.ProprieteTotalEnLigne.Totaux.Any())
                        ObjetBinded.ProprieteTableauCroise.ProprieteTotalEnLigne.Totaux.Add(new Total(ProprieteTotal.GetLibelle(EnumAgregation.Somme, false)));
                    ObjetBinded.ProprieteTableauCroise.ProprieteTotalEnLigne.PositionTotal = EnumPositionElement.Tete;
                }
                else //<== Deuxième et troisième cas, total invisible OU total en bas
                {
                    // Clearing removes every row total, not just the top one. Unchecking either
                    // top or bottom therefore hides row totals entirely.
                    ObjetBinded.ProprieteTableauCroise.ProprieteTotalEnLigne.Totaux.Clear();
                    ObjetBinded.ProprieteTableauCroise.ProprieteTotalEnLigne.PositionTotal = EnumPositionElement.Aucun;
                }
            }

            // A null value leaves the model untouched, but rules are still checked and both flags
            // still refresh, so a three-state control snaps back to the model's real state.
            _reportVM.RegleVM.Verifier();
            // Top and bottom share one PositionTotal and one list, so changing one can change the
            // other. Both must be raised.
            OnPropertyChanged(IsTotalHautUndoRedoName);
            OnPropertyChanged(IsTotalBasUndoRedoName);
        }

        /// <summary>
        ///  <b>True</b> if the total have to be on the top of the cross table (<see cref="EnumPositionElement.Tete"/>).<br/>
        ///  <b>False</b> if the total is invisible (<see cref="EnumPositionElement.Aucun"/>) or at the bottom of the cross table (<see cref="EnumPositionElement.Pied"/>) <br/>
        ///  If there are several totals, setting the value opens the line totals options.
        /// </summary>
        public bool? IsTotalHautUndoRedo
        {
            get => GetIsTotalHaut();
            set
            {
                // With several totals, a plain true/false cannot express the state. The options
                // window is shown instead, and no undo entry is recorded here.
                if (GetIsTotalHaut() == null)
                {
                    AfficherProprietesTotaux(true);
                }
                else
                {
                    // The old value is read before the command runs, so undo restores it. It is
                    // never null here, because null was handled above. The label follows the new
                    // value: true gives the header label, anything else gives the footer label.
                    var cmd = new ChangerPropriete<TableauCroiseVM, bool?>(this, (p, v) => p.SetIsTotalHaut(v), GetIsTotalHaut(), value,
                        value != null && value.Value ? Traduction.rs_TotalEnLigneEnTeteDeTableau : Traduction.rs_TotalEnLignePiedDeTableau, false);
                    // AjouterEtDo both records the command and applies it. Calling SetIsTotalHaut
                    // directly would bypass undo.
                    _undoRedoM.AjouterEtDo(cmd);
                }
            }
        }

        #endregion //IsTotalHaut

        #region IsTotalBas

        /// <summary>
        /// <b>True</b> if the total is at the bottom of the cross table (<see cref="EnumPositionElement.Pied"/>).<br/>
        /// <b>False</b> if the total is invisible (<see cref="EnumPositionElement.Aucun"/>) or at the top of the cross table (<see cref="EnumPositionElement.Tete"/>).<br/>
        /// <b>Null</b> if there are several totals
        /// </summary>
        private bool? GetIsTotalBas()
        {
            // Same rule as the top flag, but against ChaqueZalralin. For example, ChaqueZalralin with 1
            // total reads true here and false for the top flag.
            if (ObjetBinded.ProprieteTableauCroise.ProprieteTotalEnLigne.PositionTotal != EnumPositionElement.Pied)
                return false;

            if (ObjetBinded.ProprieteTableauCroise.ProprieteTotalEnLigne.Totaux.Count == 0)
                return false;

            if (ObjetBinded.ProprieteTableauCroise.ProprieteTotalEnLigne.Totaux.Count == 1)
                return true;

            return null;
        }

        private void SetIsTotalBas(bool? value)
        {
            if (value != null)
            {
                // The row list is only filled when empty, so existing totals are moved to the
                // bottom, not replaced.
                if (value.Value) //<== Premier Cas
                {
                    if (!ObjetBinded.ProprieteTableauCroise.ProprieteTotalEnLigne.Totaux.Any())
                        ObjetBinded.ProprieteTableauCroise.ProprieteTotalEnLigne.Totaux.Add(new Total(ProprieteTotal.GetLibelle(EnumAgregation.Somme, false)));
                    ObjetBinded.ProprieteTableauCroise.ProprieteTotalEnLigne.PositionTotal = EnumPositionElement.Pied;
                }
                else //<== Deuxième et troisième cas, total invisible OU total en haut
                {
                    // Clears all row totals and hides them, which also turns the top flag off.
                    ObjetBinded.ProprieteTableauCroise.ProprieteTotalEnLigne.Totaux.Clear();
                    ObjetBinded.ProprieteTableauCroise.ProprieteTotalEnLigne.PositionTotal = EnumPositionElement.Aucun;
                }
            }
            // Same null path as the top setter: no model change, but rules are rechecked and the
            // UI refreshes.
            _reportVM.RegleVM.Verifier();
            OnPropertyChanged(IsTotalBasUndoRedoName);
            OnPropertyChanged(IsTotalHautUndoRedoName);
        }

        /// <summary>
        ///  <b>True</b> if the total have to be on the bottom of the cross table (<see cref="EnumPositionElement.Pied"/>).<br/>
        ///  <b>False</b> if the total is invisible (<see cref="EnumPositionElement.Aucun"/>) or at the top of the cross table (<see cref="EnumPositionElement.Tete"/>) <br/>
        ///  If there are several totals, setting the value opens the line totals options.
        /// </summary>
        public bool? IsTotalBasUndoRedo
        {
            get => GetIsTotalBas();
            set
            {
                // Several row totals route to the options window on the row totals tab.
                if (GetIsTotalBas() == null)
                {
                    AfficherProprietesTotaux(true);
                }
                else
                {
                    // The undo label is the footer label for true and the header label otherwise,
                    // mirroring the top setter.
                    var cmd = new ChangerPropriete<TableauCroiseVM, bool?>(this, (p, v) => p.SetIsTotalBas(v), GetIsTotalBas(), value,
                        value != null && value.Value ? Traduction.rs_TotalEnLignePiedDeTableau : Traduction.rs_TotalEnLigneEnTeteDeTableau, false);
                    _undoRedoM.AjouterEtDo(cmd);
                }
            }
        }

        /// <summary>
        /// Update IHM if a property change somewhere in the code
        /// </summary>
        internal void NotifyTotalHautBasChanged()
        {
            // Use this after the row totals are changed outside these setters, since bindings only
            // see the UndoRedo properties.
            OnPropertyChanged(IsTotalHautUndoRedoName);
            OnPropertyChanged(IsTotalBasUndoRedoName);
        }

        #endregion //IsTotalBas

        #region IsTotalGauche

        /// <summary>
        /// <b>True</b> if the total have to be on the left of the cross table (<see cref="EnumPositionElement.Tete"/>).<br/>
        /// <b>False</b> if the total is invisible (<see cref="EnumPositionElement.Aucun"/>) or at the right of the cross table (<see cref="EnumPositionElement.Pied"/>).<br/>
        /// <b>Null</b> if there are several totals
        /// </summary>
        /// <returns></returns>
        private bool? GetIsTotalGauche()
        {
            // Column totals follow the same rule as row totals, reading ProprieteTotalEnColonne.
            // Left maps to UnSeulZalralin.
            if (ObjetBinded.ProprieteTableauCroise.ProprieteTotalEnColonne.PositionTotal != EnumPositionElement.Tete)
                return false;

            if (ObjetBinded.ProprieteTableauCroise.ProprieteTotalEnColonne.Totaux.Count == 0)
                return false;

            if (ObjetBinded.ProprieteTableauCroise.ProprieteTotalEnColonne.Totaux.Count == 1)
                return true;

            return null;
        }

        private void SetIsTotalGauche(bool? value)
        {
            if (value != null)
            {
                if (value.Value) //<== Premier Cas
                {
                    // The default Sum total is only added when the column list is empty. Existing
                    // column totals are kept and moved.
                    if (!ObjetBinded.ProprieteTableauCroise.ProprieteTotalEnColonne.Totaux.Any())
                        ObjetBinded.ProprieteTableauCroise.ProprieteTotalEnColonne.Totaux.Add(new Total(ProprieteTotal.GetLibelle(EnumAgregation.Somme, false)));
                    ObjetBinded.ProprieteTableauCroise.ProprieteTotalEnColonne.PositionTotal = EnumPositionElement.Tete;
                }
                else //<== Deuxième et troisième cas, total invisible OU total à droite
                {
                    // Clearing empties every column total, so the right flag also becomes false.
                    ObjetBinded.ProprieteTableauCroise.ProprieteTotalEnColonne.Totaux.Clear();
                    ObjetBinded.ProprieteTableauCroise.ProprieteTotalEnColonne.PositionTotal = EnumPositionElement.Aucun;
                }
            }
            _reportVM.RegleVM.Verifier();
            // Left and right share the column position and list, so both are raised.
            OnPropertyChanged(IsTotalGaucheUndoRedoName);
            OnPropertyChanged(IsTotalDroiteUndoRedoName);
        }

        /// <summary>
        ///  <b>True</b> if the total have to be on the left of the cross table (<see cref="EnumPositionElement.Tete"/>).<br/>
        ///  <b>False</b> if the total is invisible (<see cref="EnumPositionElement.Aucun"/>) or at the right of the cross table (<see cref="EnumPositionElement.Pied"/>) <br/>
        ///  If there are several totals, setting the value opens the column totals options.
        /// </summary>
        public bool? IsTotalGaucheUndoRedo
        {
            get => GetIsTotalGauche();
            set
            {
                // Several column totals open the options window on the column tab (false).
                if (GetIsTotalGauche() == null)
                {
                    AfficherProprietesTotaux(false);
                }
                else
                {
                    var cmd = new ChangerPropriete<TableauCroiseVM, bool?>(this, (p, v) => p.SetIsTotalGauche(v), GetIsTotalGauche(), value,
                        value != null && value.Value ? Traduction.rs_TotalEnColonneAGaucheDuTableau : Traduction.rs_TotalEnColonneADroiteDuTableau, false);
                    _undoRedoM.AjouterEtDo(cmd);
                }
            }
        }

        /// <summary>
        /// <b>True</b> if the total have to be on the right of the cross table (<see cref="EnumPositionElement.Pied"/>).<br/>
        /// <b>False</b> if the total is invisible (<see cref="EnumPositionElement.Aucun"/>) or at the left of the cross table (<see cref="EnumPositionElement.Tete"/>).<br/>
        /// <b>Null</b> if there are several totals
        /// </summary>
        /// <returns></returns>
        private bool? GetIsTotalDroite()
        {
            // Right maps to ChaqueZalralin. With 2 or more column totals the result is null, whatever
            // the side.
            if (ObjetBinded.ProprieteTableauCroise.ProprieteTotalEnColonne.PositionTotal != EnumPositionElement.Pied)
                return false;

            if (ObjetBinded.ProprieteTableauCroise.ProprieteTotalEnColonne.Totaux.Count == 0)
                return false;

            if (ObjetBinded.ProprieteTableauCroise.ProprieteTotalEnColonne.Totaux.Count == 1)
                return true;

            return null;
        }

        private void SetIsTotalDroite(bool? value)
        {
            if (value != null)
            {
                if (value.Value) //<== Premier Cas
                {
                    // The column list is only filled when empty, so existing totals are moved to
                    // the right, not replaced.
                    if (!ObjetBinded.ProprieteTableauCroise.ProprieteTotalEnColonne.Totaux.Any())
                        ObjetBinded.ProprieteTableauCroise.ProprieteTotalEnColonne.Totaux.Add(new Total(ProprieteTotal.GetLibelle(EnumAgregation.Somme, false)));
                    ObjetBinded.ProprieteTableauCroise.ProprieteTotalEnColonne.PositionTotal = EnumPositionElement.Pied;
                }
                else //<== Deuxième et troisième cas, total invisible OU total à gauche
                {
                    // Unchecking right clears every column total and hides them.
                    ObjetBinded.ProprieteTableauCroise.ProprieteTotalEnColonne.Totaux.Clear();
                    ObjetBinded.ProprieteTableauCroise.ProprieteTotalEnColonne.PositionTotal = EnumPositionElement.Aucun;
                }
            }
            _reportVM.RegleVM.Verifier();
            OnPropertyChanged(IsTotalDroiteUndoRedoName);
            OnPropertyChanged(IsTotalGaucheUndoRedoName);
        }

        /// <summary>
        ///  <b>True</b> if the total have to be on the right of the cross table (<see cref="EnumPositionElement.Pied"/>).<br/>
        ///  <b>False</b> if the total is invisible (<see cref="EnumPositionElement.Aucun"/>) or at the left of the cross table (<see cref="EnumPositionElement.Tete"/>) <br/>
        ///  If there are several totals, setting the value opens the column totals options.
        /// </summary>
        public bool? IsTotalDroiteUndoRedo
        {
            get => GetIsTotalDroite();
            set
            {
                // Several column totals route to the options window instead of creating an undo
                // entry.
                if (GetIsTotalDroite() == null)
                {
                    AfficherProprietesTotaux(false);
                }
                else
                {
                    var cmd = new ChangerPropriete<TableauCroiseVM, bool?>(this, (p, v) => p.SetIsTotalDroite(v), GetIsTotalDroite(), value,
                        value != null && value.Value ? Traduction.rs_TotalEnColonneADroiteDuTableau : Traduction.rs_TotalEnColonneAGaucheDuTableau, false);
                    _undoRedoM.AjouterEtDo(cmd);
                }
            }
        }

        /// <summary>
        /// Met à jour l'IHM
        /// </summary>
        internal void NotifyTotalGaucheDroiteChanged()
        {
            // Use this after column totals are changed outside these setters.
            OnPropertyChanged(IsTotalGaucheUndoRedoName);
            OnPropertyChanged(IsTotalDroiteUndoRedoName);
        }

        #endregion //IsTotalGauche

        #region ProprietesTotaux

        /// <summary>
        /// Opens the report options on the line totals tab (<b>true</b>) or on the column totals tab (<b>false</b>).
        /// </summary>
        private void AfficherProprietesTotaux(bool isTotalEnLigne)
        {
            // Both refresh methods run after ShowWindow returns, so all four total flags and the
            // rules reflect whatever the options window left, whichever tab was opened.
            WindowHelper.SetCursorWait();
            ReportPropertiesVM mainVM = new ReportPropertiesVM(_reportVM, _undoRedoM);
            // The tab chosen depends only on the axis: true selects the row totals tab, false
            // selects the column totals tab.
            mainVM.OngletSelected = isTotalEnLigne ? EnumOnglet.OnglSansSousTotalATous : EnumOnglet.OnglSansSousTotalATA;
            WindowManager.ShowWindow(new ReportOptionsWindow(mainVM), mainVM, true, true);

            _reportVM.RegleVM.Verifier();

            NotifyTotalGaucheDroiteChanged();
            NotifyTotalHautBasChanged();
        }

        #endregion //ProprietesTotaux

        #region IsSparklineLigneHaut

        /// <summary>
        /// True if sparkLine is at the top of the crossTable
        /// </summary>
        public bool IsSparklineLigneHaut
        {
            get
            {
                // Top and bottom row sparklines share one SparklineLigne value, so at most one of
                // them can be true.
                return ObjetBinded.ProprieteTableauCroise.SparklineLigne == EnumPositionElement.Tete;
            }
            set
            {
                // False always writes Invisible, even when the current position is the other side.
                // Setting top to false while bottom is on therefore also turns bottom off.
                ObjetBinded.ProprieteTableauCroise.SparklineLigne = value ? EnumPositionElement.Tete : EnumPositionElement.Aucun;
                // One enum value drives four flags and the enabled states, so everything is
                // refreshed.
                NotifySparklineChanged();
            }
        }

        /// <summary>
        /// This is the bound version. It goes through the undo manager, while IsSparklineLigneHaut
        /// writes the model directly and is what the command replays.
        /// </summary>
        public bool IsSparklineLigneHautUndoRedo
        {
            get
            {
                return IsSparklineLigneHaut;
            }
            set
            {
                // The old value is read before the change so undo can restore it. The label
                // depends on whether sparklines are being added or removed.
                var cmd = new ChangerPropriete<TableauCroiseVM, bool>(this, SetSparklineLigneHaut, IsSparklineLigneHaut, value,
                    value ? Traduction.rs_AjoutSparklinesEnHaut : Traduction.rs_RetraitSparklinesEnHaut, false);
                _undoRedoM.AjouterEtDo(cmd);
            }
        }

        #endregion IsSparklineLigneHaut

        #region IsSparklineLigneBas

        /// <summary>
        /// True if sparkLine is at the bottom of the crossTable
        /// </summary>
        public bool IsSparklineLigneBas
        {
            get
            {
                // Bottom maps to ChaqueZalralin on the same SparklineLigne value as top.
                return ObjetBinded.ProprieteTableauCroise.SparklineLigne == EnumPositionElement.Pied;
            }
            set
            {
                // True replaces a top sparkline. False hides row sparklines whatever their side.
                ObjetBinded.ProprieteTableauCroise.SparklineLigne = value ? EnumPositionElement.Pied : EnumPositionElement.Aucun;
                NotifySparklineChanged();
            }
        }

        public bool IsSparklineLigneBasUndoRedo
        {
            get
            {
                return IsSparklineLigneBas;
            }
            set
            {
                // Recorded through the undo manager. The command replays the direct setter.
                var cmd = new ChangerPropriete<TableauCroiseVM, bool>(this, SetSparklineLigneBas, IsSparklineLigneBas, value,
                    value ? Traduction.rs_AjoutSparklinesEnBas : Traduction.rs_RetraitSparklinesEnBas, false);
                _undoRedoM.AjouterEtDo(cmd);
            }
        }

        #endregion IsSparklineLigneBas

        #region IsSparklineColonneGauche

        /// <summary>
        /// True if sparkLine is at the left of the crossTable
        /// </summary>
        public bool IsSparklineColonneGauche
        {
            get
            {
                // Left and right column sparklines share SparklineColonne, so they are mutually
                // exclusive.
                return ObjetBinded.ProprieteTableauCroise.SparklineColonne == EnumPositionElement.Tete;
            }
            set
            {
                // False writes Invisible even if the sparkline was on the right, turning that off
                // too.
                ObjetBinded.ProprieteTableauCroise.SparklineColonne = value ? EnumPositionElement.Tete : EnumPositionElement.Aucun;
                NotifySparklineChanged();
            }
        }

        public bool IsSparklineColonneGaucheUndoRedo
        {
            get
            {
                return IsSparklineColonneGauche;
            }
            set
            {
                // The command captures the current left state as the undo value.
                var cmd = new ChangerPropriete<TableauCroiseVM, bool>(this, SetSparklineColonneGauche, IsSparklineColonneGauche, value,
                    value ? Traduction.rs_AjoutSparklinesAGauche : Traduction.rs_RetraitSparklinesAGauche, false);
                _undoRedoM.AjouterEtDo(cmd);
            }
        }

        #endregion IsSparklineColonneGauche

        #region IsSparklineColonneDroite

        /// <summary>
        /// True if sparkLine is at the right of the crossTable
        /// </summary>
        public bool IsSparklineColonneDroite
        {
            get
            {
                return ObjetBinded.ProprieteTableauCroise.SparklineColonne == EnumPositionElement.Pied;
            }
            set
            {
                // True replaces a left sparkline. False hides column sparklines on either side.
                ObjetBinded.ProprieteTableauCroise.SparklineColonne = value ? EnumPositionElement.Pied : EnumPositionElement.Aucun;
                NotifySparklineChanged();
            }
        }

        public bool IsSparklineColonneDroiteUndoRedo
        {
            get
            {
                return IsSparklineColonneDroite;
            }
            set
            {
                // The command captures the current right state as the undo value.
                var cmd = new ChangerPropriete<TableauCroiseVM, bool>(this, SetSparklineColonneDroite, IsSparklineColonneDroite, value,
                    value ? Traduction.rs_AjoutSparklinesADroite : Traduction.rs_RetraitSparklinesADroite, false);
                _undoRedoM.AjouterEtDo(cmd);
            }
        }

        #endregion IsSparklineColonneDroite

        #region IsSparkLineColonneEnabled

        public bool IsSparkLineColonneEnabled
        {
            get
            {
                // This is read only. It is refreshed through NotifySparklineChanged, so callers
                // that change the column fields or the general properties need to raise that too.
                return !_reportVM.ProprieteGenerale.GetIsTcd() && ObjetBinded.ChampColonnes.HasActif();
            }
        }
        #endregion

        #region IsSparkLineLigneEnabled

        public bool IsSparkLineLigneEnabled
        {
            get
            {
                // The row counterpart depends on the row fields having an active entry and on the
                // same general property check.
                return !_reportVM.ProprieteGenerale.GetIsTcd() && ObjetBinded.ChampLignes.HasActif();
            }
        }

        #endregion IsSparkLineLigneEnabled

        /// <summary>
        /// Update IHM if a property change somewhere in the code
        /// </summary>
        internal void NotifySparklineChanged()
        {
            // Raised first so controls are re-enabled or disabled before their checked state is
            // refreshed.
            OnPropertyChanged(IsSparkLineColonneEnabledName);
            OnPropertyChanged(IsSparkLineLigneEnabledName);

            OnPropertyChanged(IsSparklineColonneDroiteName);
            OnPropertyChanged(IsSparklineColonneDroiteUndoRedoName);

            OnPropertyChanged(IsSparklineColonneGaucheName);
            OnPropertyChanged(IsSparklineColonneGaucheUndoRedoName);

            OnPropertyChanged(IsSparklineLigneBasName);
            OnPropertyChanged(IsSparklineLigneBasUndoRedoName);

            OnPropertyChanged(IsSparklineLigneHautName);
            OnPropertyChanged(IsSparklineLigneHautUndoRedoName);
        }

        #endregion

        #region Commands

        #region IntervertirDimensionCommand

        private ICommand _intervertirDimensionCommand;
        /// <summary>
        /// Command of the rotate button.
        /// </summary>
        public ICommand IntervertirDimensionCommand
        {
            get
            {
                // The command is created once on first access and then reused, so bindings keep
                // one instance.
                return _intervertirDimensionCommand ?? (_intervertirDimensionCommand = new DelegateCommand(ExecuteIntervertirDimension, CanExecuteIntervertirDimension));
            }
        }

        private void ExecuteIntervertirDimension()
        {
            // The swap goes through the undo manager so the rotation can be undone as one step.
            var cmd = new SwapDimensionsUndoAction(_reportVM);
            _undoRedoM.AjouterEtDo(cmd);
        }

        /// <summary>
        /// The vm parameter only matches the ChangerPropriete delegate shape. The value is always
        /// applied to this instance.
        /// </summary>
        private void SetSparklineLigneHaut(TableauCroiseVM vm, bool value)
        {
            IsSparklineLigneHaut = value;
        }

        private void SetSparklineLigneBas(TableauCroiseVM vm, bool value)
        {
            IsSparklineLigneBas = value;
        }

        private void SetSparklineColonneGauche(TableauCroiseVM vm, bool value)
        {
            IsSparklineColonneGauche = value;
        }

        private void SetSparklineColonneDroite(TableauCroiseVM vm, bool value)
        {
            IsSparklineColonneDroite = value;
        }

        private bool CanExecuteIntervertirDimension()
        {
            // Swapping is allowed as soon as either axis has at least one field. A table with no
            // fields on either axis disables the button.
            return _reportVM.ListeChampsColonnes.Any() || _reportVM.ListeChampsLignes.Any();
        }
        #endregion //

        #endregion //Commands

    }
}
