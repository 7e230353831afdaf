using System.Drawing;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Charts;
using GalroVik.FW.Classe;
using MyException.FW.Classe;
using MyTableur.FW.FW.Classe;
using MyTableur.FW.FW.Helper;
using MyTableur.FW.FW.Interface;
using MyTableur.FW.FW.MyEnum;
using MyTableur.FW.FW.Struct;

namespace IxteTroExpressDS.FW.FW.Classe
{
    /// <summary>
    /// The members of TableurBase that the in-memory engine answers without a window: it shows nothing, has no
    /// selection, no active cell and no slicer, and stores its number formats in the international form.
    /// </summary>
    public sealed partial class TableurDEDS
    {
        /// <summary>
        /// Registers the engine with the factory; when it is not the default one, it still makes its own blank workbooks.
        /// </summary>
        public static void Initialiser(bool isParDefaut)
        {
            Initialiser(isParDefaut, EnumTableur.DevExpress_Spreadsheet);
        }

        #region Fenêtre

        public override void AfficherTableur()
        {
        }

        public override void RestaurerTableurSiMinimized()
        {
        }

        public override void SetFocus()
        {
        }

        public override void SetMaximized()
        {
        }

        public override void SetZoom(int zoom)
        {
        }

        public override Point GetPointCentralDuTableur()
        {
            return Point.Empty;
        }

        public override string GetLibelleTableur()
        {
            return "Spreadsheet";
        }

        /// <summary>
        /// The engine has no version number of its own.
        /// </summary>
        public override double GetVersionTableur()
        {
            return 0;
        }

        #endregion

        #region Sélection

        public override IMyRange GetCelluleActiveBasique()
        {
            return null;
        }

        public override IMyRange GetRangeSelectionBasique()
        {
            return null;
        }

        public override List<IMyRange> GetRangeSelectionAvanced()
        {
            return new List<IMyRange>();
        }

        public override FeuillePlage GetSelectionActiveBasique()
        {
            return default;
        }

        public override List<FeuillePlage> GetSelectionActiveAvanced()
        {
            return new List<FeuillePlage>();
        }

        public override bool IsGraphiqueSelected()
        {
            return false;
        }

        public override string? GetIdentifiantGraphiqueSelected()
        {
            return null;
        }

        #endregion

        #region Classeur

        public override IEnumerable<string> CheminsClasseurs
        {
            get { yield return CheminClasseur; }
        }

        /// <summary>
        /// Loads the other document into this workbook in place of the current one.
        /// </summary>
        public override void ChangerFichier(string chemin)
        {
            _workbook.LoadDocument(chemin);
        }

        public override void Fermer(bool isSauvegarder)
        {
            if (isSauvegarder)
                Enregistrer();
        }

        /// <summary>
        /// The workbook's defined names: those of the workbook, then those of each sheet.
        /// </summary>
        public override IEnumerable<Zone> GetZones()
        {
            foreach (DefinedName name in _workbook.DefinedNames)
                yield return new Zone(name.Name, false, string.Empty, name.RefersTo, name.Comment);
            foreach (Worksheet worksheet in _workbook.Worksheets)
                foreach (DefinedName name in worksheet.DefinedNames)
                    yield return new Zone(name.Name, true, worksheet.Name, name.RefersTo, name.Comment);
        }

        /// <summary>
        /// Rewrites every stored configuration as custom document properties named after the configuration's index
        /// and, for a text longer than 255 characters, its chunk: Config{index}_{chunk}.
        /// </summary>
        public override RetourAvecErreur SetConfigurations(List<string> configurations)
        {
            try
            {
                DocumentCustomProperties proprietes = _workbook.DocumentProperties.Custom;
                foreach (string nom in proprietes.Names.ToList())
                    if (nom.StartsWith(PrefixeConfiguration, StringComparison.OrdinalIgnoreCase))
                        proprietes.Remove(nom);

                for (int i = 0; i < configurations.Count; i++)
                {
                    List<string> morceaux = MyCore.FW.Helper.StringHelper.DecouperString(configurations[i], 255).ToList();
                    for (int c = 0; c < morceaux.Count; c++)
                        proprietes[PrefixeConfiguration + i + "_" + c] = morceaux[c];
                }

                return RetourAvecErreur.OperationReussie;
            }
            catch (Exception e)
            {
                return new RetourAvecErreur(e);
            }
        }

        /// <summary>
        /// Masks are kept in the international form: both translations return the mask as it is.
        /// </summary>
        protected override RetourAvecErreur<string> InterneTraduireDeMasqueInternationalALocal(string masqueInternational)
        {
            return masqueInternational;
        }

        protected override RetourAvecErreur<string> InterneTraduireDeMasqueLocalAInternationnal(string masqueLocal)
        {
            return masqueLocal;
        }

        /// <summary>
        /// A picture of a range needs a renderer, which this engine does not have.
        /// </summary>
        public override RetourAvecErreurDisposable<FichierTemporaire> ExporterLaRange(IMyRange range)
        {
            return new RetourAvecErreurDisposable<FichierTemporaire>(new NotSupportedException(nameof(ExporterLaRange)), false);
        }

        public override RetourAvecErreurDisposable<FichierTemporaire> ExporterLeGraphique(IMyGraphe graph)
        {
            return new RetourAvecErreurDisposable<FichierTemporaire>(new NotSupportedException(nameof(ExporterLeGraphique)), false);
        }

        #endregion

        #region Graphiques

        public override IEnumerable<IMyGraphe> GetGraphiques(string identifiant)
        {
            foreach (Worksheet worksheet in _workbook.Worksheets)
                foreach (Chart chart in worksheet.Charts.Where(x => x.Name == identifiant))
                    yield return new ChartGraph(chart);
        }

        /// <summary>
        /// The first comment cell that the report reader finds in the chart's range.
        /// </summary>
        public override IMyRange? GetReportFromGraphique(IMyGraphe graph, ICommentaireReader commentaireReader)
        {
            Chart chart = ((ChartGraph)graph)?.GetChartDevEx();
            if (chart == null)
                return null;
            IMyRange range = RangeRegistry.WorkbookMyRange(chart.TopLeftCell, chart);
            return GetCelluleCommentaire(range, commentaireReader, new CancellationTokenSource()).FirstOrDefault();
        }

        public override void RedimensionnerGraphique(IMyGraphe graph, double width, double height)
        {
            Chart chart = ((ChartGraph)graph)?.GetChartDevEx();
            if (chart == null)
                return;
            chart.Width = (float)width;
            chart.Height = (float)height;
        }

        public override void RecupererDimensionGraphique(IMyGraphe graph, out double width, out double height)
        {
            Chart chart = ((ChartGraph)graph)?.GetChartDevEx();
            width = chart?.Width ?? 0;
            height = chart?.Height ?? 0;
        }

        #endregion

        #region TCD

        public override void SupprimerTcd(string identifiantTcd, string zoneSource)
        {
            foreach (Worksheet worksheet in _workbook.Worksheets)
            {
                PivotTable pivotTable = worksheet.PivotTables.FirstOrDefault(x => x.Name == identifiantTcd);
                if (pivotTable != null)
                    worksheet.PivotTables.Remove(pivotTable);
            }
        }

        /// <summary>
        /// The engine holds no slicer.
        /// </summary>
        public override IMyRange SupprimerSlicers(string identifiantSlicer)
        {
            return null;
        }

        #endregion
    }
}
