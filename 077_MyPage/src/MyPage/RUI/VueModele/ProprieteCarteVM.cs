/*
 * Backs the map settings of a report with bindable zoom and centring choices, and sends every zoom
 * or centring change through the undo/redo manager as a ChangerPropriete operation whose delegate
 * writes the bound object and raises the matching change notification. Centring choices come from
 * the report center's first row field, fetched off the UI thread through a memoised lookup. In
 * both lists the rs_Auto label stands for a null value on the bound object. The constructor
 * creates the memoiser and the centring list before it starts LoadCentrageValues, which relies on
 * both.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using System.Runtime.CompilerServices;
using System.Windows.Documents;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;
using VelmeRex.BI.Classe;
using MyCore.FW.Helper;
using MyBuilder.BI.BI.Classe;
using MyBuilder.RUI.VueModele;
using MyException.FW.Classe;
using MyException.FW.Interface;
using GalroVik.FW.Classe;
using GalroVik.FW.Helper;

namespace MyPage.RUI.VueModele
{
    public sealed class ProprieteCarteVM : VueModeleBase<ProprieteCarte>
    {
        private readonly ReportCenterVM reportCenterVM;

        private readonly UndoRedoManager undoRedoManager;



        /// <summary>
        /// Seven zoom choices, with null first as the automatic level; labels come from
        /// _LibelleZoom.
        /// </summary>
        private readonly MyObservableNommableValeurCollection<int?> zooms;
        public MyObservableNommableValeurCollection<int?> Zooms
        {
            get
            {
                return this.zooms;
            }
        }
        /// <summary>
        /// Gives the label for a zoom choice: null gives rs_Auto, and any number gives its text, so
        /// 150 gives "150".
        /// </summary>
        private string _LibelleZoom(int? valeur)
        {
            if (!valeur.HasValue)
            {
                return this.rs_Auto;
            }

            return valeur.ToString();
        }

        /// <summary>
        /// Finds the list entry that matches the stored zoom, or null when that zoom, such as 75,
        /// is not one of the seven choices.
        /// </summary>
        private NommableValeurVM<int?> _ZoomUndoRedo()
        {
            return this.Zooms.FirstOrDefault(_ => _.Valeur == base.ObjetBinded.Zoom);
        }

        /// <summary>
        /// Worked out once through the reflection helper and reused for every change notification
        /// on ZoomUndoRedo.
        /// </summary>
        static readonly string _ZoomUndoRedoMemberName = ReflexionHelper<ProprieteCarteVM>.GetNomMembreAvecAjout(_ => _.ZoomUndoRedo);

        /// <summary>
        /// The entry is dereferenced, so callers must pass a non-null choice.
        /// </summary>
        private void _AppliquerZoom(NommableValeurVM<int?> valeur)
        {
            base.ObjetBinded.Zoom = valeur.Valeur;
            this.OnPropertyChanged(_ZoomUndoRedoMemberName);
        }

        public NommableValeurVM<int?> ZoomUndoRedo
        {
            get
            {
                return this._ZoomUndoRedo();
            }
            set
            {
                // The old value is read before the change so that undo restores the previous list
                // entry, or the stored zoom itself when it is not in the list.
                var ancienZoom = base.ObjetBinded.Zoom;
                // A null value means the entry recorded as old was missing from the list, so the
                // captured raw zoom is written back instead; undoing a move away from 75 therefore
                // restores 75 rather than doing nothing.
                var changeProp = new ChangerPropriete<ProprieteCarteVM, NommableValeurVM<int?>>(this, (vm, v) =>
                {
                    if (v != null)
                    {
                        vm._AppliquerZoom(v);
                    }
                    else
                    {
                        vm.ObjetBinded.Zoom = ancienZoom;
                        vm.OnPropertyChanged(_ZoomUndoRedoMemberName);
                    }
                }, this._ZoomUndoRedo(), value, MyTranslation.FW.Traduction.rs_NiveauZoomParDefaut);
                undoRedoManager.AjouterEtDo(changeProp);
            }
        }



        private readonly MyObservableCollectionSimple<string> _listeValeursCentrage;
        public MyObservableCollectionSimple<string> ListeValeursCentrage
        {
            get
            {
                return this._listeValeursCentrage;
            }
        }

        /// <summary>
        /// Shows a null centring as rs_Auto, so the bound list always has an entry selected for it.
        /// </summary>
        private string _ValeurParDefautCentrage()
        {
            if (base.ObjetBinded.Centrage == null)
            {
                return this.rs_Auto;
            }

            return base.ObjetBinded.Centrage;
        }
        /// <summary>
        /// Maps the rs_Auto label back to null by exact ordinal match; any other string is stored
        /// as it is.
        /// </summary>
        private void _AppliquerCentrage(string valeur)
        {
            if (this.rs_Auto.Equals(valeur, StringComparison.Ordinal))
            {
                base.ObjetBinded.Centrage = null;
            }
            else
            {
                base.ObjetBinded.Centrage = valeur;
            }

            this.OnPropertyChanged(_ValeurParDefautCentrageUndoRedoMemberName);
        }

        static readonly string _ValeurParDefautCentrageUndoRedoMemberName = ReflexionHelper<ProprieteCarteVM>.GetNomMembreAvecAjout(_ => _.ValeurParDefautCentrageUndoRedo);

        public string ValeurParDefautCentrageUndoRedo
        {
            get
            {
                return this._ValeurParDefautCentrage();
            }
            set
            {
                // The old value is the displayed one, so undoing back to rs_Auto goes through
                // _AppliquerCentrage and stores null again.
                var op = new ChangerPropriete<ProprieteCarteVM, string>(this, (vm, v) => vm._AppliquerCentrage(v), _ValeurParDefautCentrage(), value, MyTranslation.FW.Traduction.rs_Centrage);
                this.undoRedoManager.AjouterEtDo(op);
            }
        }

        /// <summary>
        /// Rebuilds the choices, always starting with rs_Auto. Without a row field the list keeps
        /// only that entry. On a failed lookup the error is shown and no notification is raised. A
        /// stored centring that is not among the loaded values is cleared directly, without an undo
        /// entry.
        /// </summary>
        internal async void LoadCentrageValues()
        {
            _listeValeursCentrage.Clear();
            _listeValeursCentrage.Add(this.rs_Auto);

            if (this._champX() != null)
            {
                var retour = await this._memoiseurListeValeursCentrage(this._champX());
                if (!retour.IsOperationReussie)
                {
                    Prompt.ShowRetourAvecErreur((IRetourAvecErreur)retour);
                    return;
                }

                _listeValeursCentrage.AddRange(retour.Retour);
                if (base.ObjetBinded.Centrage != null && !this._listeValeursCentrage.Contains(base.ObjetBinded.Centrage, StringComparer.Ordinal))
                {
                    base.ObjetBinded.Centrage = null;
                }

                this.OnPropertyChanged(_ValeurParDefautCentrageUndoRedoMemberName);
            }
        }

        /// <summary>
        /// Built in the constructor around _ListeValeursCentrage, with reportCenterVM captured so
        /// callers pass only the field.
        /// </summary>
        private readonly Func<ChampReportVM, Task<RetourAvecErreur<List<string>>>> _memoiseurListeValeursCentrage;
        /// <summary>
        /// Reads the field's values on a worker thread. The first failing sub-result turns the
        /// whole result into a failure, so a single bad record leaves no values at all.
        /// </summary>
        private static async Task<RetourAvecErreur<List<string>>> _ListeValeursCentrage(ChampReportVM chp, ReportCenterVM reportCenterVM)
        {
            if (chp != null && reportCenterVM.IsTypeCarte)
            {
                var champReport = chp.ObjetBinded;
                var retour = await Task.Run(() => ListeValeursHelper.GetListeValeurs(reportCenterVM, champReport, false));
                if (!retour.IsOperationReussie)
                {
                    return retour.ToRetour<List<string>>();
                }

                var tbl = retour.Retour.ToList();

                if (tbl.Any(_ => !_.IsOperationReussie))
                {
                    return tbl.First(_ => !_.IsOperationReussie).ToRetour<List<string>>();
                }

                // Each successful sub-result gives one value, its record's first value as text
                // (null stays null).
                return tbl.Select(_ => _.Retour.GetValeur(0)?.ToString()).ToList();
            }

            // Success with an empty list covers a missing field and report centers that are not of
            // map type.
            return new RetourAvecErreur<List<string>>(new List<string>(), true, null, null, false, null);
        }

        private readonly string rs_Auto = $"[{MyTranslation.FW.Traduction.rs_Auto.ToLower()}]";
        internal ProprieteCarteVM(ReportCenterVM reportCenterVM, UndoRedoManager undoRedoManager)
            : base(((ReportCenter)reportCenterVM.ObjetBinded).ProprieteCarte)
        {
            this.reportCenterVM = reportCenterVM;
            this.undoRedoManager = undoRedoManager;

            // Null comes first so the automatic choice heads the list.
            var zooms = new List<int?>() { null, 1, 50, 100, 150, 200, 250 };
            this.zooms = new MyObservableNommableValeurCollection<int?>(zooms, this._LibelleZoom, null);



            // Must be set before LoadCentrageValues runs, because that call uses it at once.
            _memoiseurListeValeursCentrage = MemoiseurHelper.Memoiser<ChampReportVM, Task<RetourAvecErreur<List<string>>>>(_ => _ListeValeursCentrage(_, reportCenterVM));

            _listeValeursCentrage = new MyObservableCollectionSimple<string>();

            // Not awaited, so the constructor returns before the values arrive and the list fills
            // in later.
            this.LoadCentrageValues();

            this.PositionLegende = new PositionLegendeVM(base.ObjetBinded, undoRedoManager);
        }

        public PositionLegendeVM PositionLegende { get; set; }

        ChampReportVM _champX()
        {
            // The map's location field: its first row field.
            return this.reportCenterVM.ListeChampsLignes.FirstOrDefault();
        }
    }
}
