/*
 * Wraps a DevExpress Spreadsheet `Workbook` behind the `TableurBase` API. It opens workbooks from
 * a file, a stream, a blank document or a CSV path. It then reads and writes cells, defined names
 * and sheets, builds conditional formats (alerts), sparklines, charts and gauges, refreshes pivot
 * caches and saves in several formats. `Initialiser` registers factory delegates with
 * `FabriqueTableur`; they call the static `SeConnecter` overloads, which wrap the private
 * constructors and turn exceptions into `RetourAvecErreurDisposable` results. Every load path
 * fills `_workbook` first, then runs `GestionFigage` and `FaireUnCalculComplet` in that order. The
 * instance owns `_workbook` and the optional temporary copy, both released in `InterneDispose`,
 * while `_isR1C1ReferenceStyle` carries the reference style from `Figer` to `Defiger`.
 */
using System.Drawing;
using DevExpress.Drawing;
using DevExpress.Drawing.Internal;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Charts;
using DevExpress.Spreadsheet.Drawings;
using DevExpress.Spreadsheet.Formulas;
using DevExpress.XtraSpreadsheet.Export;
using MyCore.FW.Helper;
using MyException.FW.Classe;
using MyException.FW.Helper;
using MyFile.Data.Helper;
using GalroVik.FW.Classe;
using GalroVik.FW.Diagnostics;
using GalroVik.FW.Helper;
using GalroVik.FW.MyEnum;
using MyTableur.FW.FW.Classe;
using MyTableur.FW.FW.Helper;
using MyTableur.FW.FW.Interface;
using MyTableur.FW.FW.MyEnum;
using MyTableur.FW.FW.Struct;
using MyTranslation.FW;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;

namespace IxteTroExpressDS.FW.FW.Classe
{
    /// <summary>
    ///     Mise en oeuvre des fonctionnalités du tableur de DevExpress.
    /// </summary>
    public sealed partial class TableurDEDS : TableurBase
    {
        // rapport entre la taille en pixels et la taille des objets graphiques
        private const float RatioTaillePixel = 4.1666665f;

        /// <summary>
        /// Excel number-format code put on the thermometer value axis and on its data label when
        /// the gauge shows a percentage.
        /// </summary>
        private const string FormatPourcentage = "0%";
        /// <summary>
        /// .NET numeric format string for gauge labels in percentage mode: the value is multiplied
        /// by 100 and shown with no decimals, so 0.456 becomes 46 followed by the culture's percent
        /// sign.
        /// </summary>
        private const string FormatLibellePourcentage = "P0";
        /// <summary>
        /// .NET numeric format string for gauge labels in value mode: no decimals and the culture's
        /// group separator, so 12345.6 becomes "12,346" under an English culture.
        /// </summary>
        private const string FormatLibelleValeur = "N0";
        /// <summary>
        /// Joins the formatted parts of a multi-dimension category in autonomous charts, so the
        /// parts "2023" and "T1" give the single argument "2023 - T1".
        /// </summary>
        private const string SeparateurCategorie = " - ";
        /// <summary>
        /// Single space used as the only category argument when a range-based series has no X
        /// range, so the chart still receives an arguments array.
        /// </summary>
        private const string ArgumentParDefaut = " ";
        /// <summary>
        /// Prefix of the document custom properties that hold configurations; it is six characters
        /// long, which matches the `Substring(6)` calls that strip it in `GetNomsConfigurations`
        /// and `GetConfigurations`.
        /// </summary>
        private const string PrefixeConfiguration = "Config";

        // l'objet DEVEXPRESS hébergé par l'objet
        private readonly Workbook _workbook;

        //chemin du fichier temporaire du fichier s'il existe
        private readonly FichierTemporaire _fichierTemporaire;

        //nom du stream si c'est un fichier stream
        private readonly string _nomStream;

        //enregistrer le style de référence des cellules
        private bool _isR1C1ReferenceStyle;

        /// <summary>
        /// Static and shared by every instance; it is set only by `Initialiser`. The blank-document
        /// constructor reads it to decide whether to build an empty workbook directly or to borrow
        /// one produced by another engine.
        /// </summary>
        private static MyTableur.FW.FW.MyEnum.EnumTableur _tableurAlternatif;

        #region Constructeur

        /// <summary>
        /// Creates an empty `Workbook` and nothing else: no freezing and no calculation. The file
        /// constructor chains to it through `this()`, and `AbrirClasseurCsv` uses it before calling
        /// `InterneNouveauClasseurCsv`, which applies those steps itself.
        /// </summary>
        private TableurDEDS()
        {
            // création d'un nouvel objet Workbook sans feuille active
            _workbook = new Workbook();
        }

        /// <summary>
        /// Opens a workbook from a path. With a token the async load is awaited through `Wait`, so
        /// a cancellation reaches the caller wrapped in an `AggregateException`; the cancellable
        /// `SeConnecter` overload unwraps it.
        /// </summary>
        public TableurDEDS(string cheminClasseur, bool isCalculerFormules, EnumFiger figer,
            CancellationToken? cancellationToken = null)
            : this()
        {
            // The open is written to the journal only when the file-cache diagnostic flag is on.
            if (Diagnostics.IsLogCacheFichier) Journal.EcrireJournal("Ouverture tableur : " + cheminClasseur);

            try
            {
                // Chooses between the cancellable asynchronous load and the plain synchronous
                // load; both read the same path.
                if (cancellationToken != null)
                    _workbook.LoadDocumentAsync(cheminClasseur, (CancellationToken)cancellationToken).Wait();
                else
                    _workbook.LoadDocument(cheminClasseur);
            }
            //cas où il peut y avoir un lock de fichier 
            catch (IOException e)
            {
                // The `IOException` is logged before the fallback, so the journal keeps the first
                // failure even when the copy then loads.
                Journal.EcrireException(e);
                // The fallback works on a copy. The file is copied to a fresh temporary path kept
                // in `_fichierTemporaire`, so the copy lives as long as this instance and is
                // released in `InterneDispose`.
                _fichierTemporaire = new FichierTemporaire(PathHelper.GetNomFichierTemporaire(string.Empty));
                // The copy overwrites any file already at the temporary path (last argument true)
                // before the workbook is loaded from it.
                FileHelper.CopierFichier(cheminClasseur, _fichierTemporaire.Fichier, true);
                // This second load is outside the try and takes no token. A failure here
                // propagates to `SeConnecter`, which turns it into an error result.
                _workbook.LoadDocument(_fichierTemporaire.Fichier);
            }

            // Freezing is applied after loading and before the optional full calculation, the same
            // order used by every other constructor.
            GestionFigage(figer);

            //regarde si besoin de calcul
            FaireUnCalculComplet(isCalculerFormules);
        }

        /// <summary>
        /// Builds its own `Workbook` instead of chaining to the parameterless constructor. An
        /// `IOException` during the load is only logged, and construction still goes on to freezing
        /// and calculation.
        /// </summary>
        private TableurDEDS(Stream stream, bool isCalculerFormules, EnumFiger figer)
        {
            if (Diagnostics.IsLogCacheFichier) Journal.EcrireJournal("Ouverture tableur stream");
            _workbook = new Workbook();

            try
            {
                // A `StreamNommable` carries a name, stored in `_nomStream`; `NomClasseur` prefers
                // this name over `_workbook.Path`.
                if (stream is StreamNommable streamNommable)
                {
                    _workbook.LoadDocument(streamNommable);
                    // The name is read after the load succeeds, so a failed load leaves
                    // `_nomStream` null.
                    _nomStream = streamNommable.NomStream;
                }
                else
                {
                    // Plain streams give no name, so `NomClasseur` falls back to the workbook
                    // path.
                    _workbook.LoadDocument(stream);
                }
            }
            catch (IOException iOException) //cas où il peut y avoir un lock de fichier 
            {
                // The stream is not copied to a temporary file here, unlike the path constructor;
                // the error is only logged.
                Journal.EcrireException(iOException);
            }

            GestionFigage(figer);

            //regarde si besoin de calcul
            FaireUnCalculComplet(isCalculerFormules);
        }

        /// <summary>
        /// Creates the blank workbook used when the factory asks for a new document. `isAvecEntete`
        /// is passed to the alternative engine only.
        /// </summary>
        private TableurDEDS(EnumFiger figer, bool isAvecEntete, bool isCalculerFormules)
        {
            _workbook = new Workbook();

            // When this engine is its own alternative, the new workbook is the blank document.
            if (_tableurAlternatif == MyTableur.FW.FW.MyEnum.EnumTableur.DevExpress_Spreadsheet)
            {
                // Direct path: the empty `Workbook` built above is the document, so only freezing
                // and calculation remain.
                GestionFigage(figer);
                FaireUnCalculComplet(isCalculerFormules);
                // Returning here skips the temporary file, so `_fichierTemporaire` stays null for
                // this instance.
                return;
            }

            // Otherwise the blank document comes from the alternative engine, and a temporary path
            // receives its saved copy.
            _fichierTemporaire = new FichierTemporaire(PathHelper.GetNomFichierTemporaire(string.Empty));

            // The alternative engine is opened through the factory and disposed by the `using`
            // block. `EnregistrerCopieSous` runs before that disposal, so the copy exists before
            // the other engine is released.
            using (var retourAvecErreurTableur =
                FabriqueTableur.SeConnecter(_tableurAlternatif, figer, isAvecEntete, false))
            {
                // `Retour` is used without checking the connection result, so a failed alternative
                // connection ends in an exception caught by the blank `SeConnecter`.
                retourAvecErreurTableur.Retour.EnregistrerCopieSous(_fichierTemporaire.Fichier);
            }

            // Loads the copy written by the alternative engine, so the blank document inherits
            // whatever that engine puts in a new workbook.
            _workbook.LoadDocument(_fichierTemporaire.Fichier);
            GestionFigage(figer);

            //regarde si besoin de calcul
            FaireUnCalculComplet(isCalculerFormules);
        }

        #endregion

        #region Accesseur

        /// <summary>
        /// Identifies this wrapper to the shared code as the DevExpress Spreadsheet engine, even
        /// when it was registered under the document-server enum value.
        /// </summary>
        public override EnumTableur TypeTableur => EnumTableur.DevExpress_Spreadsheet;

        #endregion

        #region Méthode

        /// <summary>
        /// Must run before the factory opens any workbook, because it sets `_tableurAlternatif` and
        /// registers the delegates. With `isParDefaut` the `tableurAlternatif` argument is ignored:
        /// this engine becomes the application engine and its own alternative, so blank documents
        /// take the direct path in the constructor.
        /// </summary>
        public static void Initialiser(bool isParDefaut, MyTableur.FW.FW.MyEnum.EnumTableur tableurAlternatif)
        {
            // The embedded font is registered before any workbook is created, so later rendering
            // and export can find it.
            ChargerEmbeddedFont();
            if (isParDefaut)
            {
                TableurApplication.Tableur = MyTableur.FW.FW.MyEnum.EnumTableur.DevExpress_Spreadsheet;
                _tableurAlternatif = MyTableur.FW.FW.MyEnum.EnumTableur.DevExpress_Spreadsheet;
            }
            else
            {
                _tableurAlternatif = tableurAlternatif;
            }

            // On Linux the DevExpress drawing engine is forced to Skia. The registration loop that
            // follows installs the same delegate set under both enum values.
            if (SystemeExploitationHelper.SystemeExploitation == EnumSystemeExploitation.Linux)
                DXDrawingEngine.ForceSkia();

            // The order of the delegates follows the ElementFabriqueTableur constructor: blank
            // workbook, file, stream, cancellable file, then the connection test, the release
            // action and the CSV opener.
            // The same engine also opens the workbooks that are read without a screen (TableurApplication.TableurSecondaire).
            foreach (var moteur in new[] { MyTableur.FW.FW.MyEnum.EnumTableur.DevExpress_Spreadsheet, MyTableur.FW.FW.MyEnum.EnumTableur.DevExpressDocServer })
            FabriqueTableur.Initialiser(
                moteur
                , new ElementFabriqueTableur(
                    (figer, isAvecEntete, isCalculerFormules) =>
                        SeConnecter(figer, isAvecEntete, isCalculerFormules)
                    , (nomFichier, isAvecEntete, isAvecBasePath, figer, isCalculerFormules) =>
                        SeConnecter(nomFichier, isAvecEntete, isAvecBasePath, figer, isCalculerFormules)
                    , (streamfichier, isAvecEntete, isAvecBasePath, figer, isCalculerFormules) =>
                        SeConnecter(streamfichier, isAvecEntete, isAvecBasePath, figer, isCalculerFormules)
                    , (nomFichier, isAvecEntete, isAvecBasePath, figer, isCalculerFormules, cancellationToken) =>
                        SeConnecter(nomFichier, isAvecEntete, isAvecBasePath, figer, isCalculerFormules,
                            cancellationToken)
                    , () => true
                    , () => { }
                    , AbrirClasseurCsv
                )
            );
        }


        /// <summary>
        ///     Permet de s'assurer que le fichier embedded est bien pris en compte
        /// </summary>
        public static void ChargerEmbeddedFont()
        {
            // The font path is built from the folder of the executing assembly plus a resource
            // folder and the file name.
            var cheminFichierFont = PathHelper.Combiner(PathHelper.GetNomDossier(Assembly.GetExecutingAssembly().Location),
                @"IxteTroExpressDS.FW.ressources", @"arial.ttf");
            // When the font file is absent nothing is registered and no error is raised; rendering
            // then depends on fonts already available.
            if (FileHelper.IsFichierExiste(cheminFichierFont))
                DXFontRepository.Instance.AddFont(cheminFichierFont);
        }

        /// <summary>
        /// Always reports success; the factory's connection-test delegate also returns true.
        /// </summary>
        public override RetourAvecErreur TestConnexionTableur()
        {
            return RetourAvecErreur.OperationReussie;
        }


        #region Initialisation Tableur
        /// <summary>
        /// Blank-document connector. Any exception from the constructor becomes an error result
        /// with the flag false; unlike the file and stream overloads, nothing is written to the
        /// journal here.
        /// </summary>
        private static RetourAvecErreurDisposable<TableurBase> SeConnecter(EnumFiger figer, bool isAvecEntete,
            bool isCalculerFormules)
        {
            try
            {
                return new RetourAvecErreurDisposable<TableurBase>(
                    new TableurDEDS(figer,
                        isAvecEntete, isCalculerFormules));
            }
            catch (Exception e)
            {
                return new RetourAvecErreurDisposable<TableurBase>(e, false);
            }
        }

        /// <summary>
        /// File connector. The `FormatException` catch comes before the generic one, so an
        /// unreadable file gets the translated damaged-file message with the file name, for example
        /// "rapport.xlsx" taken from `FileInfo.Name`.
        /// </summary>
        private static RetourAvecErreurDisposable<TableurBase> SeConnecter(string nomFichier, bool isAvecEntete,
            bool isAvecBasePath, EnumFiger figer, bool isCalculerFormules)
        {
            try
            {
                return new RetourAvecErreurDisposable<TableurBase>(
                    new TableurDEDS(nomFichier, isCalculerFormules, figer));
            }
            catch (FormatException iOException)
            {
                Journal.EcrireException(iOException);
                // The message formats the translated text with only the file name, not the full
                // path.
                return new RetourAvecErreurDisposable<TableurBase>(iOException, false,
                    string.Format(Traduction.rs_Fichier0Endommaged, new FileInfo(nomFichier).Name));
            }
            catch (Exception e)
            {
                Journal.EcrireException(e);
                return new RetourAvecErreurDisposable<TableurBase>(e, false);
            }
        }

        /// <summary>
        /// Stream connector. Same handling as the file overload, except that the damaged-file
        /// message gets an empty name because a stream has no file name.
        /// </summary>
        private static RetourAvecErreurDisposable<TableurBase> SeConnecter(Stream stream, bool isAvecEntete,
            bool isAvecBasePath, EnumFiger figer, bool isCalculerFormules)
        {
            try
            {
                return new RetourAvecErreurDisposable<TableurBase>(
                    new TableurDEDS(stream, isCalculerFormules, figer));
            }
            catch (FormatException iOException)
            {
                Journal.EcrireException(iOException);
                return new RetourAvecErreurDisposable<TableurBase>(iOException, false,
                    string.Format(Traduction.rs_Fichier0Endommaged, string.Empty));
            }
            catch (Exception e)
            {
                Journal.EcrireException(e);
                return new RetourAvecErreurDisposable<TableurBase>(e, false);
            }
        }

        /// <summary>
        /// Cancellable file connector. A direct `OperationCanceledException` becomes a result whose
        /// second flag is true and is not logged.
        /// </summary>
        private static RetourAvecErreurDisposable<TableurBase> SeConnecter(string nomFichier, bool isAvecEntete,
            bool isAvecBasePath, EnumFiger figer, bool isCalculerFormules, CancellationToken? cancellationToken)
        {
            try
            {
                return new RetourAvecErreurDisposable<TableurBase>(new TableurDEDS(nomFichier, isCalculerFormules, figer,
                    cancellationToken));
            }
            catch (OperationCanceledException e)
            {
                // Cancellation results carry the exception message and a null payload instead of a
                // workbook.
                return new RetourAvecErreurDisposable<TableurBase>(new RetourAvecErreur(false, true, e.Message,
                    null));
            }
            catch (AggregateException e)
            {
                // An `AggregateException` counts as a cancellation only when all three hold: a
                // token was given, it was signalled, and the inner exception is an
                // `OperationCanceledException`. Any other aggregate is logged and returned as an
                // ordinary error.
                if (cancellationToken != null)
                    if (cancellationToken.Value.IsCancellationRequested)
                        if (e.InnerException is OperationCanceledException operationCanceledException)
                            return new RetourAvecErreurDisposable<TableurBase>(new RetourAvecErreur(false, true,
                                operationCanceledException.Message,
                                null));
                // Reached for aggregates that are not cancellations, including a cancellation-type
                // inner exception when the token was never signalled.
                Journal.EcrireException(e);
                return new RetourAvecErreurDisposable<TableurBase>(e, false);
            }
            catch (FormatException iOException)
            {
                // Comes after the `AggregateException` catch, so a `FormatException` wrapped by
                // `Wait` goes through the aggregate branch instead of this one.
                Journal.EcrireException(iOException);
                return new RetourAvecErreurDisposable<TableurBase>(iOException, false,
                    string.Format(Traduction.rs_Fichier0Endommaged, new FileInfo(nomFichier).Name));
            }
            catch (Exception e)
            {
                Journal.EcrireException(e);
                return new RetourAvecErreurDisposable<TableurBase>(e, false);
            }
        }

        /// <summary>
        /// Opener registered as the CSV delegate. It starts from an empty workbook, and
        /// `InterneNouveauClasseurCsv` adds a sheet named after `cheminClasseur` when the path is
        /// not empty.
        /// </summary>
        private static TableurBase AbrirClasseurCsv(string cheminClasseur, bool isCalculerFormules)
        {
            // The parameterless constructor is used because freezing and calculation are done by
            // `InterneNouveauClasseurCsv`.
            var tableurFocus = new TableurDEDS();
            tableurFocus.InterneNouveauClasseurCsv(cheminClasseur, isCalculerFormules);

            // If the workbook already held a sheet before the add, the count is 2 and the earlier
            // sheet at index 0 is removed, leaving only the added one. With an empty path no sheet
            // is added or removed.
            if (!string.IsNullOrEmpty(cheminClasseur) &&
                tableurFocus._workbook.Worksheets.Count > 1)
                //on supprime la première feuille en option
                tableurFocus._workbook.Worksheets.RemoveAt(0);

            return tableurFocus;
        }

        /// <summary>
        /// Prepares CSV export from `OptionsCSV`. The current culture is cloned so the separator
        /// changes affect only the export, never the thread's culture.
        /// </summary>
        private static void InitialiserExportOptionsCsv(Workbook vWb, OptionsCSV optionsCsv)
        {
            // `Clone` returns `object`; the `as` cast plus null check ends the method with no
            // export option changed when the clone is not a `CultureInfo`.
            var textCulture = CultureInfo.CurrentCulture.Clone() as CultureInfo;
            if (textCulture == null) return;
            // The one decimal separator is copied into the number, currency and percent formats,
            // so all three numeric kinds are written the same way.
            textCulture.NumberFormat.NumberDecimalSeparator = optionsCsv.OptRegionaleSeparateurDecimale;
            textCulture.NumberFormat.CurrencyDecimalSeparator = optionsCsv.OptRegionaleSeparateurDecimale;
            textCulture.NumberFormat.PercentDecimalSeparator = optionsCsv.OptRegionaleSeparateurDecimale;
            textCulture.NumberFormat.NumberGroupSeparator = optionsCsv.OptRegionaleSeparateurMillier;
            textCulture.DateTimeFormat.DateSeparator = optionsCsv.OptRegionaleSeparateurDate;
            // Short and long date patterns both take the single configured date format, whatever
            // kind of date the cell holds.
            textCulture.DateTimeFormat.ShortDatePattern = optionsCsv.OptRegionaleFormatDate;
            textCulture.DateTimeFormat.LongDatePattern = optionsCsv.OptRegionaleFormatDate;
            // A zero text delimiter means automatic quoting. Any other value becomes the qualifier
            // character, and the quotation mode is then left as it is.
            if (optionsCsv.DelimiteurTexte == 0)
                vWb.Options.Export.Csv.QuotationMode = TextQuotationMode.Auto;
            else
                vWb.Options.Export.Csv.TextQualifier = optionsCsv.DelimiteurTexte;
            // Example: delimiter ';' with decimal ',' writes a row holding 1.5 and "abc" as
            // "1,5;abc".
            vWb.Options.Export.Csv.ValueSeparator = optionsCsv.DelimiteurCsv;
            vWb.Options.Export.Csv.Culture = textCulture;
            // The UTF-8 encoder's BOM flag and `WritePreamble` take the same option, so the BOM is
            // written only when `AvecBom` is true.
            vWb.Options.Export.Csv.Encoding = new UTF8Encoding(optionsCsv.AvecBom);
            vWb.Options.Export.Csv.WritePreamble = optionsCsv.AvecBom;
        }

        // Suite à l'ouverture d'un fichier temporaire d'un fichier csv, on recalcule les formules si demandé
        private void InterneNouveauClasseurCsv(string cheminClasseur, bool isCalculerFormules)
        {
            //si le nom est pas vide, on ajoute une feuille pour mettre le csv qui est repris dans la première feuille
            if (!string.IsNullOrEmpty(cheminClasseur))
                _workbook.Worksheets.Add(cheminClasseur);

            // A CSV workbook is always unfrozen, whatever freeze mode the caller uses for other
            // documents.
            GestionFigage(EnumFiger.Defiger);

            //regarde si besoin de calcul
            FaireUnCalculComplet(isCalculerFormules);
        }

        /// <summary>
        ///     regarde si besoin de calcul
        /// </summary>
        /// <param name="isCalculerFormules"></param>
        private void FaireUnCalculComplet(bool isCalculerFormules)
        {
            // `CalculateFull` runs only on request. The default-width adjustment below runs on
            // every sheet in either case.
            if (isCalculerFormules)
                //regarde si besoin de calcul
                _workbook.CalculateFull();

            //si la largeur de colonne par défaut est de 64 px, on la force à 80 px
            foreach (var worksheet in _workbook.Worksheets)
                if (worksheet.DefaultColumnWidthInPixels == 64)
                    worksheet.DefaultColumnWidthInPixels = 80;
        }

        #endregion

        #region Gestion Agent

        /// <summary>
        ///     <example> Action a faire avant la suppression : Libération des ressources</example>
        /// </summary>
        protected override void InterneDispose()
        {
            // The workbook is disposed before the temporary file object. That object is null when
            // the workbook came straight from a path, from a stream or from the direct blank path,
            // hence the `?.`.
            _workbook.Dispose();
            _fichierTemporaire?.Dispose();
        }

        #endregion

        #region Range
        /// <summary>
        /// `ClearContents` clears values and formulas and keeps the formatting; `ViderFormat` is
        /// the method that removes formats.
        /// </summary>
        public override void ViderContenu(IMyRange range)
        {
            ((CellRangeWrapper)range).GetRangeDevEx().ClearContents();
        }

        /// <summary>
        ///     Renvoit la cellule active d'une feuille sous forme de chaîne. e ex : A1
        /// </summary>
        public override IMyRange GetCelluleActiveAvanced()
        {
            // Always null: this wrapper keeps no notion of an active cell.
            return null;
        }

        /// <summary>
        ///     Permet le changement de la feuille active et celle de la sélection.
        /// </summary>
        /// <param name="selection"></param>
        public override void SetSelectionActive(FeuillePlage selection)
        {
        }

        /// <summary>
        ///     Renvoit la cellule en cours de saisie si le Excel possède le composant EC_BVR.
        /// </summary>
        /// <returns></returns>
        public override IMyRange GetCelluleCommentaireEC(ICommentaireReader commentaireReader,
            CancellationTokenSource cancellationToken)
        {
            //On fixe le typeDeApplication à Spreadsheet, donc il ne faut pas utiliser cette méthode
            return null;
        }

        /// <summary>
        /// Returns an empty zone name and an empty list instead of null, so callers can enumerate
        /// the result without checks.
        /// </summary>
        public override (string zoneReport, List<string> chemins) GetZonesReportEnCours(
            ICommentaireReader commentaireReader, CancellationTokenSource cancellationToken)
        {
            //on fixe le typeDeApplication à Spreadsheet, donc il ne faut pas utiliser cette methode
            return (string.Empty, new List<string>());
        }

        /// <summary>
        /// The range separator and the union separator are the same `VirguleFr` constant, so an
        /// address list and a union are written identically.
        /// </summary>
        protected override string GetSeparatorRange()
        {
            return VirguleFr;
        }

        protected override string GetUnionRange()
        {
            return VirguleFr;
        }

        /// <summary>
        /// Name of the default number format, fixed to "General". `AffecterMasque` compares masks
        /// against it and replaces it inside composite masks.
        /// </summary>
        public override string TraductionMasqueGeneral => "General";
        /// <summary>
        /// Decimal and thousands separators are reported as '.' and ',' whatever the current
        /// culture.
        /// </summary>
        public override string SeparateurDecimal => ".";
        public override string SeparateurMillier => ",";

        //a utiliser que si on est en spreedsheet => wt/spreadsheet
        protected override IMyRange GetRange(IMyWorksheet? feuille, string cellule)
        {
            // Converts an R1C1-style reference to A1 and wraps the DevExpress range. A null sheet
            // or any exception (cast, conversion or address) gives null instead of an error.
            try
            {
                if (feuille == null) return null;

                var vWs = (WorksheetWrapper)feuille;
                var addRange = TableurHelper.GetAdresseA1FromRC(cellule);
                return RangeRegistry.WorkbookMyRange(vWs.GetWorksheetDevEx().Range[addRange], null);
            }
            catch
            {
                return null;
            }
        }
        #endregion

        #region Zone

        /// <summary>
        /// An empty name gives null. The name is first tried as an address through the base class,
        /// and only if that gives no range is it looked up as a defined name.
        /// </summary>
        public override IMyRange GetRangeByZone(string nomZone, string nomFeuilleEnCours)
        {
            if (string.IsNullOrEmpty(nomZone))
                return null;

            var range = base.GetRange(nomFeuilleEnCours, nomZone);

            if (range != null)
            {
                // Full-column or full-row addresses are cut down to the used area so later loops
                // do not walk a million cells.
                var (isInfinieVerticale, isInfinieHorizontale) =
                    TableurHelper.IsRangeInfini(range.Adresse);
                if (isInfinieVerticale)
                {
                    // The used range supplies the bounds: its first index plus its size.
                    var rangeAllCells = range.Parent!.GetUsedRange();
                    if (isInfinieHorizontale)
                    {
                        // When infinite both ways, the range becomes one row by (used first column
                        // + used column count) columns; used columns 2 to 6 (Colonne 2, 5 columns)
                        // give a width of 7.
                        var largeur = rangeAllCells.Colonne + rangeAllCells.GetNbColonne();
                        range = range.Resize(1, largeur) as CellRangeWrapper;
                    }
                    else
                    {
                        // Column-only case: used rows starting at 3 with 10 rows give a height of
                        // 13, so "A:A" becomes 13 rows by 1 column from the range's top.
                        var hauteur = rangeAllCells.Ligne + rangeAllCells.GetNbLigne();
                        range = range.Resize(hauteur, 1) as CellRangeWrapper;
                    }
                }
                // Ranges that are only horizontally infinite, or finite, come back unchanged. A
                // `Resize` result that is not a `CellRangeWrapper` comes back as null through the
                // `as` cast.
                return range;
            }

            var nom = GetDefinedNameByNomZone(nomZone, nomFeuilleEnCours);
            // Defined-name fallback: a name without a range, or no name at all, gives null.
            return nom?.Range == null ? null : RangeRegistry.WorkbookMyRange(nom.Range, null);
        }

        #endregion

        #region Feuille

        public override IMyWorksheet? GetFeuille(string feuille)
        {
            // Apostrophes that quote sheet names in references ("'Ventes 2'") are trimmed before
            // the lookup.
            var feuilleSansApos = feuille.Trim('\'');
            return new WorksheetWrapper(_workbook.Worksheets[feuilleSansApos]);
        }

        /// <summary>
        /// The index is 1-based and counts only the sheets kept by `GetFeuilles(isOnlyVisible)`;
        /// `ElementAt` throws when it is beyond that count.
        /// </summary>
        public override IMyWorksheet? GetFeuille(int numFeuille, bool isOnlyVisible = false)
        {
            return new WorksheetWrapper(GetFeuilles(isOnlyVisible).ElementAt(numFeuille - 1));
        }

        /// <summary>
        /// With `isOnlyVisible` only Visible sheets are kept. Otherwise only Hidden sheets are
        /// dropped, so VeryHidden sheets stay in the list.
        /// </summary>
        private IEnumerable<Worksheet> GetFeuilles(bool isOnlyVisible)
        {
            if (isOnlyVisible)
                return _workbook.Worksheets.Where(x => x.Visibility == SheetVisibilityType.Visible);

            return _workbook.Worksheets.Where(x => x.Visibility != SheetVisibilityType.Hidden);
        }

        public override IMyWorksheet? GetFeuilleActive()
        {
            // A new wrapper is built on every call, so two calls return distinct wrapper objects
            // over the same sheet.
            return new WorksheetWrapper(_workbook.Worksheets.ActiveWorksheet);
        }

        /// <summary>
        /// The wrapper is cast back to reach the DevExpress sheet, so only `WorksheetWrapper`
        /// instances are accepted.
        /// </summary>
        public override void ActiverFeuille(IMyWorksheet feuille)
        {
            _workbook.Worksheets.ActiveWorksheet = ((WorksheetWrapper)feuille).GetWorksheetDevEx();
        }

        /// <summary>
        /// Exact, case-sensitive name match over all sheets, including hidden ones;
        /// `GetReportFeuille` ignores case instead.
        /// </summary>
        public override bool IsFeuilleExiste(string feuille)
        {
            return _workbook.Worksheets.Any(x => x.Name == feuille);
        }

        /// <summary>
        /// `Add` appends the sheet; `MoveAfter` runs only when a previous sheet name is given. The
        /// name read back from the created sheet is returned.
        /// </summary>
        public override string CreerFeuille(string feuille, string feuilleprecedente)
        {
            var worksheet = _workbook.Worksheets.Add(feuille);
            if (!string.IsNullOrEmpty(feuilleprecedente))
                worksheet.MoveAfter(feuilleprecedente);
            return worksheet.Name;
        }

        /// <summary>
        /// Inserts at index 0, so the new sheet becomes the first tab.
        /// </summary>
        public override string CreerFeuillePremierePosition(string feuille)
        {
            return _workbook.Worksheets.Insert(0, feuille).Name;
        }

        /// <summary>
        ///     creer une feuille apres la feuille active
        /// </summary>
        /// <param name="feuille"></param>
        public override void CreerFeuilleApresFeuilleActive(string feuille)
        {
            // Passes null as the previous sheet, so `CreerFeuille` skips `MoveAfter` and the new
            // sheet stays where `Add` placed it.
            CreerFeuille(feuille, null);
        }

        /// <summary>
        ///     deplace la feuille après la feuille demandé
        /// </summary>
        /// <param name="feuille"></param>
        /// <param name="nomFeuillePrecedente"></param>
        public override void DeplacerFeuilleApres(IMyWorksheet feuille, string nomFeuillePrecedente)
        {
            ((WorksheetWrapper)feuille).GetWorksheetDevEx().MoveAfter(nomFeuillePrecedente);
        }

        /// <summary>
        ///     Renvoi un export de la feuille complète avec les informations de commentaires
        /// </summary>
        public override List<FeuilleCellule> GetReportClasseurEntier()
        {
            // Walks non-hidden sheets and keeps only those with at least one commented cell or
            // described chart, so empty sheets never appear in the report.
            var listeReturn = new List<FeuilleCellule>();
            foreach (var worksheet in GetFeuilles(false))
            {
                var feuilleMyCellule = BuilRetourFeuilleMyCellule(worksheet);
                if (feuilleMyCellule.Cellules.Count > 0)
                    listeReturn.Add(feuilleMyCellule);
            }

            return listeReturn;
        }

        /// <summary>
        /// Builds one sheet's report entry. Every comment's cell is added first, with no chart
        /// attached. Then every chart with non-empty alternative text is added as its top-left cell
        /// with the chart attached.
        /// </summary>
        private FeuilleCellule BuilRetourFeuilleMyCellule(Worksheet worksheet)
        {
            var feuilleMyCellule = new FeuilleCellule(new WorksheetWrapper(worksheet));

            foreach (var comment in worksheet.Comments)
                feuilleMyCellule.Cellules.Add(RangeRegistry.WorkbookMyRange(worksheet.Range[comment.Reference], null));

            foreach (var chart in worksheet.Charts)
                if (!string.IsNullOrEmpty(chart.AlternativeText))
                    //on met dans la range le nom du graphique et le topleft pour pouvoir lui dire a quoi correspond le graphique
                    feuilleMyCellule.Cellules.Add(RangeRegistry.WorkbookMyRange(chart.TopLeftCell, chart));

            return feuilleMyCellule;
        }

        /// <summary>
        /// Unlike `GetReportClasseurEntier`, this walks all sheets including hidden ones and
        /// matches the requested names without regard to case.
        /// </summary>
        public override List<FeuilleCellule> GetReportFeuille(List<string> feuilles)
        {
            var listeReturn = new List<FeuilleCellule>();
            foreach (var worksheet in _workbook.Worksheets)
                if (feuilles.Contains(worksheet.Name, StringComparer.OrdinalIgnoreCase))
                {
                    var feuilleMyCellule = BuilRetourFeuilleMyCellule(worksheet);
                    if (feuilleMyCellule.Cellules.Count > 0)
                        listeReturn.Add(feuilleMyCellule);
                }

            return listeReturn;
        }

        #endregion

        #region Nom Défini

        /// <summary>
        /// Lazy iterator: each non-hidden sheet's own names are searched first, and the
        /// workbook-level collection last. A caller that stops at the first hit avoids the global
        /// lookup.
        /// </summary>
        private IEnumerable<DefinedName> GetDefinedNamesByName(string nom)
        {
            //pour améliorer le temps de recherche de existNom, d'abord on filtre sur le nom, puis on cherche dans la feuille, puis dans le globale (qui est long)
            var listeFeuille = GetFeuilles(false);
            foreach (var feuille in listeFeuille)
            {
                var resolutionNom = GetDefinedNameInCollection(nom, feuille.DefinedNames);
                if (resolutionNom != null)
                    yield return resolutionNom;
            }

            //on cherche ensuite dans le globale
            var resolutionNomGlobale = GetDefinedNameInCollection(nom, _workbook.DefinedNames);
            if (resolutionNomGlobale != null)
                yield return resolutionNomGlobale;
        }

        /// <summary>
        /// Any exception from the DevExpress lookup becomes null, so a missing or invalid name
        /// reads as "not found".
        /// </summary>
        private DefinedName GetDefinedNameInCollection(string nom, DefinedNameCollection vCollection)
        {
            try
            {
                return vCollection.GetDefinedName(nom);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Resolves a zone name to a defined name. "Sheet!Name" searches only that sheet's
        /// collection, with no global fallback; a plain name tries the current sheet, then the
        /// workbook.
        /// </summary>
        private DefinedName GetDefinedNameByNomZone(string nomZone, string nomFeuilleEnCours)
        {
            //Pour le cas des variables de feuilles
            if (string.IsNullOrEmpty(nomZone))
                return null;

            if (nomZone.Contains('!'))
            {
                // Only the first two parts of the split are used, so "'Ventes 2'!Total" gives the
                // sheet "Ventes 2" and the name "Total".
                var split = nomZone.Split('!');
                nomFeuilleEnCours = split[0].Trim('\'');
                var nom = split[1];
                var definedNameCollectionFeuille =
                    ((WorksheetWrapper)GetFeuille(nomFeuilleEnCours)).GetWorksheetDevEx().DefinedNames;
                return GetDefinedNameInCollection(nom, definedNameCollectionFeuille);
            }

            // A plain name with no current sheet goes straight to the workbook-level collection.
            if (!string.IsNullOrEmpty(nomFeuilleEnCours))
            {
                var definedNameCollectionFeuille =
                    ((WorksheetWrapper)GetFeuille(nomFeuilleEnCours)).GetWorksheetDevEx().DefinedNames;
                var nomDansFeuille = GetDefinedNameInCollection(nomZone, definedNameCollectionFeuille);
                if (nomDansFeuille != null) return nomDansFeuille;
            }

            // Last resort: workbook-scope names, reached when the sheet lookup found nothing or no
            // sheet was given.
            return GetDefinedNameInCollection(nomZone, _workbook.DefinedNames);
        }

        #endregion

        #region List<object>

        /// <summary>
        /// Returns one entry per cell of the zone in DevExpress enumeration order, and an empty
        /// list for a null zone. With `isRecupererTime` the raw `DateTimeValue` is taken; otherwise
        /// the wrapper's `Valeur`.
        /// </summary>
        protected override List<object> InternalGetListValeurZone(IMyRange zone, bool isRecupererTime)
        {
            var listValeur = new List<object>();
            if (zone != null)
                foreach (var cellule in ((CellRangeWrapper)zone).GetRangeDevEx())
                {
                    CellRangeWrapper myRange = RangeRegistry.WorkbookMyRange(cellule, null);
                    listValeur.Add(isRecupererTime ? myRange.GetRangeDevEx().Value.DateTimeValue : myRange.Valeur);
                }

            return listValeur;
        }


        #endregion

        #region Feuille Reseau

        /// <summary>
        /// Permet d'indiquer que le document n'est plus modifié
        /// </summary>
        public override void Figer()
        {
            // The base state changes first. The current R1C1 flag is saved and A1 style is forced,
            // so formulas read while frozen come back in A1 notation.
            base.Figer();
            _isR1C1ReferenceStyle =
                _workbook.DocumentSettings
                    .R1C1ReferenceStyle; //On sauvegarde la valeur pour pourvoir la re-affecter une fois le lire des formules terminé.

            // `Defiger` restores the saved value; if it runs without a prior `Figer`, it restores
            // the field's default of false.
            _workbook.DocumentSettings.R1C1ReferenceStyle = false;
        }

        /// <summary>
        ///     Permet d'indiquer que le document est modifié
        /// </summary>
        public override void Defiger()
        {
            // Restores the style saved by `Figer` after the base state is updated.
            base.Defiger();
            _workbook.DocumentSettings.R1C1ReferenceStyle = _isR1C1ReferenceStyle;
        }

        public override void ConserverClasseur()
        {
        }

        protected override void InterneDebutEcrire()
        {
            // Opens a DevExpress batch update; `InterneFinEcrire` must be called once for each
            // call here so layout and recalculation resume.
            _workbook.BeginUpdate();
        }

        protected override void InterneFinEcrire()
        {
            // Closes the batch opened by `InterneDebutEcrire`.
            _workbook.EndUpdate();
        }

        /// <summary>
        /// Creates line sparkline groups from report metadata. Each cell of `tableauDeCellule` may
        /// ask for a run of sparklines down a column (`NbSparklineColonne`) or along a row
        /// (`NbSparklineLigne`). Each run reads its data from neighbouring cells after skipping
        /// `NbValeursSparklineASauter` values.
        /// </summary>
        protected override void GererSparkline(IMyRange currentCellule, ITableauTableurSimple<IReadOnlyCelluleTableur> tableauDeCellule,
            IProprieteSparkline? sparklineProperties)
        {
            int largeurReport = tableauDeCellule.Largeur;
            int hauteurReport = tableauDeCellule.Hauteur;
            string? adresseCurrentCellule = currentCellule.Adresse;
            // First column and row of the report as 1-based numbers taken from the A1 address, so
            // "B2" gives 2 and 2.
            int premiereColonne = TableurHelper.GetNumeroColonne(TableurHelper.GetLettreColonne(adresseCurrentCellule));
            int premiereLigne = TableurHelper.GetNumeroLigne(adresseCurrentCellule);

            Worksheet worksheet = ((CellRangeWrapper)currentCellule).GetRangeDevEx().Worksheet;
            bool isSparklineColonneSet = false;
            bool isSparklineLigneSet = false;
            // Both loops stop as soon as one column-type and one row-type group have been created,
            // so at most one group of each kind is added per report.
            for (int col = 0; col < hauteurReport && !(isSparklineColonneSet && isSparklineLigneSet); col++)
            {
                for (int row = 0; row < largeurReport && !(isSparklineColonneSet && isSparklineLigneSet); row++)
                {
                    // The loop named `row` walks `Largeur` and `col` walks `Hauteur`, and the
                    // array is read as [row, col] in that order.
                    IReadOnlyCelluleTableur? cellule = tableauDeCellule[row, col];
                    if (cellule == null) continue;
                    bool isGererSparkline = false;
                    CellRangeWrapper? sparklineRangeCalc = null;
                    int firstsRangeColumnIndex = 0;
                    int firstRangeRowIndex = 0;
                    int lastRangeColumnIndex = 0;
                    int lastRangeRowIndex = 0;
                    // Column-type run: the sparklines sit in NbSparklineColonne cells below this
                    // one, and each reads its own sheet row. Example: report at B2, this cell at
                    // offset 0, 3 sparklines, skip 1, 4 values gives locations B2:B4, data columns
                    // 3 to 7 (C to G) and rows 2 to 4.
                    if (cellule.NbSparklineColonne > 0)
                    {
                        firstsRangeColumnIndex = premiereColonne + row + cellule.NbValeursSparklineASauter;
                        lastRangeColumnIndex = premiereColonne + row + cellule.NbValeursSparklineASauter +
                                               cellule.NbValeursSparkline;
                        firstRangeRowIndex = premiereLigne + col;
                        lastRangeRowIndex = premiereLigne + col + cellule.NbSparklineColonne - 1;
                        string? plageValeurDepart = TableurHelper.GetLettreDuNumero(premiereColonne + row) +
                                                    (premiereLigne + col).ToString();
                        string? plageValeurFin = TableurHelper.GetLettreDuNumero(premiereColonne + row) +
                                                 (premiereLigne + col + cellule.NbSparklineColonne - 1).ToString();
                        // A run of one sparkline gives identical start and end addresses and is
                        // wrapped as a single cell. Otherwise `GetRange(0, 0, n, 1)` gives n rows
                        // by 1 column.
                        if (plageValeurDepart.Equals(plageValeurFin, StringComparison.Ordinal))
                            sparklineRangeCalc = RangeRegistry.WorkbookMyRange(worksheet.Range[plageValeurDepart], null);
                        else
                            sparklineRangeCalc = (CellRangeWrapper)RangeRegistry
                                .WorkbookMyRange(worksheet.Range[plageValeurDepart], null)
                                .GetRange(0, 0, cellule.NbSparklineColonne, 1);
                        isGererSparkline = true;
                        isSparklineColonneSet = true;
                    }
                    else if (cellule.NbSparklineLigne > 0)
                    {
                        // Row-type run: the sparklines sit across NbSparklineLigne cells and each
                        // reads its own column. Example: B2 with 2 sparklines, skip 1, 3 values
                        // gives locations B2:C2, rows 3 to 6 and data columns B and C.
                        firstsRangeColumnIndex = premiereColonne + row;
                        lastRangeColumnIndex = premiereColonne + row + cellule.NbSparklineLigne - 1;
                        firstRangeRowIndex = premiereLigne + col + cellule.NbValeursSparklineASauter;
                        lastRangeRowIndex = premiereLigne + col + cellule.NbValeursSparklineASauter + cellule.NbValeursSparkline;
                        string? plageValeurDepart =
                            TableurHelper.GetLettreDuNumero(premiereColonne + row) +
                            (premiereLigne + col).ToString();
                        string? plageValeurFin =
                            TableurHelper.GetLettreDuNumero(premiereColonne + row + cellule.NbSparklineLigne - 1) +
                            (premiereLigne + col).ToString();
                        // Same single-cell test as above; longer runs become 1 row by n columns.
                        if (plageValeurDepart.Equals(plageValeurFin, StringComparison.Ordinal))
                            sparklineRangeCalc = RangeRegistry.WorkbookMyRange(worksheet.Range[plageValeurDepart], null);
                        else
                            sparklineRangeCalc = (CellRangeWrapper)RangeRegistry
                                .WorkbookMyRange(worksheet.Range[plageValeurDepart], null)
                                .GetRange(0, 0, 1, cellule.NbSparklineLigne);
                        isGererSparkline = true;
                        isSparklineLigneSet = true;
                    }

                    // `Min`/`Max` put the bounds in order before the data address strings are
                    // built from them.
                    if (isGererSparkline)
                    {
                        DataRangeStruct dataStruct = new DataRangeStruct(
                            Math.Min(firstRangeRowIndex, lastRangeRowIndex),
                            Math.Max(firstRangeRowIndex, lastRangeRowIndex));
                        string dataRangesStr = string.Empty;
                        int firstRangeColumnIndex = Math.Min(firstsRangeColumnIndex, lastRangeColumnIndex);
                        int lastRangeColumnIndex2 = Math.Max(firstsRangeColumnIndex, lastRangeColumnIndex);
                        // Column-type data is one horizontal range per row, joined by commas; the
                        // first example above gives "C2:G2,C3:G3,C4:G4".
                        if (cellule.NbSparklineColonne > 0)
                        {
                            LettresRangeStruct lettres = new LettresRangeStruct(
                                TableurHelper.GetLettreDuNumero(firstRangeColumnIndex),
                                TableurHelper.GetLettreDuNumero(lastRangeColumnIndex2));
                            dataRangesStr = string.Join(",",
                                Enumerable.Range(dataStruct.FirstRangeRowIndex,
                                                    dataStruct.LastRangeRowIndex - dataStruct.FirstRangeRowIndex + 1)
                                    .Select(lettres.GetLettreLigne));
                        }
                        else if (cellule.NbSparklineLigne > 0)
                        {
                            // Row-type data is one vertical range per column; the second example
                            // above gives "B3:B6,C3:C6".
                            dataRangesStr = string.Join(",",
                                Enumerable.Range(firstRangeColumnIndex, lastRangeColumnIndex2 - firstRangeColumnIndex + 1)
                                    .Select(dataStruct.GetLettreColonne));
                        }

                        // The group is added only when a data string was built, with the location
                        // range first and the data ranges second; the style is copied only when
                        // `sparklineProperties` is a `SparklineProperties`.
                        if (!string.IsNullOrEmpty(dataRangesStr))
                        {
                            var sparklineGroup = worksheet.SparklineGroups.Add
                                (sparklineRangeCalc!.GetRangeDevEx(),
                                    worksheet[dataRangesStr], SparklineGroupType.Line);

                            (sparklineProperties as SparklineProperties)?.SetStyleSparklineGroup(sparklineGroup);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Always false for this engine.
        /// </summary>
        protected override bool IsOrdreAlerteInverser()
        {
            return false;
        }

        /// <summary>
        /// Row bounds of sparkline data; `GetLettreColonne` gives one column's span, for example
        /// column 3 with rows 3 to 6 gives "C3" + separator + "C6".
        /// </summary>
        private record DataRangeStruct(int FirstRangeRowIndex, int LastRangeRowIndex)
        {
            public string GetLettreColonne(int colonne)
            {
                var lettre = TableurHelper.GetLettreDuNumero(colonne);
                return lettre + FirstRangeRowIndex +
                       COLON_SEPARATOR + lettre + LastRangeRowIndex;
            }
        }

        /// <summary>
        /// Column letters of sparkline data; `GetLettreLigne` gives one row's span, for example C
        /// to G on row 2 gives "C2" + separator + "G2".
        /// </summary>
        private record LettresRangeStruct(
            string FirstRangeColumnLetter,
            string LastRangeColumnLetter)
        {
            public string GetLettreLigne(int ligne)
            {
                return FirstRangeColumnLetter + ligne +
                       COLON_SEPARATOR + LastRangeColumnLetter + ligne;
            }
        }

        /// <summary>
        /// Highlights duplicate values when `GetValeurDetail1()` equals `ValeurInterval` and unique
        /// values otherwise. `FormatAvanced` selects preset colours.
        /// </summary>
        protected override void SetAlerteSurbrillanceDouble(IMyRange range, IAlerte iAlerte)
        {
            var devRange = ((CellRangeWrapper)range).GetRangeDevEx();

            var condition = iAlerte.GetValeurDetail1() == ValeurInterval
                ? ConditionalFormattingSpecialCondition.ContainDuplicateValue
                : ConditionalFormattingSpecialCondition.ContainUniqueValue;

            var conditionalFormatting = devRange.Worksheet.ConditionalFormattings
                .AddSpecialConditionalFormatting(devRange, condition);

            // Font colour is set for codes 0, 4, 1 and 2; code 3 changes only the fill below, and
            // code 4 only the font.
            switch (iAlerte.FormatAvanced)
            {
                case 0:
                case 4:
                    conditionalFormatting.Formatting.Font.Color =
                        Color.FromArgb(156, 0, 6);
                    break;
                case 1:
                    conditionalFormatting.Formatting.Font.Color =
                        Color.FromArgb(156, 101, 0);
                    break;
                case 2:
                    conditionalFormatting.Formatting.Font.Color =
                        Color.FromArgb(0, 97, 0);
                    break;
            }

            // Fill colour is set for codes 0, 3, 1 and 2; codes 4 and 5 leave the fill as it is.
            switch (iAlerte.FormatAvanced)
            {
                case 0:
                case 3:
                    conditionalFormatting.Formatting.Fill.BackgroundColor =
                        Color.FromArgb(255, 199, 206);
                    break;
                case 1:
                    conditionalFormatting.Formatting.Fill.BackgroundColor =
                        Color.FromArgb(255, 235, 156);
                    break;
                case 2:
                    conditionalFormatting.Formatting.Fill.BackgroundColor
                        = Color.FromArgb(198, 239, 206);
                    break;
            }

            // Code 5 draws thin borders on all four sides in one colour and sets neither font nor
            // fill.
            if (iAlerte.FormatAvanced == 5)
            {
                conditionalFormatting.Formatting.Borders.LeftBorder.Color
                    = Color.FromArgb(156, 0, 6);
                conditionalFormatting.Formatting.Borders.LeftBorder.LineStyle
                    = BorderLineStyle.Thin;
                conditionalFormatting.Formatting.Borders.RightBorder.Color
                    = Color.FromArgb(156, 0, 6);
                conditionalFormatting.Formatting.Borders.RightBorder.LineStyle
                    = BorderLineStyle.Thin;
                conditionalFormatting.Formatting.Borders.TopBorder.Color
                    = Color.FromArgb(156, 0, 6);
                conditionalFormatting.Formatting.Borders.TopBorder.LineStyle
                    = BorderLineStyle.Thin;
                conditionalFormatting.Formatting.Borders.BottomBorder.Color
                    = Color.FromArgb(156, 0, 6);
                conditionalFormatting.Formatting.Borders.BottomBorder.LineStyle
                    = BorderLineStyle.Thin;
            }

            // `StopIfTrue` is false, so rules added later for the same cells are still evaluated.
            conditionalFormatting.StopIfTrue = false;
        }

        /// <summary>
        /// Builds the conditional rule shared by `SetAlerteSurbrillance`. ReportTotal and
        /// ReportFocus alerts become formula rules that compare an anchor cell; other alerts use
        /// the built-in expression, range, text and time-period rules. The rule goes on
        /// `cellRangeLibelle` when given, else on `range`.
        /// </summary>
        private static ISupportsFormatting? GetAlerteSurbrillanceCommune(IMyRange range, IAlerte iAlerte, CellRange? cellRangeLibelle)
        {
            CellRange cellRange = ((CellRangeWrapper)range).GetRangeDevEx();
            ISupportsFormatting? conditionalFormatting = null;

            if (ExtensionsHelper.IsIn(iAlerte.AppliqueA,
                    new[] { EnumAlerteAppliqueA.ReportTotal, EnumAlerteAppliqueA.ReportFocus }))
            {
                string adresseCelluleReportFocus;
                // The anchor address is built from the range's top-left cell; its `AdresseFixe`,
                // such as "$B$5", is split on '$' into ["B", "5"].
                if (iAlerte.AppliqueA == EnumAlerteAppliqueA.ReportTotal)
                {
                    string adresseAbsolue = range.GetRange(0, 0, 1, 1).AdresseFixe;
                    List<string> partieAbsolue = adresseAbsolue.Split('$').Where(x => !string.IsNullOrEmpty(x)).ToList();

                    // The row offset moves the anchor past header rows: 1 for a total at position
                    // 1, 1 for visible listing labels, and for a table the column-field count plus
                    // 1 per visible column or indicator label row.
                    int nbAdditionOffset = 0;
                    if (iAlerte.HasTotal && iAlerte.GetPositionTotal == 1)
                    {
                        nbAdditionOffset++;
                    }

                    if (iAlerte.IsListing && iAlerte.HasLibelleVisible)
                    {
                        nbAdditionOffset++;
                    }

                    if (iAlerte.IsTableau)
                    {
                        if (iAlerte.NombreChampsColonne > 0)
                        {
                            nbAdditionOffset += iAlerte.NombreChampsColonne;
                        }

                        if (iAlerte.HasLibelleColonneVisible)
                        {
                            nbAdditionOffset++;
                        }

                        if (iAlerte.HasLibelleIndicateurVisible)
                        {
                            nbAdditionOffset++;
                        }
                    }

                    // The column stays absolute and the row relative, so the rule follows each
                    // row. Example: "$B$5" with a total at position 1 and visible listing labels
                    // gives "$B7".
                    adresseCelluleReportFocus = "$" + partieAbsolue[0] +
                                                (int.Parse(partieAbsolue[1]) + nbAdditionOffset);
                }
                else
                {
                    string? adresseAbsolue = range.GetRange(0, 0, 1, 1).AdresseFixe;
                    List<string>? partieAbsolue = adresseAbsolue.Split('$').Where(x => !string.IsNullOrEmpty(x)).ToList();

                    // ReportFocus does the opposite: column relative, row absolute, so "$B$5"
                    // gives "B$5" and the rule follows each column against row 5.
                    adresseCelluleReportFocus = partieAbsolue[0] + "$" + partieAbsolue[1];
                }

                // Both thresholds are normalised the same way: commas become dots, a leading '='
                // is dropped, and "15%" becomes "0.15" in invariant format. A parse failure leaves
                // the text as it was.
                string? valeurCondition = iAlerte.GetValeurDetail1().Replace(',', '.');
                if (valeurCondition.StartsWith(EQUAL_SEPARATOR, StringComparison.Ordinal))
                    valeurCondition = valeurCondition.Substring(1, valeurCondition.Length - 1);
                if (valeurCondition.Contains('%'))
                {
                    try
                    {
                        decimal valeurAveclePourcentage =
                            decimal.Parse(valeurCondition.Substring(0, valeurCondition.Length - 1)) / 100;
                        valeurCondition = valeurAveclePourcentage.ToString(CultureInfo.InvariantCulture);
                    }
                    catch
                    {
                    }
                }

                // Each threshold is rewritten through `TransformStringAFormuleSafe` before it is
                // joined into the formula.
                valeurCondition = TransformStringAFormuleSafe(valeurCondition);

                string? valeurCondition2 = iAlerte.GetValeurDetail2().Replace(',', '.');
                if (valeurCondition2.StartsWith(EQUAL_SEPARATOR, StringComparison.Ordinal))
                    valeurCondition2 = valeurCondition2.Substring(1, valeurCondition2.Length - 1);
                if (valeurCondition2.Contains('%'))
                {
                    try
                    {
                        decimal valeurAveclePourcentage =
                            decimal.Parse(valeurCondition2.Substring(0, valeurCondition2.Length - 1)) / 100;
                        valeurCondition2 = valeurAveclePourcentage.ToString(CultureInfo.InvariantCulture);
                    }
                    catch
                    {
                    }
                }

                valeurCondition2 = TransformStringAFormuleSafe(valeurCondition2);

                string? conditionAddExpression = string.Empty;
                // Each case joins `EQUAL_SEPARATOR`, the anchor, an operator constant and the
                // threshold. For example SuperieurA with anchor "$B7" and threshold "10" gives
                // `EQUAL_SEPARATOR` + "$B7" + `SUPERIEUR_SEPARATOR` + "10".
                switch (iAlerte.TypeAlerteAvancee)
                {
                    case EnumAlerteAvanced.SuperieurA:
                        conditionAddExpression =
                            EQUAL_SEPARATOR + adresseCelluleReportFocus + SUPERIEUR_SEPARATOR + valeurCondition;
                        break;
                    case EnumAlerteAvanced.SuperieurAOuEgal:
                        conditionAddExpression =
                            EQUAL_SEPARATOR + adresseCelluleReportFocus + SUPERIEUREGALE_SEPARATOR + valeurCondition;
                        break;
                    case EnumAlerteAvanced.InferieurA:
                        conditionAddExpression =
                            EQUAL_SEPARATOR + adresseCelluleReportFocus + INFERIEUR_SEPARATOR + valeurCondition;
                        break;
                    case EnumAlerteAvanced.InferieurAOuEgal:
                        conditionAddExpression =
                            EQUAL_SEPARATOR + adresseCelluleReportFocus + INFERIEUREGALE_SEPARATOR + valeurCondition;
                        break;
                    case EnumAlerteAvanced.ValeurComprise:
                        // Between: two comparisons of the anchor, separated by a comma, wrapped in
                        // `GETVALEUR_PARA_DEB` ... `FIN_PARA`. The outside case adds the
                        // `EGALFAUX_SEPARATOR` prefix to the same text.
                        conditionAddExpression = GETVALEUR_PARA_DEB + adresseCelluleReportFocus +
                                                 SUPERIEUREGALE_SEPARATOR + valeurCondition +
                                                 "," + adresseCelluleReportFocus +
                                                 INFERIEUREGALE_SEPARATOR + valeurCondition2 + FIN_PARA;
                        break;
                    case EnumAlerteAvanced.ValeurIncomprise:
                        conditionAddExpression = EGALFAUX_SEPARATOR + GETVALEUR_PARA_DEB +
                                                 adresseCelluleReportFocus +
                                                 SUPERIEUREGALE_SEPARATOR + valeurCondition +
                                                 "," + adresseCelluleReportFocus +
                                                 INFERIEUREGALE_SEPARATOR + valeurCondition2 + FIN_PARA;
                        break;
                    case EnumAlerteAvanced.Different:
                        conditionAddExpression = EQUAL_SEPARATOR + adresseCelluleReportFocus + DIFFERENT_SEPARATOR +
                                                 valeurCondition;
                        break;
                    case EnumAlerteAvanced.Dates0CetteSemaine:
                    case EnumAlerteAvanced.Dates:
                        // Date alerts ignore the anchor. They use the first cell of the first
                        // sub-range, one row lower when labels are visible, followed by the
                        // `WEEKNUM` or `MONTH` constant.
                        CellRangeWrapper cellMaster = RangeRegistry.WorkbookMyRange(cellRange, null);

                        //range clustered, prend la première de toute façon
                        IMyRange premiereRange = cellMaster.IsMultiRange
                            ? cellMaster.SousRanges.First()
                            : cellMaster;

                        var cellulePremiere = (CellRangeWrapper)((CellRangeWrapper)premiereRange)
                            .GetRange(iAlerte.HasLibelleVisible ? 1 : 0, 0, 1, 1);

                        string? typeAlerteAvancee = EQUAL_SEPARATOR + cellulePremiere.Adresse;
                        if (iAlerte.TypeAlerteAvancee == EnumAlerteAvanced.Dates0CetteSemaine)
                            typeAlerteAvancee += WEEKNUM;
                        else
                            typeAlerteAvancee += MONTH;
                        conditionAddExpression = typeAlerteAvancee;
                        break;
                    case EnumAlerteAvanced.TextComprenant:
                        conditionAddExpression =
                            EQUAL_SEPARATOR + adresseCelluleReportFocus + TEXTCONTAINS_SEPARATOR + valeurCondition;
                        break;
                    case EnumAlerteAvanced.TextCommencantPar:
                        conditionAddExpression = COUNTCHAR_SEPARATOR + valeurCondition +
                                                 STARTSWITH_SEPARATOR + adresseCelluleReportFocus + FIN_PARA;
                        break;
                    // TextSeterminantPar and unlisted types leave the expression empty, and that
                    // empty text is still passed to the formula rule below.
                    case EnumAlerteAvanced.TextSeterminantPar:
                        break;
                    default:
                        break;
                }

                // `cellRangeLibelle` is the body range computed by `SetAlerteSurbrillance` for
                // ReportTotal; when it is present the rule covers it instead of the whole report
                // range.
                if (cellRangeLibelle != null)
                    conditionalFormatting =
                        cellRange.Worksheet.ConditionalFormattings.AddFormulaExpressionConditionalFormatting(
                            cellRangeLibelle, conditionAddExpression);
                else
                    conditionalFormatting =
                        cellRange.Worksheet.ConditionalFormattings.AddFormulaExpressionConditionalFormatting(
                            cellRange, conditionAddExpression);
            }
            else
            {
                // This branch replaces commas and converts percentages like the anchor branch, but
                // does not strip a leading '='.
                string? valeurCondition = iAlerte.GetValeurDetail1().Replace(',', '.');
                if (valeurCondition.Contains('%'))
                {
                    try
                    {
                        decimal valeurAveclePourcentage =
                            decimal.Parse(valeurCondition.Substring(0, valeurCondition.Length - 1)) / 100;
                        valeurCondition = valeurAveclePourcentage.ToString(CultureInfo.InvariantCulture);
                    }
                    catch
                    {
                    }
                }

                valeurCondition = TransformStringAFormuleSafe(valeurCondition);

                string? valeurCondition2 = iAlerte.GetValeurDetail2().Replace(',', '.');
                if (valeurCondition2.Contains('%'))
                {
                    try
                    {
                        decimal valeurAveclePourcentage =
                            decimal.Parse(valeurCondition2.Substring(0, valeurCondition2.Length - 1)) / 100;
                        valeurCondition2 = valeurAveclePourcentage.ToString(CultureInfo.InvariantCulture);
                    }
                    catch
                    {
                    }
                }

                valeurCondition2 = TransformStringAFormuleSafe(valeurCondition2);

                // Comparison types map to DevExpress expression rules, and between/outside to
                // range rules with two thresholds; both text types use the Contains text rule.
                switch (iAlerte.TypeAlerteAvancee)
                {
                    case EnumAlerteAvanced.SuperieurA:
                        conditionalFormatting = cellRange.Worksheet.ConditionalFormattings
                            .AddExpressionConditionalFormatting(cellRange, ConditionalFormattingExpressionCondition.GreaterThan,
                                valeurCondition);
                        break;
                    case EnumAlerteAvanced.SuperieurAOuEgal:
                        conditionalFormatting = cellRange.Worksheet.ConditionalFormattings
                            .AddExpressionConditionalFormatting(cellRange, ConditionalFormattingExpressionCondition.GreaterThanOrEqual,
                                valeurCondition);
                        break;
                    case EnumAlerteAvanced.InferieurA:
                        conditionalFormatting = cellRange.Worksheet.ConditionalFormattings
                            .AddExpressionConditionalFormatting(cellRange, ConditionalFormattingExpressionCondition.LessThan,
                                valeurCondition);
                        break;
                    case EnumAlerteAvanced.InferieurAOuEgal:
                        conditionalFormatting = cellRange.Worksheet.ConditionalFormattings
                            .AddExpressionConditionalFormatting(cellRange, ConditionalFormattingExpressionCondition.LessThanOrEqual,
                                valeurCondition);
                        break;
                    case EnumAlerteAvanced.ValeurComprise:
                        conditionalFormatting = cellRange.Worksheet.ConditionalFormattings
                            .AddRangeConditionalFormatting(cellRange, ConditionalFormattingRangeCondition.Inside, valeurCondition,
                                valeurCondition2);
                        break;
                    case EnumAlerteAvanced.ValeurIncomprise:
                        conditionalFormatting = cellRange.Worksheet.ConditionalFormattings
                            .AddRangeConditionalFormatting(cellRange, ConditionalFormattingRangeCondition.Outside, valeurCondition,
                                valeurCondition2);
                        break;
                    case EnumAlerteAvanced.Different:
                        conditionalFormatting = cellRange.Worksheet.ConditionalFormattings
                            .AddExpressionConditionalFormatting(cellRange, ConditionalFormattingExpressionCondition.InequalTo,
                                valeurCondition);
                        break;
                    case EnumAlerteAvanced.Dates0CetteSemaine:
                    case EnumAlerteAvanced.Dates:
                        // Same date rule as the anchor branch, but the first cell is always taken
                        // without the label shift.
                        CellRangeWrapper cellMaster = RangeRegistry.WorkbookMyRange(cellRange, null);

                        //range clustered, prend la première de toute façon
                        IMyRange premiereRange = cellMaster.IsMultiRange
                            ? cellMaster.SousRanges.First()
                            : cellMaster;

                        var cellulePremiere = (CellRangeWrapper)((CellRangeWrapper)premiereRange).GetRange(0, 0, 1, 1);
                        string? conditionAddExpression = EQUAL_SEPARATOR + cellulePremiere.Adresse;
                        if (iAlerte.TypeAlerteAvancee == EnumAlerteAvanced.Dates0CetteSemaine)
                            conditionAddExpression += WEEKNUM;
                        else
                            conditionAddExpression += MONTH;

                        conditionalFormatting =
                            cellRange.Worksheet.ConditionalFormattings.AddFormulaExpressionConditionalFormatting(
                                cellRange, conditionAddExpression);
                        break;
                    case EnumAlerteAvanced.TextComprenant:
                        conditionalFormatting = cellRange.Worksheet.ConditionalFormattings
                            .AddTextConditionalFormatting(cellRange,
                                ConditionalFormattingTextCondition.Contains, valeurCondition);
                        break;
                    case EnumAlerteAvanced.TextCommencantPar:
                        conditionalFormatting = cellRange.Worksheet.ConditionalFormattings
                            .AddTextConditionalFormatting(cellRange,
                                ConditionalFormattingTextCondition.Contains, valeurCondition);
                        break;
                    // For this type the threshold is a digit code choosing a time period: "0"
                    // Last7Days, "1" Yesterday, "2" LastWeek, "3" ThisMonth, "4" ThisWeek, "5"
                    // Today, "6" NextMonth, "7" Tomorrow, "8" NextWeek, "9" LastMonth. Any other
                    // value leaves the result null.
                    case EnumAlerteAvanced.TextSeterminantPar:
                        switch (valeurCondition)
                        {
                            case "0":
                                conditionalFormatting = cellRange.Worksheet.ConditionalFormattings
                                    .AddTimePeriodConditionalFormatting(cellRange,
                                        ConditionalFormattingTimePeriod.Last7Days);
                                break;
                            case "1":
                                conditionalFormatting = cellRange.Worksheet.ConditionalFormattings
                                    .AddTimePeriodConditionalFormatting(cellRange,
                                        ConditionalFormattingTimePeriod.Yesterday);
                                break;
                            case "2":
                                conditionalFormatting = cellRange.Worksheet.ConditionalFormattings
                                    .AddTimePeriodConditionalFormatting(cellRange,
                                        ConditionalFormattingTimePeriod.LastWeek);
                                break;
                            case "3":
                                conditionalFormatting = cellRange.Worksheet.ConditionalFormattings
                                    .AddTimePeriodConditionalFormatting(cellRange,
                                        ConditionalFormattingTimePeriod.ThisMonth);
                                break;
                            case "4":
                                conditionalFormatting = cellRange.Worksheet.ConditionalFormattings
                                    .AddTimePeriodConditionalFormatting(cellRange,
                                        ConditionalFormattingTimePeriod.ThisWeek);
                                break;
                            case "5":
                                conditionalFormatting = cellRange.Worksheet.ConditionalFormattings
                                    .AddTimePeriodConditionalFormatting(cellRange,
                                        ConditionalFormattingTimePeriod.Today);
                                break;
                            case "6":
                                conditionalFormatting = cellRange.Worksheet.ConditionalFormattings
                                    .AddTimePeriodConditionalFormatting(cellRange,
                                        ConditionalFormattingTimePeriod.NextMonth);
                                break;
                            case "7":
                                conditionalFormatting = cellRange.Worksheet.ConditionalFormattings
                                    .AddTimePeriodConditionalFormatting(cellRange,
                                        ConditionalFormattingTimePeriod.Tomorrow);
                                break;
                            case "8":
                                conditionalFormatting = cellRange.Worksheet.ConditionalFormattings
                                    .AddTimePeriodConditionalFormatting(cellRange,
                                        ConditionalFormattingTimePeriod.NextWeek);
                                break;
                            case "9":
                                conditionalFormatting = cellRange.Worksheet.ConditionalFormattings
                                    .AddTimePeriodConditionalFormatting(cellRange,
                                        ConditionalFormattingTimePeriod.LastMonth);
                                break;
                        }
                        break;
                    default:
                        break;
                }
            }

            // Only results that are `ConditionalFormatting` instances get `StopIfTrue` true, which
            // stops lower-priority rules on matching cells; a null result is returned as is.
            var conditionalFormattingBase = conditionalFormatting as ConditionalFormatting;
            if (conditionalFormattingBase != null)
                conditionalFormattingBase.StopIfTrue = true;

            return conditionalFormatting;
        }

        /// <summary>
        /// Entry point for highlight alerts. For ReportTotal it first computes the report body,
        /// without header rows or the bottom total, so the rule covers only data cells. It then
        /// applies preset colours or the custom format.
        /// </summary>
        protected override void SetAlerteSurbrillance(IMyRange range, IAlerte iAlerte)
        {
            CellRange cellRange = ((CellRangeWrapper)range).GetRangeDevEx();

            CellRange? cellUnusedRangeReport = null;
            if (iAlerte.AppliqueA == EnumAlerteAppliqueA.ReportTotal)
            {
                Worksheet wb = cellRange.Worksheet;

                // Rows removed at the bottom: 1 for the label line, plus 1 when the total sits at
                // position 2.
                int lastLineListingEntete = 1; // 1 = ligne des libellés
                int lastLigneListingRange = 0;

                if (iAlerte.HasTotal && iAlerte.GetPositionTotal == 1) lastLigneListingRange++;
                if (iAlerte.HasTotal && iAlerte.GetPositionTotal == 2) lastLineListingEntete++;

                // Repérer les bords de colonne du listing via les deux chaînes de caractère des alertes
                // et en déduire le decalage entre le début du range et la zone utilisée pour l'alerte
                int firstColonneListingRange = 0;
                int lastColonneListingRange = 0;
                // For listings the left edge comes from the alert's top-left column and the right
                // edge from the range's last column.
                if (iAlerte.IsListing)
                {
                    if (iAlerte.HasLibelleVisible) lastLigneListingRange++;

                    firstColonneListingRange = iAlerte.IndexColonneCelluleHautGauche;
                    lastColonneListingRange = cellRange.RightColumnIndex + 1;
                }

                // Tables take their column span from the range itself and add their header rows to
                // the top offset.
                if (iAlerte.IsTableau)
                {
                    if (iAlerte.NombreChampsColonne > 0) lastLigneListingRange += iAlerte.NombreChampsColonne;
                    firstColonneListingRange = range.Colonne;
                    lastColonneListingRange = range.Colonne + range.GetNbColonne() - 1;

                    if (iAlerte.HasLibelleColonneVisible) lastLigneListingRange++;
                    if (iAlerte.HasLibelleIndicateurVisible) lastLigneListingRange++;
                }

                // Both column bounds lose 1 to become 0-based; the listing right edge
                // `RightColumnIndex + 1 - 1` stays on the range's last column.
                firstColonneListingRange--;
                lastColonneListingRange--;

                int firstLigneRangeReport = cellRange.TopRowIndex + lastLigneListingRange;
                // Example: a table at B5:D14 (TopRowIndex 4, 10 rows, columns 2 to 4) with 1
                // column field and visible column labels gives a top offset of 2, so FromLTRB(1,
                // 6, 3, 13) is B7:D14.
                int lastLigneRangeReport = cellRange.TopRowIndex + range.GetNbLigne() - lastLineListingEntete;

                cellUnusedRangeReport = wb.Range.FromLTRB(firstColonneListingRange, firstLigneRangeReport,
                    lastColonneListingRange, lastLigneRangeReport);
            }

            // The `!` assumes a rule was created; the preset colour codes below follow the same
            // scheme as `SetAlerteSurbrillanceDouble`.
            var formattingDevEx = GetAlerteSurbrillanceCommune(range, iAlerte, cellUnusedRangeReport)!.Formatting;
            if (!iAlerte.IsFormatPersonnalise)
            {
                switch (iAlerte.FormatAvanced)
                {
                    case 0:
                    case 4:
                        formattingDevEx.Font.Color =
                            Color.FromArgb(156, 0, 6);
                        break;
                    case 1:
                        formattingDevEx.Font.Color =
                            Color.FromArgb(156, 101, 0);
                        break;
                    case 2:
                        formattingDevEx.Font.Color =
                            Color.FromArgb(0, 97, 0);
                        break;
                }

                switch (iAlerte.FormatAvanced)
                {
                    case 0:
                    case 3:
                        formattingDevEx.Fill.BackgroundColor =
                            Color.FromArgb(255, 199, 206);
                        break;
                    case 1:
                        formattingDevEx.Fill.BackgroundColor =
                            Color.FromArgb(255, 235, 156);
                        break;
                    case 2:
                        formattingDevEx.Fill.BackgroundColor
                            = Color.FromArgb(198, 239, 206);
                        break;
                }

                // Here code 5 sets only the colour of the four borders, with no line style.
                if (iAlerte.FormatAvanced == 5)
                {
                    formattingDevEx.Borders.LeftBorder.Color
                        = Color.FromArgb(156, 0, 6);
                    formattingDevEx.Borders.RightBorder.Color
                        = Color.FromArgb(156, 0, 6);
                    formattingDevEx.Borders.TopBorder.Color
                        = Color.FromArgb(156, 0, 6);
                    formattingDevEx.Borders.BottomBorder.Color
                        = Color.FromArgb(156, 0, 6);
                }
            }
            else
            {
                // A custom format is copied property by property by `FormattingOdeur`, and its
                // null properties are left untouched.
                FormattingOdeur(formattingDevEx, iAlerte.Format!);
            }
        }

        /// <summary>
        /// Value alerts: above or below the average, otherwise top or bottom N by rank or percent.
        /// Preset colours or the custom format are applied to the new rule.
        /// </summary>
        protected override void SetAlerteValeur(IMyRange range, IAlerte iAlerte)
        {
            CellRange cellRange = ((CellRangeWrapper)range).GetRangeDevEx();
            if (ExtensionsHelper.IsIn(iAlerte.TypeAlerteAvancee,
                    new[] { EnumAlerteAvanced.ValeurMoyenneSuperieurA, EnumAlerteAvanced.ValeurMoyenneInferieurA }))
            {
                ConditionalFormattingAverageCondition typeCondition;
                if (iAlerte.TypeAlerteAvancee == EnumAlerteAvanced.ValeurMoyenneSuperieurA)
                    typeCondition = ConditionalFormattingAverageCondition.Above;
                else
                    typeCondition = ConditionalFormattingAverageCondition.Below;
                AverageConditionalFormatting conditionnalformat = cellRange.Worksheet
                    .ConditionalFormattings.AddAverageConditionalFormatting(cellRange, typeCondition);
                // The average rule applies the font and fill presets only; border code 5 is
                // handled in the rank branch alone.
                if (!iAlerte.IsFormatPersonnalise)
                {
                    switch (iAlerte.FormatAvanced)
                    {
                        case 0:
                        case 4:
                            conditionnalformat.Formatting.Font.Color =
                                Color.FromArgb(156, 0, 6);
                            break;
                        case 1:
                            conditionnalformat.Formatting.Font.Color =
                                Color.FromArgb(156, 101, 0);
                            break;
                        case 2:
                            conditionnalformat.Formatting.Font.Color =
                                Color.FromArgb(0, 97, 0);
                            break;
                    }

                    switch (iAlerte.FormatAvanced)
                    {
                        case 0:
                        case 3:
                            conditionnalformat.Formatting.Fill.BackgroundColor =
                                Color.FromArgb(255, 199, 206);
                            break;
                        case 1:
                            conditionnalformat.Formatting.Fill.BackgroundColor =
                                Color.FromArgb(255, 235, 156);
                            break;
                        case 2:
                            conditionnalformat.Formatting.Fill.BackgroundColor
                                = Color.FromArgb(198, 239, 206);
                            break;
                    }
                }
                else
                    FormattingOdeur(conditionnalformat.Formatting, iAlerte.Format!);

                // `StopIfTrue` is false for both value rules, so later rules on the same cells
                // still apply.
                conditionnalformat.StopIfTrue = false;
            }
            else
            {
                ConditionalFormattingRankCondition rankCondition;
                // Unlisted alert types fall back to top-by-rank.
                switch (iAlerte.TypeAlerteAvancee)
                {
                    case EnumAlerteAvanced.First_X_Elements:
                        rankCondition = ConditionalFormattingRankCondition.TopByRank;
                        break;
                    case EnumAlerteAvanced.First_X_Pourcent:
                        rankCondition = ConditionalFormattingRankCondition.TopByPercent;
                        break;
                    case EnumAlerteAvanced.Last_X_Elements:
                        rankCondition = ConditionalFormattingRankCondition.BottomByRank;
                        break;
                    case EnumAlerteAvanced.Last_X_Pourcent:
                        rankCondition = ConditionalFormattingRankCondition.BottomByPercent;
                        break;
                    default:
                        rankCondition = ConditionalFormattingRankCondition.TopByRank;
                        break;
                }

                // The rank comes from `GetValeurDetail1()` through `Convert.ToInt32`; "10" with
                // First_X_Pourcent marks the top 10 percent of the range.
                RankConditionalFormatting conditionnalformat = cellRange.Worksheet
                    .ConditionalFormattings.AddRankConditionalFormatting(cellRange, rankCondition,
                        Convert.ToInt32(iAlerte.GetValeurDetail1()));
                if (!iAlerte.IsFormatPersonnalise)
                {
                    switch (iAlerte.FormatAvanced)
                    {
                        case 0:
                        case 4:
                            conditionnalformat.Formatting.Font.Color =
                                Color.FromArgb(156, 0, 6);
                            break;
                        case 1:
                            conditionnalformat.Formatting.Font.Color =
                                Color.FromArgb(156, 101, 0);
                            break;
                        case 2:
                            conditionnalformat.Formatting.Font.Color =
                                Color.FromArgb(0, 97, 0);
                            break;
                    }

                    switch (iAlerte.FormatAvanced)
                    {
                        case 0:
                        case 3:
                            conditionnalformat.Formatting.Fill.BackgroundColor =
                                Color.FromArgb(255, 199, 206);
                            break;
                        case 1:
                            conditionnalformat.Formatting.Fill.BackgroundColor =
                                Color.FromArgb(255, 235, 156);
                            break;
                        case 2:
                            conditionnalformat.Formatting.Fill.BackgroundColor
                                = Color.FromArgb(198, 239, 206);
                            break;
                    }

                    if (iAlerte.FormatAvanced == 5)
                    {
                        conditionnalformat.Formatting.Borders.LeftBorder.Color
                            = Color.FromArgb(156, 0, 6);
                        conditionnalformat.Formatting.Borders.RightBorder.Color
                            = Color.FromArgb(156, 0, 6);
                        conditionnalformat.Formatting.Borders.TopBorder.Color
                            = Color.FromArgb(156, 0, 6);
                        conditionnalformat.Formatting.Borders.BottomBorder.Color
                            = Color.FromArgb(156, 0, 6);
                    }
                }
                else
                    FormattingOdeur(conditionnalformat.Formatting, iAlerte.Format!);

                conditionnalformat.StopIfTrue = false;
            }
        }

        /// <summary>
        /// Data bars run from the automatic minimum to the automatic maximum of the range, in a
        /// colour chosen by the alert type.
        /// </summary>
        protected override void SetAlerteBarre(IMyRange range, IAlerte iAlerte)
        {
            CellRange cellRange = ((CellRangeWrapper)range).GetRangeDevEx();
            ConditionalFormattingCollection conditionalFormattings = cellRange.Worksheet.ConditionalFormattings;

            ConditionalFormattingValue start = conditionalFormattings.CreateValue(ConditionalFormattingValueType.MinMax);
            ConditionalFormattingValue end = conditionalFormattings.CreateValue(ConditionalFormattingValueType.MinMax);

            Color color;
            switch (iAlerte.TypeAlerteAvancee)
            {
                case EnumAlerteAvanced.Bleu:
                    color = Color.FromArgb(99, 142, 198);
                    break;
                case EnumAlerteAvanced.Vert:
                    color = Color.FromArgb(99, 195, 132);
                    break;
                case EnumAlerteAvanced.Rouge:
                    color = Color.FromArgb(255, 85, 90);
                    break;
                case EnumAlerteAvanced.Orange:
                    color = Color.FromArgb(255, 182, 40);
                    break;
                case EnumAlerteAvanced.Jaune:
                    color = Color.FromArgb(0, 138, 239);
                    break;
                case EnumAlerteAvanced.Violet:
                    color = Color.FromArgb(214, 0, 123);
                    break;
                // Types without a colour case take the same colour as Bleu.
                default:
                    color = Color.FromArgb(99, 142, 198);
                    break;
            }

            DataBarConditionalFormatting dataBar = conditionalFormattings.AddDataBarConditionalFormatting(cellRange,
                start, end, color);

            // The cell value is shown or hidden beside the bar according to the alert, and
            // `StopIfTrue` is true for bars.
            dataBar.ShowValue = iAlerte.IsAfficherValeur;
            dataBar.StopIfTrue = true;
        }


        /// <summary>
        /// Two-colour scale: the range minimum gets the first colour and the maximum the second,
        /// with colours taken from the alert type.
        /// </summary>
        protected override void SetAlerteNuance2Couleurs(IMyRange range, IAlerte iAlerte)
        {
            CellRange cellRange = ((CellRangeWrapper)range).GetRangeDevEx();
            (Color couleur1, Color couleur2) = EnumConverter.GetCouleursNuance2Couleurs(iAlerte.TypeAlerteAvancee);

            ConditionalFormattingCollection conditionalFormattings = cellRange.Worksheet.ConditionalFormattings;
            ConditionalFormattingValue min = conditionalFormattings.CreateValue(ConditionalFormattingValueType.MinMax);
            ConditionalFormattingValue max = conditionalFormattings.CreateValue(ConditionalFormattingValueType.MinMax);

            ColorScale2ConditionalFormatting conditionnal =
                conditionalFormattings.AddColorScale2ConditionalFormatting(cellRange, min, couleur1, max, couleur2);

            conditionnal.StopIfTrue = true;
        }

        /// <summary>
        /// Three-colour scale with automatic ends and a midpoint at the 50th percent, each point
        /// with its own colour.
        /// </summary>
        protected override void SetAlerteNuance3Couleurs(IMyRange range, IAlerte iAlerte)
        {
            CellRange cellRange = ((CellRangeWrapper)range).GetRangeDevEx();
            (Color couleur1, Color couleur2, Color couleur3) =
                EnumConverter.GetCouleursNuance3Couleurs(iAlerte.TypeAlerteAvancee);

            ConditionalFormattingCollection conditionalFormattings = cellRange.Worksheet.ConditionalFormattings;
            ConditionalFormattingValue min = conditionalFormattings.CreateValue(ConditionalFormattingValueType.MinMax);
            ConditionalFormattingValue middle =
                conditionalFormattings.CreateValue(ConditionalFormattingValueType.Percent, "50");
            ConditionalFormattingValue max = conditionalFormattings.CreateValue(ConditionalFormattingValueType.MinMax);

            ColorScale3ConditionalFormatting conditionnal =
                conditionalFormattings.AddColorScale3ConditionalFormatting(cellRange, min, couleur1, middle, couleur2,
                    max, couleur3);

            conditionnal.StopIfTrue = true;
        }

        /// <summary>
        /// Icon sets with `nbElement` icons. The thresholds are listed lowest first: one start
        /// value, then `nbElement - 1` further values.
        /// </summary>
        protected override void SetAlerteIcone(IMyRange range, IAlerte iAlerte)
        {
            CellRange cellRange = ((CellRangeWrapper)range).GetRangeDevEx();

            ConditionalFormattingCollection conditionalFormattings = cellRange.Worksheet.ConditionalFormattings;
            int nbElement = EnumAlerteAvancedHelper.GetNbElement(iAlerte.TypeAlerteAvancee);

            List<ConditionalFormattingIconSetValue> iconSetValues = new List<ConditionalFormattingIconSetValue>();
            ConditionalFormattingIconSetValue firstValue;
            // Automatic mode starts at `ValeurInterval` percent. Manual mode starts at
            // `int.MinValue`, so every value gets at least the lowest icon.
            if (iAlerte.IsFormatAutomatique)
                firstValue = conditionalFormattings.CreateIconSetValue(ConditionalFormattingValueType.Percent,
                    ValeurInterval, ConditionalFormattingValueOperator.GreaterOrEqual);
            else
                firstValue = conditionalFormattings.CreateIconSetValue(
                    GetTypeAlerteIcone(iAlerte, nbElement - 1),
                    int.MinValue.ToString(), ConditionalFormattingValueOperator.GreaterOrEqual);

            iconSetValues.Add(firstValue);

            ConditionalFormattingIconSetValue value;
            // Automatic thresholds use integer division: 3 icons give 33 and 66 percent. Manual
            // thresholds are read backwards, so with 3 icons i = 1 reads index 2 and i = 2 reads
            // index 1, with commas turned into dots.
            for (int i = 1; i < nbElement; i++)
            {
                if (iAlerte.IsFormatAutomatique)
                    value = conditionalFormattings.CreateIconSetValue(ConditionalFormattingValueType.Percent,
                        (i * 100 / nbElement).ToString(),
                        ConditionalFormattingValueOperator.GreaterOrEqual);
                else
                    value = conditionalFormattings.CreateIconSetValue(
                        GetTypeAlerteIcone(iAlerte, nbElement - i),
                        iAlerte.GetValeurIcone(nbElement - i).Replace(',', '.'),
                        ConditionalFormattingValueOperator.GreaterOrEqual);
                iconSetValues.Add(value);
            }

            IconSetConditionalFormatting icon = conditionalFormattings
                .AddIconSetConditionalFormatting(cellRange, EnumConverter.ToDevExpress(iAlerte.TypeAlerteAvancee),
                    iconSetValues.ToArray());
            // The icon order can be reversed, the value can be hidden, and `StopIfTrue` stays
            // false so other rules still apply.
            icon.Reversed = iAlerte.IsInverseIcone;
            icon.ShowValue = iAlerte.IsAfficherValeur;

            icon.StopIfTrue = false;
        }

        /// <summary>
        /// Pastes formats, number formats, borders and column widths from the source onto the
        /// target; values and formulas of the target are left as they are.
        /// </summary>
        protected override void CopierFormat(IMyRange rangeACopier, IMyRange rangeAFormater)
        {
            CellRangeWrapper focus = (CellRangeWrapper)rangeACopier;
            ((CellRangeWrapper)rangeAFormater).GetRangeDevEx().CopyFrom(focus.GetRangeDevEx(),
                PasteSpecial.Formats | PasteSpecial.NumberFormats | PasteSpecial.Borders | PasteSpecial.ColumnWidths);
        }

        /// <summary>
        /// The threshold of the icon at `index` is a percentage or a plain number, as the alert
        /// says.
        /// </summary>
        private static ConditionalFormattingValueType GetTypeAlerteIcone(IAlerte iAlerte, int index)
        {
            return iAlerte.GetTypeIconeIsPourcentage(index)
                ? ConditionalFormattingValueType.Percent
                : ConditionalFormattingValueType.Number;
        }

        /// <summary>
        /// Copies a custom format into a conditional rule. Each null property leaves the rule's
        /// setting as it is; a transparent back colour removes the fill pattern instead of painting
        /// it.
        /// </summary>
        private static void FormattingOdeur(Formatting FormatODE, IReadOnlyFormat format)
        {
            if (format.BackColor != null)
            {
                if (format.BackColor == Color.Transparent)
                {
                    FormatODE.Fill.PatternType = PatternType.None;
                }
                else
                {
                    FormatODE.Fill.PatternType = PatternType.Solid;

                    FormatODE.Fill.BackgroundColor = (Color)format.BackColor;
                }
            }

            if (format.IsGras != null)
                FormatODE.Font.Bold = (bool)format.IsGras;
            if (format.IsItalic != null)
                FormatODE.Font.Italic = (bool)format.IsItalic;
            if (format.IsSouligne != null)
                FormatODE.Font.UnderlineType =
                    (bool)format.IsSouligne ? UnderlineType.Single : UnderlineType.None;
            if (format.IsBarre != null)
                FormatODE.Font.Strikethrough = (bool)format.IsBarre;

            // Black and every other fore colour end with the same assignment: the format's colour
            // is written to the font.
            if (format.ForeColor != null)
            {
                if (format.ForeColor == Color.Black)
                {
                    FormatODE.Font.Color = Color.Black;
                }
                else
                {
                    FormatODE.Font.Color = (Color)format.ForeColor;
                }
            }
        }

        /// <summary>
        /// The identifiers are addresses on the reference range's sheet. They are merged into one
        /// range and formatted in a single pass; an empty list gives a null union.
        /// </summary>
        protected override void FormaterRange(IMyRange reference, IReadOnlyList<string> identifiantsCellule, IReadOnlyFormat format)
        {
            Worksheet worksheet = ((CellRangeWrapper)reference).GetRangeDevEx().Worksheet;
            var cellRanges = identifiantsCellule.Select(identifiant => worksheet.Range[identifiant]).ToList();
            CellRange unionRange = GetRangeUnion(cellRanges)!;
            FormaterMyRange(unionRange, format);
        }

        /// <summary>
        /// Unlisted border values throw an `InterneException` naming the value.
        /// </summary>
        private static BorderLineStyle GetBorderStyleTableur(EnumEpaisseurBordure bordStyle)
        {
            return bordStyle switch
            {
                EnumEpaisseurBordure.BordureFine => BorderLineStyle.Thin,
                EnumEpaisseurBordure.BordureMoyenne => BorderLineStyle.Medium,
                EnumEpaisseurBordure.BordureEpaisse => BorderLineStyle.Thick,
                EnumEpaisseurBordure.AucuneBordure => BorderLineStyle.None,
                EnumEpaisseurBordure.Tireté => BorderLineStyle.Dashed,
                EnumEpaisseurBordure.BordureFinePointillee => BorderLineStyle.DashDot,
                EnumEpaisseurBordure.TiretéFinPointillé => BorderLineStyle.DashDotDot,
                EnumEpaisseurBordure.TiretéMoyen => BorderLineStyle.MediumDashed,
                EnumEpaisseurBordure.BordureMoyennePointillee => BorderLineStyle.MediumDashDot,
                EnumEpaisseurBordure.TiretéMoyenPointillé => BorderLineStyle.MediumDashDotDot,
                EnumEpaisseurBordure.Point => BorderLineStyle.Dotted,
                EnumEpaisseurBordure.DoubleLigne => BorderLineStyle.Double,
                _ => throw new MyCore.FW.Classe.InterneException("Enumération non developpée" + bordStyle),
            };
        }

        /// <summary>
        /// Decides whether a requested border may be written over the current one. A current None
        /// or Thin accepts any request except AucuneBordure; a current Medium accepts neither
        /// AucuneBordure nor BordureFine; every other current style refuses. A request for
        /// AucuneBordure always gives false.
        /// </summary>
        private static bool IsBordCorrespondingToRange(Border border, EnumEpaisseurBordure bordStyle)
        {
            BorderLineStyle borderLineStyle = border.LineStyle;
            if (borderLineStyle == BorderLineStyle.None && bordStyle != EnumEpaisseurBordure.AucuneBordure)
            {
                return true;
            }

            if (borderLineStyle == BorderLineStyle.Thin && bordStyle != EnumEpaisseurBordure.AucuneBordure)
            {
                return true;
            }

            if (borderLineStyle == BorderLineStyle.Medium && bordStyle != EnumEpaisseurBordure.AucuneBordure &&
                bordStyle != EnumEpaisseurBordure.BordureFine)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Applies a format inside a `BeginUpdateFormatting`/`EndUpdateFormatting` pair so
        /// DevExpress applies all changes at once; skipping `EndUpdateFormatting` would leave them
        /// unapplied.
        /// </summary>
        private static void FormaterMyRange(CellRange rangeToFormat, IReadOnlyFormat format)
        {
            var formatSource = rangeToFormat.BeginUpdateFormatting();

            #region Bordure

            Borders borders = formatSource.Borders;
            Border borderLeftBorder = borders.LeftBorder;
            Border borderRightBorder = borders.RightBorder;
            Border borderTopBorder = borders.TopBorder;
            Border borderBottomBorder = borders.BottomBorder;
            Border borderInsideHorizontalBorders = borders.InsideHorizontalBorders;
            Border borderInsideVerticalBorders = borders.InsideVerticalBorders;

            // Each side is written only when the format gives a value and
            // `IsBordCorrespondingToRange` accepts it over the current border.
            var isInsideHorizontal = format.BordIH != null && IsBordCorrespondingToRange(borderInsideHorizontalBorders, (EnumEpaisseurBordure)format.BordIH);
            var isInsideVertical = format.BordIV != null && IsBordCorrespondingToRange(borderInsideVerticalBorders, (EnumEpaisseurBordure)format.BordIV);
            var isLeft = format.BordG != null && IsBordCorrespondingToRange(borderLeftBorder, (EnumEpaisseurBordure)format.BordG);
            var isRight = format.BordD != null && IsBordCorrespondingToRange(borderRightBorder, (EnumEpaisseurBordure)format.BordD);
            var isTop = format.BordH != null && IsBordCorrespondingToRange(borderTopBorder, (EnumEpaisseurBordure)format.BordH);
            var isBottom = format.BordB != null && IsBordCorrespondingToRange(borderBottomBorder, (EnumEpaisseurBordure)format.BordB);

            var isAllBorders = isTop && isBottom && isLeft && isRight && isInsideHorizontal && isInsideVertical;
            var bordures = new List<EnumEpaisseurBordure?>
            {
                format.BordH,
                format.BordB,
                format.BordG,
                format.BordD,
                format.BordIH,
                format.BordIV
            };
            var boolOutSideborders = isTop && isBottom && isLeft && isRight;
            var bords = new List<EnumEpaisseurBordure?>
            {
                format.BordH,
                format.BordB,
                format.BordG,
                format.BordD
            };

            var boolInsideborders = isInsideHorizontal && isInsideVertical;
            var borderInside = new List<EnumEpaisseurBordure?>
            {
                format.BordIH,
                format.BordIV
            };
            // All six sides accepted with equal thicknesses: one `SetAllBorders` call using
            // BordH's style and the border colour, black when none is given.
            if (isAllBorders && EnumEpaisseurBordureHelper.IsEpaisseurBordureIdentiques(bordures))
            {
                rangeToFormat.Borders.SetAllBorders(format.BorderColor ?? Color.Black,
                    GetBorderStyleTableur((EnumEpaisseurBordure)format.BordH!));
            }
            else
            {
                // Otherwise the four outer sides are set together when all are accepted and equal,
                // or else one by one; each side gets its colour only when `BorderColor` is set.
                if (boolOutSideborders && EnumEpaisseurBordureHelper.IsEpaisseurBordureIdentiques(bords))
                {
                    rangeToFormat.Borders.SetOutsideBorders(format.BorderColor ?? Color.Black,
                        GetBorderStyleTableur((EnumEpaisseurBordure)format.BordH!));
                }
                else
                {
                    if (isLeft)
                    {
                        borderLeftBorder.LineStyle = GetBorderStyleTableur((EnumEpaisseurBordure)format.BordG!);
                        if (format.BorderColor != null) borderLeftBorder.Color = (Color)format.BorderColor;
                    }

                    if (isRight)
                    {
                        borderRightBorder.LineStyle = GetBorderStyleTableur((EnumEpaisseurBordure)format.BordD!);
                        if (format.BorderColor != null) borderRightBorder.Color = (Color)format.BorderColor;
                    }

                    if (isTop)
                    {
                        borderTopBorder.LineStyle = GetBorderStyleTableur((EnumEpaisseurBordure)format.BordH!);
                        if (format.BorderColor != null) borderTopBorder.Color = (Color)format.BorderColor;
                    }

                    if (isBottom)
                    {
                        borderBottomBorder.LineStyle = GetBorderStyleTableur((EnumEpaisseurBordure)format.BordB!);
                        if (format.BorderColor != null) borderBottomBorder.Color = (Color)format.BorderColor;
                    }
                }

                // Inner borders follow the same rule: set together when both are accepted and
                // equal, else individually.
                if (boolInsideborders && EnumEpaisseurBordureHelper.IsEpaisseurBordureIdentiques(borderInside))
                {
                    rangeToFormat.SetInsideBorders(format.BorderColor ?? Color.Black,
                        GetBorderStyleTableur((EnumEpaisseurBordure)format.BordIH!));
                }
                else
                {
                    if (isInsideHorizontal)
                    {
                        borderInsideHorizontalBorders.LineStyle =
                            GetBorderStyleTableur((EnumEpaisseurBordure)format.BordIH!);
                        if (format.BorderColor != null) borderInsideHorizontalBorders.Color = (Color)format.BorderColor;
                    }

                    if (isInsideVertical)
                    {
                        borderInsideVerticalBorders.LineStyle = GetBorderStyleTableur((EnumEpaisseurBordure)format.BordIV!);
                        if (format.BorderColor != null) borderInsideVerticalBorders.Color = (Color)format.BorderColor;
                    }
                }
            }
            #endregion

            // Font properties are copied only when not null, so a null in the format keeps the
            // cell's current value.
            int? Size = format.Size;
            if (Size != null)
                formatSource.Font.Size = (int)format.Size;
            bool? IsGras = format.IsGras;
            if (IsGras != null)
                formatSource.Font.Bold = (bool)format.IsGras;
            Color? ForeColor = format.ForeColor;
            if (ForeColor != null)
                formatSource.Font.Color = (Color)format.ForeColor;
            bool? IsItalic = format.IsItalic;
            if (IsItalic != null)
                formatSource.Font.Italic = (bool)format.IsItalic;
            bool? IsSouligne = format.IsSouligne;
            if (IsSouligne != null)
                formatSource.Font.UnderlineType =
                    (bool)format.IsSouligne ? UnderlineType.Single : UnderlineType.None;
            bool? IsBarre = format.IsBarre;
            if (IsBarre != null)
                formatSource.Font.Strikethrough = (bool)format.IsBarre;
            if (format.Horz != null)
                formatSource.Alignment.Horizontal = AlignmentHorizontalConverter.GetHorizontalAlignmentDx(format.Horz.Value);
            if (format.Vert != null)
                formatSource.Alignment.Vertical = AlignmentVerticalConverter.GetVerticalAlignmentDx(format.Vert.Value);
            int? Degre = format.Degre;
            if (Degre != null) formatSource.Alignment.RotationAngle = (int)format.Degre;
            // Wrapping is always assigned: a null `RenvoiL` turns it off.
            formatSource.Alignment.WrapText = format.RenvoiL ?? false;
            Color? backColor = format.BackColor;
            if (backColor != null)
            {
                // A transparent back colour removes the fill pattern; any other colour sets a
                // solid pattern in that colour.
                if (format.BackColor == Color.Transparent)
                {
                    formatSource.Fill.PatternType = PatternType.None;
                }
                else
                {
                    formatSource.Fill.BackgroundColor = (Color)format.BackColor;
                    formatSource.Fill.PatternType = PatternType.Solid;
                }
            }

            // An empty font name keeps the current font.
            if (!string.IsNullOrEmpty(format.FontName))
                formatSource.Font.Name = format.FontName;

            Color? ForeColor1 = format.ForeColor;
            if (ForeColor1 != null)
                formatSource.Font.Color = (Color)format.ForeColor;
            rangeToFormat.EndUpdateFormatting(formatSource);
        }

        /// <summary>
        /// Applies number masks. The first array index (`col`, up to `Largeur`) is added to the
        /// sheet row and the second to the column: from C5, `col` 1 and `row` 2 address row index
        /// 5, column index 4, which is E6.
        /// </summary>
        protected override void AffecterMasque(IMyRange cellule, ITableauTableurSimple<IReadOnlyCelluleTableur> tableauDeCellule)
        {

            Worksheet vWs = ((CellRangeWrapper)cellule).GetRangeDevEx().Worksheet;

            for (int col = 0; col < tableauDeCellule.Largeur; col++)
                for (int row = 0; row < tableauDeCellule.Hauteur; row++)
                {
                    IReadOnlyCelluleTableur? valeurCellule = tableauDeCellule[col, row];

                    // Cells without a mask are skipped; the `?.` also skips null cells.
                    if (string.IsNullOrEmpty(valeurCellule?.Masque)) continue;

                    if (valeurCellule.Valeur is string { } txtValeur && txtValeur.StartsWith(EQUAL_SEPARATOR, StringComparison.Ordinal))
                    {
                        // A formula with a composite mask gets it with the General token replaced
                        // by `SKIP_CHARACTER_DEFAULT_FORMAT`.
                        if (valeurCellule.Masque != TraductionMasqueGeneral)
                        {
                            var masqueFormule = valeurCellule.Masque!.Replace(TraductionMasqueGeneral,
                                SKIP_CHARACTER_DEFAULT_FORMAT, StringComparison.Ordinal);
                            vWs.Cells[col + (cellule.Ligne - 1), row + (cellule.Colonne - 1)].NumberFormat = masqueFormule;
                            continue;
                        }

                        // For a formula with only the General mask, the formula text is saved, the
                        // cell value is replaced by `new DateTime()` (`DateTime.MinValue`), and
                        // the formula is written back. The formula is kept, but it goes through
                        // one value write.
                        var worksheetCell = vWs.Cells[col + (cellule.Ligne - 1), row + (cellule.Colonne - 1)];

                        // Use temp string for faster cell value copy
                        var formulaSendedPrecedent = worksheetCell.FormulaInvariant;
                        worksheetCell.Value = new DateTime();
                        worksheetCell.FormulaInvariant = formulaSendedPrecedent;
                        continue;
                    }

                    // Non-formula cells with the General mask get "dd/MM/yyyy"; others get the
                    // mask with the General token replaced.
                    var masque = valeurCellule.Masque == TraductionMasqueGeneral
                        ? @"dd/MM/yyyy"
                        : valeurCellule.Masque!.Replace(TraductionMasqueGeneral, SKIP_CHARACTER_DEFAULT_FORMAT,
                            StringComparison.Ordinal);
                    // Masks the cell cannot take are ignored, so one bad mask does not stop the
                    // loop.
                    try
                    {
                        //pour les valeurs FALSE, TRUE ou pour les latitudes et variables non numeriques, on ne formate pas
                        vWs.Cells[col + (cellule.Ligne - 1), row + (cellule.Colonne - 1)].NumberFormat = masque;
                    }
                    catch (Exception)
                    {
                        // ignored
                    }
                }
        }

        /// <summary>
        /// Writes values with the same index mapping as `AffecterMasque`: the first index drives
        /// the row offset from the target cell and the second the column offset. Null cells are
        /// skipped.
        /// </summary>
        protected override void AffecterValeurs(ITableauTableurSimple<IReadOnlyCelluleTableur> tableauDeCellule, IMyRange cellule)
        {
            string? strRange;
            Cell cell;

            var vWs = ((CellRangeWrapper)cellule).GetRangeDevEx().Worksheet;

            for (var col = 0; col < tableauDeCellule.Largeur; col++)
                for (var row = 0; row < tableauDeCellule.Hauteur; row++)
                {
                    IReadOnlyCelluleTableur? valeurCellule = tableauDeCellule[col, row];
                    if (valeurCellule == null) continue;
                    cell = vWs.Cells[col + (cellule.Ligne - 1), row + (cellule.Colonne - 1)];
                    var valeurObject = valeurCellule.Valeur;
                    // The value becomes a string once for the formula and text tests; text over
                    // 32767 characters, the Excel cell limit, is cut to that length.
                    strRange = MyCore.FW.Helper.StringHelper.ToSecureString(valeurObject);
                    if (strRange.Length > 32767) strRange = strRange.Substring(0, 32767);
                    // A string starting with '=' is written as a formula unless the cell's mask is
                    // the skip marker, in which case it falls through to the text path.
                    if (valeurCellule.Masque != SKIP_CHARACTER_DEFAULT_FORMAT  // Not T
                        && !string.IsNullOrEmpty(strRange)
                        && strRange[0] == '=')
                    {
                        // R1C1 style is switched on only when the formula text holds one of the
                        // three marker constants, and the `finally` restores the previous setting
                        // even if the assignment throws.
                        var initialR1C1 = _workbook.DocumentSettings.R1C1ReferenceStyle;
                        try
                        {
                            _workbook.DocumentSettings.R1C1ReferenceStyle =
                                strRange.Contains(LINE_CODE_BEGIN, StringComparison.OrdinalIgnoreCase) ||
                                strRange.Contains(LINE_BEGIN_R1C1, StringComparison.OrdinalIgnoreCase) ||
                                strRange.Contains(LINE_END_R1C1, StringComparison.OrdinalIgnoreCase);
                            cell.FormulaInvariant = strRange;
                        }
                        finally
                        {
                            _workbook.DocumentSettings.R1C1ReferenceStyle = initialR1C1;
                        }
                    }
                    else if (valeurObject is string)
                    {
                        //si on veut un passage en string et que la valeur peut etre int, on convertit de suite en int pour pouvoir mettre un masque,
                        // si on fait une condition sur le masque =T et que la chaine est un int, le masque numerique n'est pas pris en compte
                        if (valeurCellule.Masque != SKIP_CHARACTER_DEFAULT_FORMAT && int.TryParse(strRange, out var valeurInt))
                        {
                            cell.SetValue(valeurInt);
                        }
                        else
                        {
                            // `needWrap` is computed before the write and only turns wrapping on
                            // when the text has a line feed; it never turns wrapping off.
                            var needWrap = MyCore.FW.Helper.StringHelper.ToSecureString(valeurObject).Contains(LINE_FEED, StringComparison.OrdinalIgnoreCase) && !cell.Alignment.WrapText;

                            cell.SetValue(strRange);

                            //wrap text => pour les valeurs à la ligne auto
                            if (needWrap)
                            {
                                cell.Alignment.WrapText = true;
                            }
                        }
                    }
                    else
                    {
                        // Non-string values such as numbers, dates and booleans go to `SetValue`
                        // unchanged.
                        cell.SetValue(valeurObject);
                    }
                }
        }

        /// <summary>
        /// Clears formats and swallows any exception, so clearing is best-effort.
        /// </summary>
        protected override void ViderFormat(IMyRange range)
        {
            try
            {
                ((CellRangeWrapper)range).GetRangeDevEx().ClearFormats();
            }
            catch (Exception)
            {
                // ignored
            }
        }

        #region Fonction

        /// <summary>
        /// The base call takes (row offset, column offset, height, width), so `offsetHauteur` moves
        /// down and `largeur` sets the width. Example: B2 with largeur 3, hauteur 2 and both
        /// offsets 1 gives C3:E4.
        /// </summary>
        public override IMyRange GetRange(IMyRange range, int largeur, int hauteur, int offsetLargeur, int offsetHauteur)
        {
            var rangeChamp = range.GetRange(offsetHauteur, offsetLargeur, hauteur, largeur);
            return RangeRegistry.WorkbookMyRange(((CellRangeWrapper)rangeChamp).GetRangeDevEx(), null);
        }

        /// <summary>
        /// Autofits from the range's first column to the column one past its last: Colonne 2 with 3
        /// columns gives "B" + `VirguleFr` + "E".
        /// </summary>
        protected override void Autofit(IMyRange range)
        {
            CellRangeWrapper vRange = (CellRangeWrapper)range;
            //calcul du premier index en lettre
            var premiereColonne = TableurHelper.GetLettreDuNumero(vRange.Colonne);
            var derniereColonne = TableurHelper.GetLettreDuNumero(vRange.Colonne + vRange.GetNbColonne());
            vRange.GetRangeDevEx().Worksheet[premiereColonne + VirguleFr + derniereColonne].AutoFitColumns();
        }

        /// <summary>
        /// Adds a workbook-level name, first trimming rows that must not belong to it. A timestamp
        /// drops the last row; a listing label without a field-name zone drops the first row.
        /// </summary>
        public override void AffecterZone(IMyRange range, string nomZone, bool hasZoneNomChamp, bool isHorodate,
            bool isAfficheLibelleListing)
        {
            //si pas de nom champ ou un horodate ou libellé listing alors on enleve les assiettes correspondant a la definition de nom de zone
            CellRangeWrapper rangeEnleverAssiette = (CellRangeWrapper)range;
            if (isHorodate || (!hasZoneNomChamp && isAfficheLibelleListing))
            {
                var larguerange = rangeEnleverAssiette.GetRangeDevEx().ColumnCount;
                var hauteurrange = rangeEnleverAssiette.GetRangeDevEx().RowCount;
                var offsetGauche = 0;
                if (isHorodate) hauteurrange = hauteurrange - 1;

                if (!hasZoneNomChamp && isAfficheLibelleListing)
                {
                    // `offsetGauche` goes into `GetRange`'s row-offset parameter, so it moves the
                    // start down one row. A1:C10 with both cases gives A2:C9.
                    offsetGauche = 1;
                    hauteurrange = hauteurrange - 1;
                }

                rangeEnleverAssiette = (CellRangeWrapper)GetRange(rangeEnleverAssiette, larguerange, hauteurrange,
                    0, offsetGauche);
            }

            // On ajoute le nom de zone
            _workbook.DefinedNames.Add(nomZone, rangeEnleverAssiette.AdresseAbsolue);
        }

        /// <summary>
        /// Lists described charts and cell comments of non-hidden sheets, optionally for one sheet
        /// matched without case and with apostrophes trimmed. On each sheet the charts come first
        /// (alternative text only), then the comments; `comparateurFunc` filters on the text.
        /// </summary>
        protected override IEnumerable<Tuple<IMyRange, string>> InterneEnumererCommentaires(string? nomfeuille = null, Func<string, bool>? comparateurFunc = null)
        {
            List<Worksheet> listeFeuilleAllVisible = GetFeuilles(false).ToList();
            List<Tuple<IMyRange, string>> lstRetour = new List<Tuple<IMyRange, string>>();
            foreach (Worksheet worksheet in listeFeuilleAllVisible.Distinct())
            {
                if (!string.IsNullOrEmpty(nomfeuille) &&
                    !string.Equals(worksheet.Name, nomfeuille.Trim('\''), StringComparison.OrdinalIgnoreCase))
                    continue;
                foreach (Chart chartToImport in worksheet.Charts)
                {
                    if (string.IsNullOrEmpty(chartToImport.AlternativeText)) continue;
                    var dummy = new Tuple<IMyRange, string>(
                        RangeRegistry.WorkbookMyRange(chartToImport.TopLeftCell, chartToImport),
                        chartToImport.AlternativeText);
                    if (comparateurFunc == null || comparateurFunc(dummy.Item2))
                        lstRetour.Add(dummy);
                }
                foreach (var cellToImport in worksheet.Comments)
                {
                    var dummy = new Tuple<IMyRange, string>(
                        RangeRegistry.WorkbookMyRange(worksheet.Range[cellToImport.Reference], null),
                        cellToImport.Text);
                    if (comparateurFunc == null || comparateurFunc(dummy.Item2))
                        lstRetour.Add(dummy);
                }
            }
            return lstRetour;
        }

        /// <summary>
        /// Clears a report's area before it is rewritten and returns the sparkline style found
        /// there, or null. Nothing is done for autonomous chart ranges or for reports with no rows
        /// or columns.
        /// </summary>
        public override IProprieteSparkline? NettoyageRangeTableau(IMyRange range, IReportDeTableur report, bool isViderFormat,
            bool isUnMerge, bool hasReportTitre, bool hasDrill)
        {
            if (range.IsPourGraphAutonome) //on est sur un range temp de graphe autonome, on n'a pas besoin de faire de ménage = ne fait rien
                return null;

            SparklineProperties? sparklineProperties = null;
            if (report.NombreLigne > 0 && report.NombreColonne > 0)
            {
                CellRangeWrapper reportRange = (CellRangeWrapper)range;
                // The values area starts `DecalageLigne` rows and `DecalageColonne` columns before
                // the report range and spans the report's size.
                CellRangeWrapper rangeValues = (CellRangeWrapper)reportRange.GetRange(-report.DecalageLigne, -report.DecalageColonne,
                    report.NombreLigne, report.NombreColonne);
                CellRange rangeToClear;
                if (hasReportTitre)
                {
                    // With a title, the row `DecalageTitre` rows above the values is joined to the
                    // area to clear.
                    CellRangeWrapper rangeTitle = (CellRangeWrapper)range
                                                           .GetRange(-report.DecalageLigne - report.DecalageTitre, -report.DecalageColonne,
                                                               1, report.NombreColonne);
                    rangeToClear = GetRangeUnion(new List<CellRange> { rangeValues.GetRangeDevEx(), rangeTitle.GetRangeDevEx() })!;
                }
                else
                {
                    rangeToClear = rangeValues.GetRangeDevEx();
                }

                // The sparkline style is read before clearing, because clearing would remove the
                // group it comes from.
                if (IsSupportSparklines)
                {
                    SparklineGroup? sparklineGroup = GetSparklineGroup(rangeValues);
                    if (sparklineGroup != null)
                    {
                        sparklineProperties = new SparklineProperties(sparklineGroup);
                    }
                }

                // Order of clean-up: clear contents, remove comment links, clear formats when
                // asked, drop the zone name and the listing names, then remove conditional formats
                // over the report range.
                ViderRange(RangeRegistry.WorkbookMyRange(rangeToClear, null), isViderFormat, isUnMerge, hasDrill);

                //on supprime les liens sur les commentaires
                reportRange.SupprimerCommentaire();

                //on vide forcement les formats
                if (isViderFormat)
                    rangeToClear.Clear();

                //on supprime la zone nom
                if (!string.IsNullOrEmpty(report.NomZone))
                    _workbook.DefinedNames.Remove(report.NomZone);
                //on supprime les nom de zone listing
                foreach (string? nomZoneListing in report.NomsZonesListing
                    .Where(nomZoneListing => !string.IsNullOrEmpty(nomZoneListing)))
                    _workbook.DefinedNames.Remove(nomZoneListing);

                //on supprime les mises en forme conditionnel pour les alertes
                reportRange.GetRangeDevEx().Worksheet.ConditionalFormattings.Remove(reportRange.GetRangeDevEx());
            }

            return sparklineProperties;
        }

        /// <summary>
        /// Finds the sparkline group containing the first cell of the values range; null when there
        /// is none.
        /// </summary>
        private static SparklineGroup? GetSparklineGroup(CellRangeWrapper rangeValues)
        {
            return rangeValues.GetRangeDevEx().Worksheet.SparklineGroups.GetSparklineGroup(rangeValues.GetRangeDevEx()[0]);
        }

        /// <summary>
        /// One range comes back unchanged, an empty list gives null, and more ranges are joined two
        /// by two with `Union`.
        /// </summary>
        private static CellRange? GetRangeUnion(IReadOnlyList<CellRange> cellRanges)
        {
            if (cellRanges.Count == 1)
                return cellRanges[0];
            if (cellRanges.Count == 0) return null;

            return cellRanges.Aggregate((c1, c2) => c1.Union(c2));
        }

        /// <summary>
        ///     Calcul de toutes les formules du document.
        /// </summary>
        public override void Calculate()
        {
            // Recalculates every formula in the workbook.
            _workbook.CalculateFull();
        }

        #endregion

        #region Classeur

        /// <summary>
        ///     Nom de Fichier de classeur excel
        /// </summary>
        public override string NomClasseur
        {
            // Stream-opened workbooks report their stream name; others take the file name from
            // `_workbook.Path`.
            get => PathHelper.GetNomFichier(_nomStream ?? _workbook.Path, true);
        }

        /// <summary>
        ///     emplacement du fichier de classeur excel
        /// </summary>
        public override string CheminClasseur => _workbook.Path;

        /// <summary>
        ///     enregistre le classeur dans le format demandé
        /// </summary>
        /// <param name="cheminDestination"></param>
        /// <param name="format"></param>
        /// <param name="options"></param>
        public override void EnregistrerSous(string cheminDestination, EnumFormat format, OptionsCSV options)
        {
            // The workbook culture is set to the current culture before each save, as in every
            // save method below.
            _workbook.Options.Culture = CultureInfo.CurrentCulture;

            switch (format)
            {
                case EnumFormat.xlWorkbookDefault:
                    // The saved format is derived from the destination's extension.
                    _workbook.SaveDocument(cheminDestination, EnumConverter.ToDevExpress(cheminDestination));
                    break;

                case EnumFormat.xlHtml:
                    // The last five characters are removed, so "out/rapport.xlsx" becomes
                    // "out/rapport". Each sheet then gets "out/rapport" + `EXCEL_SEPARATOR` + the
                    // sheet name + ".html".
                    var extensionHtml = cheminDestination.Substring(0, cheminDestination.Length - 5); //on retire le .xlsx en trop
                    foreach (var worksheet in _workbook.Worksheets)
                        _workbook.ExportToHtml(extensionHtml + EXCEL_SEPARATOR + worksheet.Name + ".html", worksheet);
                    break;

                case EnumFormat.PDF:
                    _workbook.ExportToPdf(cheminDestination);
                    break;

                case EnumFormat.CSV:
                    // CSV export first applies the separators, quoting and encoding from
                    // `options`.
                    InitialiserExportOptionsCsv(_workbook, options);
                    _workbook.SaveDocument(cheminDestination, DocumentFormat.Csv);
                    break;

                default:
                    // Formats without a case throw an `InterneException`.
                    throw new MyCore.FW.Classe.InterneException("Format non developpé" + format);
            }
        }

        public override void EnregistrerStream(Stream stream)
        {
            _workbook.Options.Culture = CultureInfo.CurrentCulture;

            // Streams are always written as xlsx.
            _workbook.SaveDocument(stream, DocumentFormat.Xlsx);
        }

        public override void EnregistrerCopieSous(string cheminDestination)
        {
            _workbook.Options.Culture = CultureInfo.CurrentCulture;
            // No format is passed, so the library derives it from the destination path.
            _workbook.SaveDocument(cheminDestination);
        }

        /// <summary>
        ///     sauvegarde le fichier
        /// </summary>
        public override void Enregistrer()
        {
            _workbook.Options.Culture = CultureInfo.CurrentCulture;

            // Saves back to the current path in the format derived from its extension.
            _workbook.SaveDocument(CheminClasseur, EnumConverter.ToDevExpress(CheminClasseur));
        }

        public override void MettreAJourIconeBarreOutil()
        {
        }

        #endregion

        #region Autre

        /// <summary>
        ///     libere l'insatance dans les workgroup par exemple
        /// </summary>
        public override void LibererTableurApresAction()
        {
        }

        /// <summary>
        /// Sheet names filtered twice: Hidden sheets are dropped unless `inclureFeuilleCached` is
        /// true, and, unless `inclureFeuillesVides` is true, a sheet whose used range has one row
        /// or less counts as empty.
        /// </summary>
        public override List<string> GetFeuilles(bool inclureFeuilleCached, bool inclureFeuillesVides)
        {
            return _workbook.Worksheets.Where(x =>
                    (inclureFeuilleCached || x.Visibility != SheetVisibilityType.Hidden)
                    && x.Name is { } name
                    && (inclureFeuillesVides || x.Cells.UsedRange.RowCount > 1))
                .Select(x => x.Name).ToList();
        }

        protected override bool IsExcel2013OuSuperieur()
        {
            return false;
        }

        protected override void AjouterFiltreSurListing(IMyRange cellule)
        {
            CellRangeWrapper range = (CellRangeWrapper)cellule;
            // Applies an AutoFilter over the given range on its sheet.
            range.GetRangeDevEx().Worksheet.AutoFilter.Apply(range.GetRangeDevEx());
        }

        public override void SupprimerFeuille(IMyWorksheet worksheet)
        {
            Worksheet feuille = ((WorksheetWrapper)worksheet).GetWorksheetDevEx();
            _workbook.Worksheets.Remove(feuille);
        }

        public override IMyRange GetCellulePremiereFeuille(string adresse)
        {
            // Uses the first Visible sheet and gives null when no sheet is visible.
            Worksheet? premiereFeuille = _workbook.Worksheets.FirstOrDefault(x => x.Visibility == SheetVisibilityType.Visible);
            if (premiereFeuille != null)
                return RangeRegistry.WorkbookMyRange(premiereFeuille.Range[adresse], null);
            return null;
        }

        #endregion

        #region Graphique

        public override bool IsGraphiqueExiste(string nom, IMyRange rangeReport)
        {
            return GetChart(nom, rangeReport?.NomFeuille) != null;
        }

        /// <summary>
        /// Searches the named sheet first, then every non-hidden sheet in order, returning the
        /// first chart whose name matches exactly. Exceptions from either search mean "not found".
        /// </summary>
        private Chart? GetChart(string nom, string? nomFeuille)
        {
            if (string.IsNullOrEmpty(nom))
                return null;

            try
            {
                if (!string.IsNullOrEmpty(nomFeuille))
                {
                    Chart? chartFeuille = ((WorksheetWrapper)GetFeuille(nomFeuille)).GetWorksheetDevEx().Charts
                        .FirstOrDefault(x => x.Name == nom);
                    if (chartFeuille != null)
                        return chartFeuille;
                }
            }
            catch
            {
            }

            try
            {
                foreach (Worksheet worksheet in GetFeuilles(false))
                    foreach (Chart chart in worksheet.Charts.Where(x => x.Name == nom))
                        return chart;
                return null;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Collects chart names from every sheet, hidden ones included.
        /// </summary>
        public override List<string> GetIdentifiantsGraphiques()
        {
            var identifiants = new List<string>();
            foreach (Worksheet worksheet in _workbook.Worksheets)
                identifiants.AddRange(GetIdentifiantsGraphiques(worksheet));
            return identifiants;
        }

        public override List<string> GetIdentifiantsGraphiques(IMyWorksheet worksheet)
        {
            return GetIdentifiantsGraphiques(((WorksheetWrapper)worksheet).GetWorksheetDevEx());
        }

        private List<string> GetIdentifiantsGraphiques(Worksheet worksheet)
        {
            return worksheet.Charts.Select(x => x.Name).ToList();
        }

        /// <summary>
        /// Enlarges the requested size so the chart covers the report's rows, its columns, or both.
        /// Sizes only grow, and nothing changes when `isAjusterTaille` is false.
        /// </summary>
        public override void CalculTailleGraphe(bool isAjusterTaille, bool isConserverProportion, double proportion,
            EnumPositionGraphique positionGraphique, int nbLignes, int nbColonnes, IMyRange newCellule,
            ref int hauteur, ref int largeur)
        {
            if (!isAjusterTaille)
                return;

            double largeurCalculee, hauteurCalculee;
            switch (positionGraphique)
            {
                case EnumPositionGraphique.Droite:
                    // Example: 10 rows of 62.5 sum to 625, divided by the ratio gives about 150. A
                    // height of 100 becomes 150, and with proportion 1.5 the width becomes 225.
                    hauteurCalculee = GetHauteurRange((CellRangeWrapper)newCellule.Resize(nbLignes, 1)) / RatioTaillePixel;
                    if (hauteur < hauteurCalculee)
                        hauteur = (int)hauteurCalculee;
                    if (isConserverProportion)
                        largeur = (int)(hauteur * proportion);
                    break;
                case EnumPositionGraphique.Bas:
                    // Below the report the width follows the columns, and the height is derived by
                    // dividing by the proportion.
                    largeurCalculee = GetLargeurRange((CellRangeWrapper)newCellule.Resize(1, nbColonnes)) / RatioTaillePixel;
                    if (largeur < largeurCalculee)
                        largeur = (int)largeurCalculee;
                    if (isConserverProportion)
                        hauteur = (int)(largeur / proportion);
                    break;
                case EnumPositionGraphique.DroiteEtBas:
                    // Right-and-below grows both sides independently and never applies the
                    // proportion.
                    IMyRange rangeGraphe = newCellule.Resize(nbLignes, nbColonnes);
                    largeurCalculee = GetLargeurRange((CellRangeWrapper)rangeGraphe) / RatioTaillePixel;
                    hauteurCalculee = GetHauteurRange((CellRangeWrapper)rangeGraphe) / RatioTaillePixel;
                    if (largeur < largeurCalculee)
                        largeur = (int)largeurCalculee;
                    if (hauteur < hauteurCalculee)
                        hauteur = (int)hauteurCalculee;
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(positionGraphique));
            }
        }

        /// <summary>
        /// Adds the `ColumnWidth` of the cells at indexes 0 to ColumnCount - 1 of the range.
        /// </summary>
        private static double GetLargeurRange(CellRangeWrapper range)
        {
            double largeur = 0d;
            for (int i = 0; i < range.GetRangeDevEx().ColumnCount; i++)
                largeur += range.GetRangeDevEx()[i].ColumnWidth;
            return largeur;
        }

        /// <summary>
        /// Adds the `RowHeight` of the cells at indexes 0 to RowCount - 1 of the range.
        /// </summary>
        private static double GetHauteurRange(CellRangeWrapper range)
        {
            double hauteur = 0d;
            for (int i = 0; i < range.GetRangeDevEx().RowCount; i++)
                hauteur += range.GetRangeDevEx()[i].RowHeight;
            return hauteur;
        }

        /// <summary>
        /// Finds the chart by name or creates it. A chart that already has series keeps its type
        /// and look; otherwise it is fully styled. The title, any redefinition flags and the
        /// optional resize are then applied on top.
        /// </summary>
        private void CreerOuRecupererGraphique(IMyRange celluleGraphe, string feuilleDepart, string identifiant,
            bool isAjusterTaille, int height, int width, EnumTypeGraphique typeGraphe,
            EnumPositionLegendeGraphique positionLegende, EnumPositionTitreGraphique positionTitre, string titre,
            Color backgroundColor1, Color backgroundColor2, bool isCoinsArrondi, EnumEpaisseurBordure border,
            Color borderColor, int nbSeries, bool isRedefinition, bool isHeightRedefini, bool isWidthRedefini,
            bool isPositionRedefini, bool isPositionTitreRedefini, bool isPositionLegendeRedefini,
            bool isBackgroundColor1Redefini, bool isBackgroundColor2Redefini, bool isCoinsArrondiRedefini,
            bool isBorderRedefini, bool isBorderColorRedefini, bool isTypeGrapheRedefini, ChartGraph? modele,
            bool isSeriesAutorisees, out Chart chart, out ChartType chartType)
        {
            CellRangeWrapper celluleRange = (CellRangeWrapper)celluleGraphe;
            chart = GetChart(identifiant, feuilleDepart);
            // A chart with series keeps the type of its first series, so shared settings do not
            // reset it.
            if (chart != null && chart.Series.Count > 0)
            {
                chartType = chart.Series[0].SeriesType;
            }
            else
            {
                Worksheet worksheet = celluleRange.GetRangeDevEx().Worksheet;
                chartType = EnumConverter.ToDevExpress(typeGraphe);
                // An existing chart without series is reused and restyled; `Add` runs only when no
                // chart has the name.
                if (chart == null)
                    chart = worksheet.Charts.Add(chartType);
                chart.Name = identifiant;
                chart.TopLeftCell = celluleRange.GetRangeDevEx()[0];
                // Sizes go through the pixel ratio: a width of 300 becomes 1250 chart units.
                chart.Height = height * RatioTaillePixel;
                chart.Width = width * RatioTaillePixel;
                foreach (Axis axis in chart.PrimaryAxes)
                {
                    axis.MajorGridlines.Visible = false;
                    axis.Outline.SetNoFill();
                    axis.Font.Color = Color.FromArgb(255, 89, 89, 89);
                }

                // Series are cleared during creation so `CreerGraphique` adds them from scratch.
                chart.Series.Clear();
                if (positionTitre == EnumPositionTitreGraphique.Aucun)
                    chart.Title.Visible = false;
                if (positionLegende == EnumPositionLegendeGraphique.Aucune)
                    chart.Legend.Visible = false;
                else
                    chart.Legend.Position = EnumConverter.ToDevExpress(positionLegende);
                chart.Fill.SetGradientFill(ShapeGradientType.Linear, backgroundColor1, backgroundColor2);
                chart.Fill.GradientFill.Angle = 315d;
                chart.PlotArea.Fill.SetNoFill();
                chart.PlotArea.Fill.SetNoFill();
                // Rounded corners are not set for Cascade charts.
                if (typeGraphe != EnumTypeGraphique.Cascade)
                    chart.Options.RoundedCorners = isCoinsArrondi;
                chart.PlotArea.Fill.SetNoFill();
                AppliquerBordureGraphique(border, borderColor, chart);
            }

            // The title is shown only when a position is chosen and the text is not empty;
            // otherwise it is hidden.
            if (positionTitre != EnumPositionTitreGraphique.Aucun && !string.IsNullOrEmpty(titre))
                chart.Title.SetValue(titre);
            else
                chart.Title.Visible = false;

            // Redefinition overrides only the properties whose flags are set.
            if (isRedefinition)
            {
                if (isTypeGrapheRedefini)
                {
                    chartType = EnumConverter.ToDevExpress(typeGraphe);
                    chart.ChangeType(chartType);
                }

                if (isHeightRedefini)
                    chart.Height = height * RatioTaillePixel;
                if (isWidthRedefini)
                    chart.Width = width * RatioTaillePixel;
                if (isPositionRedefini)
                {
                    // A position change fetches the chart again by name; when the model wrapped
                    // the old chart object, it is pointed at the fetched one.
                    bool isGrapheModele = chart == modele?.GetChartDevEx();
                    chart = GetChart(identifiant, feuilleDepart);
                    if (isGrapheModele && modele != null)
                        modele.SetChartDevEx(chart);
                }

                if (isPositionTitreRedefini)
                {
                    if (positionTitre == EnumPositionTitreGraphique.Aucun)
                        chart.Title.Visible = false;
                    else
                        chart.Title.SetValue(titre);
                }

                if (isPositionLegendeRedefini)
                {
                    if (positionLegende == EnumPositionLegendeGraphique.Aucune)
                        chart.Legend.Visible = false;
                    else
                        chart.Legend.Position = EnumConverter.ToDevExpress(positionLegende);
                }

                if (isBackgroundColor1Redefini || isBackgroundColor2Redefini)
                {
                    chart.Fill.SetGradientFill(ShapeGradientType.Linear, backgroundColor1, backgroundColor2);
                    chart.Fill.GradientFill.Angle = 315d;
                    chart.PlotArea.Fill.SetNoFill();
                }

                if (isCoinsArrondiRedefini)
                    chart.Options.RoundedCorners = isCoinsArrondi;
                if (isBorderRedefini)
                    AppliquerBordureGraphique(border, borderColor, chart);
            }

            // Done last, so the requested size wins over both the creation and the redefinition
            // sizes.
            if (isAjusterTaille)
            {
                chart.Height = height * RatioTaillePixel;
                chart.Width = width * RatioTaillePixel;
            }
        }

        /// <summary>
        /// Sets the chart outline from a border style: width 1, 3 or 5 by thickness, with dash, dot
        /// or long-dash-dot-dot patterns. Values without a case leave the outline as it is; errors
        /// are logged, not thrown.
        /// </summary>
        private static void AppliquerBordureGraphique(EnumEpaisseurBordure bordure, Color couleur, Chart chart)
        {
            try
            {
                switch (bordure)
                {
                    case EnumEpaisseurBordure.AucuneBordure:
                        chart.Outline.SetNoFill();
                        break;
                    case EnumEpaisseurBordure.BordureFine:
                        chart.Outline.SetSolidFill(couleur);
                        chart.Outline.Width = 1d;
                        break;
                    case EnumEpaisseurBordure.BordureMoyenne:
                        chart.Outline.SetSolidFill(couleur);
                        chart.Outline.Width = 3d;
                        break;
                    case EnumEpaisseurBordure.BordureEpaisse:
                        chart.Outline.SetSolidFill(couleur);
                        chart.Outline.Width = 5d;
                        break;
                    case EnumEpaisseurBordure.Tireté:
                        chart.Outline.SetSolidFill(couleur);
                        chart.Outline.Width = 1d;
                        chart.Outline.Dashing = ShapeLineDashing.Dash;
                        break;
                    case EnumEpaisseurBordure.TiretéMoyen:
                        chart.Outline.SetSolidFill(couleur);
                        chart.Outline.Width = 3d;
                        chart.Outline.Dashing = ShapeLineDashing.Dash;
                        break;
                    case EnumEpaisseurBordure.Point:
                        chart.Outline.SetSolidFill(couleur);
                        chart.Outline.Width = 1d;
                        chart.Outline.Dashing = ShapeLineDashing.Dot;
                        break;
                    case EnumEpaisseurBordure.BordureFinePointillee:
                        chart.Outline.SetSolidFill(couleur);
                        chart.Outline.Width = 1d;
                        chart.Outline.Dashing = ShapeLineDashing.Dot;
                        break;
                    case EnumEpaisseurBordure.BordureMoyennePointillee:
                        chart.Outline.SetSolidFill(couleur);
                        chart.Outline.Width = 3d;
                        chart.Outline.Dashing = ShapeLineDashing.Dot;
                        break;
                    case EnumEpaisseurBordure.TiretéFinPointillé:
                        chart.Outline.SetSolidFill(couleur);
                        chart.Outline.Width = 1d;
                        chart.Outline.Dashing = ShapeLineDashing.LongDashDotDot;
                        break;
                    case EnumEpaisseurBordure.TiretéMoyenPointillé:
                        chart.Outline.SetSolidFill(couleur);
                        chart.Outline.Width = 3d;
                        chart.Outline.Dashing = ShapeLineDashing.LongDashDotDot;
                        break;
                    case EnumEpaisseurBordure.DoubleLigne:
                        chart.Outline.SetSolidFill(couleur);
                        // The double line uses a compound outline of width 2.
                        chart.Outline.CompoundType = ShapeLineCompoundType.Double;
                        chart.Outline.Width = 2d;
                        break;
                }
            }
            catch (Exception e)
            {
                Journal.EcrireException(e);
            }
        }

        /// <summary>
        /// Gives the first series whose plain-text name matches exactly, or null.
        /// </summary>
        private Series? GetSerie(string nomSerie, Chart chart)
        {
            return chart.Series.FirstOrDefault(x => x.SeriesName.PlainText == nomSerie);
        }

        /// <summary>
        /// Fills a chart from `GraphiqueProperties`. Each series is matched by name to an existing
        /// one or added, its type set from overrides, then colours, point colours and axis groups
        /// are applied. Series no longer in the properties are removed at the end.
        /// </summary>
        public override void CreerGraphique(IMyRange rangeReport, IMyRange celluleGraphe, GraphiqueProperties properties,
            string feuilleDepart, IMyGraphe modele)
        {
            CreerOuRecupererGraphique(celluleGraphe, feuilleDepart, properties.Identifiant, properties.IsAjusterTaille,
                properties.Height, properties.Width, properties.TypeGraphe, properties.PositionLegende,
                properties.PositionTitre, properties.Titre, properties.BackgroundColor1, properties.BackgroundColor2,
                properties.IsCoinsArrondi, properties.Border, properties.BorderColor, properties.Series.Count,
                properties.IsRedefinition, properties.HeightRedefini, properties.WidthRedefini,
                properties.PositionRedefini, properties.PositionTitreRedefini, properties.PositionLegendeRedefini,
                properties.BackgroundColor1Redefini, properties.BackgroundColor2Redefini,
                properties.IsCoinsArrondisRedefini, properties.BorderRedefini, properties.BorderColorRedefini,
                properties.TypeGrapheRedefini, (ChartGraph)modele, true, out Chart chart, out ChartType chartType);

            IMyRange? celluleLibre = null;
            // Autonomous charts keep their description in the alternative text, which the report
            // and comment listings search.
            if (properties.IsAutonome)
            {
                chart.AlternativeText = properties.Commentaire;
                // A free cell is needed only to format multi-dimension categories.
                if (properties.NbDimensionXValue > 1)
                    celluleLibre = GetCelluleLibre(celluleGraphe);
            }

            foreach (GraphiqueSerie graphiqueSerie in properties.Series)
            {
                Series? serie = GetSerie(graphiqueSerie.GetNom(properties.IsAfficheLibelleIndicateur), chart);
                if (properties.IsAutonome)
                {
                    // Autonomous series take values and arguments from in-memory arrays instead of
                    // sheet ranges.
                    ChartData valeurs = ChartData.FromArray(((object[])graphiqueSerie.ValeursAutonome)
                        .Select(x => CellValue.FromObject(x)).ToArray());
                    ChartData arguments;
                    if (properties.NbDimensionXValue == 1)
                    {
                        arguments = ChartData.FromArray(((object[])graphiqueSerie.XValeursAutonome)
                            .Select(x => CellValue.FromObject(x)).ToArray());
                    }
                    else
                    {
                        var categories = new List<string>();
                        var xValeurs = (object[])graphiqueSerie.XValeursAutonome;
                        // X values come in groups of `NbDimensionXValue`; [2023, "T1", 2023, "T2"]
                        // with 2 dimensions gives the categories "2023 - T1" and "2023 - T2".
                        for (int index = 0; index < xValeurs.Length; index += properties.NbDimensionXValue)
                        {
                            string? categorie = null;
                            for (int dimension = 0; dimension < properties.NbDimensionXValue; dimension++)
                            {
                                // Each part is formatted through the free cell with its
                                // dimension's mask before joining.
                                string valeurFormatee = FormaterValeur(celluleLibre!, xValeurs[index + dimension],
                                    properties.MasqueCategorieAutonome[dimension]);
                                if (categorie == null)
                                    categorie = valeurFormatee;
                                else
                                    categorie = categorie + SeparateurCategorie + valeurFormatee;
                            }

                            categories.Add(categorie);
                        }

                        arguments = ChartData.FromArray(categories.Select(x => CellValue.FromObject(x)).ToArray());
                    }

                    // A new series is added when none has the name; an existing one has its data
                    // replaced.
                    if (serie == null)
                    {
                        serie = chart.Series.Add(arguments, valeurs);
                    }
                    else
                    {
                        serie.Arguments = arguments;
                        serie.Values = valeurs;
                    }
                }
                else
                {
                    // Range series span from the first to the last value range: first C5 and last
                    // C9 give 5 rows by 1 column.
                    List<CellRangeWrapper> rangesValeur = graphiqueSerie.RangeValue.Select(x => (CellRangeWrapper)x).ToList();
                    CellRangeWrapper premiereRange = rangesValeur.First();
                    CellRangeWrapper derniereRange = rangesValeur.Last();
                    IMyRange rangeValeurs = premiereRange.GetRange(0, 0, derniereRange.Ligne - premiereRange.Ligne + 1,
                        derniereRange.Colonne - premiereRange.Colonne + 1);
                    if (graphiqueSerie.RangeXValue != null)
                    {
                        List<CellRangeWrapper> rangesX = graphiqueSerie.RangeXValue.Select(x => (CellRangeWrapper)x).ToList();
                        CellRangeWrapper premiereRangeX = rangesX.First();
                        CellRangeWrapper derniereRangeX = rangesX.Last();
                        // The X span adds the last range's own size, so B5 to B9, each one cell,
                        // give 5 rows by 1 column.
                        int hauteurX = derniereRangeX.Ligne - premiereRangeX.Ligne + derniereRangeX.GetNbLigne();
                        int largeurX = derniereRangeX.Colonne - premiereRangeX.Colonne + derniereRangeX.GetNbColonne();
                        IMyRange rangeX = premiereRangeX.GetRange(0, 0, hauteurX, largeurX);
                        if (serie == null)
                        {
                            serie = chart.Series.Add(((CellRangeWrapper)rangeX).GetRangeDevEx(),
                                ((CellRangeWrapper)rangeValeurs).GetRangeDevEx());
                        }
                        else
                        {
                            serie.Arguments = ChartData.FromRange(((CellRangeWrapper)rangeX).GetRangeDevEx());
                            serie.Values = ChartData.FromRange(((CellRangeWrapper)rangeValeurs).GetRangeDevEx());
                        }
                    }
                    else
                    {
                        ChartData valeurs = ChartData.FromRange(((CellRangeWrapper)rangeValeurs).GetRangeDevEx());
                        // Without X ranges the series gets a single space as argument.
                        ChartData arguments = ChartData.FromArray(EnumerableHelper
                            .ToEnumerable(CellValue.FromObject(ArgumentParDefaut)).ToArray());
                        if (serie == null)
                        {
                            serie = chart.Series.Add(arguments, valeurs);
                        }
                        else
                        {
                            serie.Arguments = arguments;
                            serie.Values = valeurs;
                        }
                    }
                }

                serie.SeriesName.SetValue(graphiqueSerie.GetNom(properties.IsAfficheLibelleIndicateur));
                // The type override is the last non-detail override for this series that redefines
                // the type; otherwise the chart's type is used.
                ISurchargeSerie? surchargeType = properties.SurchargeSeries
                    .Where(x => x.NomSerie == graphiqueSerie.GetNom(properties.IsAfficheLibelleIndicateur)).ToList()
                    .Where(x => !x.IsDetail).ToList()
                    .LastOrDefault(x => x.IsTypeRedefini);
                serie.ChangeType(surchargeType != null ? EnumConverter.ToDevExpress(surchargeType.Type) : chartType);
            }

            // Second pass, from the last series to the first, for colours and axes after every
            // series exists.
            for (int indexSerie = properties.Series.Count - 1; indexSerie >= 0; indexSerie--)
            {
                GraphiqueSerie graphiqueSerie = properties.Series[indexSerie];
                Series serie = GetSerie(graphiqueSerie.GetNom(properties.IsAfficheLibelleIndicateur), chart)!;
                List<ISurchargeSerie> surchargesSerie = properties.SurchargeSeries
                    .Where(x => x.NomSerie == graphiqueSerie.GetNom(properties.IsAfficheLibelleIndicateur)).ToList();
                List<ISurchargeSerie> surchargesGlobales = surchargesSerie.Where(x => !x.IsDetail).ToList();
                // The last global override with a colour paints both the fill and the outline of
                // the whole series.
                ISurchargeSerie? surchargeCouleur = surchargesGlobales.LastOrDefault(x => x.Couleur != null);
                if (surchargeCouleur != null && surchargeCouleur.Couleur.HasValue)
                {
                    serie.Fill.SetSolidFill(surchargeCouleur.Couleur.Value);
                    serie.Outline.SetSolidFill(surchargeCouleur.Couleur.Value);
                }

                List<ISurchargeSerie> surchargesDetail = surchargesSerie.Where(x => x.IsDetail).ToList();
                if (surchargesDetail.Any())
                {
                    // Detail overrides colour single points: one custom point is ensured per
                    // argument index, then each point takes the last override whose category
                    // equals that argument's text.
                    CellValue[] arguments = serie.Arguments.ArrayValue;
                    if (arguments != null)
                    {
                        if (serie.CustomDataPoints.Count < arguments.Length)
                        {
                            for (int i = serie.CustomDataPoints.Count; i < arguments.Length; i++)
                                serie.CustomDataPoints.Add(i);
                        }

                        int index = 0;
                        foreach (DataPoint dataPoint in serie.CustomDataPoints)
                        {
                            if (index < arguments.Length)
                            {
                                ISurchargeSerie? surchargePoint =
                                    surchargesDetail.LastOrDefault(x => x.Categorie == arguments[index].ToString());
                                if (surchargePoint != null && surchargePoint.Couleur.HasValue)
                                {
                                    dataPoint.Fill.SetSolidFill(surchargePoint.Couleur.Value);
                                    dataPoint.Outline.SetSolidFill(surchargePoint.Couleur.Value);
                                }

                                index++;
                            }
                        }
                    }
                }

                // Each series goes to the secondary axis only when the last axis override asks for
                // it, and to the primary axis otherwise; errors are ignored.
                try
                {
                    ISurchargeSerie? surchargeAxe = surchargesGlobales.LastOrDefault(x => x.IsAxeSecondaire != null);
                    if (surchargeAxe != null)
                    {
                        if (surchargeAxe.IsAxeSecondaire.Value)
                            serie.AxisGroup = AxisGroup.Secondary;
                        else
                            serie.AxisGroup = AxisGroup.Primary;
                    }
                    else
                    {
                        serie.AxisGroup = AxisGroup.Primary;
                    }
                }
                catch
                {
                }
            }

            // Hides the display-unit label on every value axis of the primary group, and in the
            // next block of the secondary group, when asked.
            if (properties.IsMasqueMillierAxePrincipal)
            {
                foreach (Axis axis in chart.PrimaryAxes.Where(x => x.AxisType == AxisType.Value))
                    axis.DisplayUnits.ShowLabel = false;
            }

            if (properties.IsMasqueMillierAxeSecondaire)
            {
                foreach (Axis axis in chart.SecondaryAxes.Where(x => x.AxisType == AxisType.Value))
                    axis.DisplayUnits.ShowLabel = false;
            }

            // The series list is copied first so series can be removed while looping.
            foreach (Series serie in chart.Series.ToList())
            {
                if (properties.Series.FirstOrDefault(x =>
                        x.GetNom(properties.IsAfficheLibelleIndicateur) == serie.SeriesName.PlainText) == null)
                    chart.Series.Remove(serie);
            }

            if (properties.TypeGraphe == EnumTypeGraphique.Cascade)
            {
                // Waterfall subtotal points are set on the first series from `TotalSeriesIndex`,
                // and the legend is shown unless its position is Aucune.
                WaterfallSeriesOptions waterfall = chart.Series.First().LayoutOptions.Waterfall;
                foreach (int indexTotal in properties.TotalSeriesIndex)
                    waterfall.SubtotalDataPoints.Add(indexTotal);
                if (properties.PositionLegende != EnumPositionLegendeGraphique.Aucune)
                    chart.Legend.Visible = true;
            }
        }

        /// <summary>
        /// Walks down from `range` and returns the first empty cell; when `range` itself is empty
        /// it is returned.
        /// </summary>
        private static IMyRange GetCelluleLibre(IMyRange range)
        {
            IMyRange cellule = range;
            int decalage = 0;
            while (cellule.Valeur != null)
            {
                // The first pass reads offset 0 again, so a filled A1 returns A2 when A2 is empty.
                cellule = range.GetRange(decalage, 0);
                decalage++;
            }

            return cellule;
        }

        /// <summary>
        /// Builds a counter gauge as a doughnut with no legend. It has three points: the value in
        /// the series colour, the complement in grey, and an unfilled third point that carries the
        /// label.
        /// </summary>
        public override void CreerCompteur(IMyRange rangeReport, IMyRange celluleGraphe, CompteurProperties properties,
            string feuilleDepart, IMyGraphe modele)
        {
            CreerOuRecupererGraphique(celluleGraphe, feuilleDepart, properties.Identifiant, false, properties.Height,
                properties.Width, EnumTypeGraphique.Anneau, EnumPositionLegendeGraphique.Aucune,
                properties.PositionTitre, properties.Titre, properties.BackgroundColor1, properties.BackgroundColor2,
                properties.IsCoinsArrondi, properties.Border, properties.BorderColor, 0, properties.IsRedefinition,
                properties.HeightRedefini, properties.WidthRedefini, properties.PositionRedefini,
                properties.PositionTitreRedefini, true, properties.BackgroundColor1Redefini,
                properties.BackgroundColor2Redefini, properties.IsCoinsArrondiRedefini, properties.BorderRedefini,
                properties.BorderColorRedefini, false, (ChartGraph)modele, false, out Chart chart, out _);
            chart.Series.Clear();

            // The label text is built from `Valeur` itself: 0.456 in percentage mode shows 46 and
            // a percent sign.
            string libelle = properties.Serie.Valeur.ToString(properties.Affichage == EnumAffichageJauge.Pourcentage
                ? FormatLibellePourcentage
                : FormatLibelleValeur);
            CellValue[] valeurs = new CellValue[properties.Serie.Valeurs.Count];
            for (int i = 0; i < properties.Serie.Valeurs.Count; i++)
                valeurs[i] = (CellValue)properties.Serie.Valeurs[i];

            // The same values are passed as arguments and as data.
            Series serie = chart.Series.Add(valeurs, valeurs);
            serie.CustomDataPoints.Add(0).Fill.SetSolidFill(properties.Serie.Couleur);
            serie.CustomDataPoints.Add(1).Fill.SetSolidFill(_GrisComplement);
            serie.CustomDataPoints.Add(2).Fill.SetNoFill();
            serie.UseCustomDataLabels = true;
            DataLabel dataLabel = serie.CustomDataLabels.Add(2);
            dataLabel.Text.SetValue(libelle);
            dataLabel.Font.Size = 18d;
            dataLabel.Layout.ResetToAuto();
            // The first slice starts at 225 degrees and the hole takes 70 percent of the chart.
            chart.Views[0].FirstSliceAngle = 225;
            chart.Views[0].HoleSize = 70;
            if (properties.IsAutonome)
                chart.AlternativeText = properties.Commentaire;
        }

        /// <summary>
        /// Builds a thermometer as one bar (horizontal) or one column (vertical) on a value axis
        /// fixed from `BorneMin` to `BorneMax`.
        /// </summary>
        public override void CreerThermometre(IMyRange rangeReport, IMyRange celluleGraphe,
            ThermometreProperties properties, string feuilleDepart, IMyGraphe modele)
        {
            bool isHorizontal = properties.TypeJauge == EnumTypeJauge.Horizontale;
            CreerOuRecupererGraphique(celluleGraphe, feuilleDepart, properties.Identifiant, false, properties.Height,
                properties.Width, isHorizontal ? EnumTypeGraphique.Barre : EnumTypeGraphique.Histogramme,
                EnumPositionLegendeGraphique.Aucune, properties.PositionTitre, properties.Titre,
                properties.BackgroundColor1, properties.BackgroundColor2, properties.IsCoinsArrondi, properties.Border,
                properties.BorderColor, 0, properties.IsRedefinition, properties.HeightRedefini,
                properties.WidthRedefini, properties.PositionRedefini, properties.PositionTitreRedefini, true,
                properties.BackgroundColor1Redefini, properties.BackgroundColor2Redefini,
                properties.IsCoinsArrondiRedefini, properties.BorderRedefini, properties.BorderColorRedefini,
                properties.TypeJaugeRedefini, (ChartGraph)modele, false, out Chart chart, out _);
            chart.Series.Clear();

            float valeur = (float)properties.Serie.Valeur;
            // Values above `BorneMax` are clamped to it; values below `BorneMin` are left as they
            // are.
            if (properties.Serie.Valeur > properties.Serie.BorneMax)
                valeur = (float)properties.Serie.BorneMax;

            Series serie = chart.Series.Add(new CellValue[] { string.Empty }, new CellValue[] { valeur });
            serie.Fill.SetSolidFill(properties.Serie.Couleur);

            // A grey complement series is added only when the complement is positive, clamped the
            // same way.
            if (properties.Serie.Complement > 0d)
            {
                float complement = (float)properties.Serie.Complement;
                if (properties.Serie.Complement > properties.Serie.BorneMax)
                    complement = (float)properties.Serie.BorneMax;
                chart.Series.Add(new CellValue[] { string.Empty }, new CellValue[] { complement })
                    .Fill.SetSolidFill(_GrisComplement);
            }

            // Index 1 of the primary axes is used as the value axis and index 0 as the category
            // axis.
            Axis axeValeur = chart.PrimaryAxes[1];
            axeValeur.Scaling.AutoMin = false;
            axeValeur.Scaling.Min = properties.Serie.BorneMin;
            axeValeur.Scaling.AutoMax = false;
            axeValeur.Scaling.Max = properties.Serie.BorneMax;
            if (properties.Affichage == EnumAffichageJauge.Pourcentage)
            {
                axeValeur.NumberFormat.IsSourceLinked = false;
                axeValeur.NumberFormat.FormatCode = FormatPourcentage;
            }

            string masque = properties.Affichage == EnumAffichageJauge.Pourcentage ? FormatPourcentage : properties.Masque;
            string libelle = properties.Serie.Valeur.ToString(properties.Affichage == EnumAffichageJauge.Pourcentage
                ? FormatLibellePourcentage
                : FormatLibelleValeur);
            Axis axeCategorie = chart.PrimaryAxes[0];
            // Horizontal gauges hide the category axis and put the label left of the bar; vertical
            // ones use the label as the category text and hide tick labels.
            if (isHorizontal)
            {
                axeCategorie.Visible = false;
                DataLabel dataLabel = serie.CustomDataLabels.Add(0);
                dataLabel.Text.SetValue(libelle);
                dataLabel.Font.Size = 18d;
                dataLabel.NumberFormat.FormatCode = masque;
                dataLabel.LabelPosition = DataLabelPosition.Left;
                serie.CustomDataLabels.LeaderLines.Visible = false;
                serie.UseCustomDataLabels = true;
            }
            else
            {
                serie.Arguments = new CellValue[] { libelle };
                axeCategorie.TickLabelPosition = AxisTickLabelPosition.None;
                axeCategorie.NumberFormat.FormatCode = masque;
                axeCategorie.Font.Size = 18d;
            }

            // Autonomous gauges stop here with their description stored as alternative text.
            if (properties.IsAutonome)
            {
                chart.AlternativeText = properties.Commentaire;
                return;
            }

            // Otherwise an extra series bound to the report cell is added with its first point
            // unfilled.
            chart.Series.Add(properties.Serie.RangeReportCellule, (ChartData)properties.Serie.RangeReportCellule,
                    (ChartData)properties.Serie.RangeReportCellule)
                .CustomDataPoints.Add(0).Fill.SetNoFill();
        }

        /// <summary>
        /// Writes the value into the free cell, applies the mask and reads back the typed value,
        /// then empties the cell again. Text is returned as is; numbers and dates use invariant
        /// formatting.
        /// </summary>
        private static string FormaterValeur(IMyRange celluleLibre, object valeur, string masque)
        {
            CellRange cellRange = ((CellRangeWrapper)celluleLibre).GetRangeDevEx();
            cellRange.SetValue(valeur);
            cellRange.NumberFormat = masque;
            string valeurFormatee = string.Empty;
            if (cellRange.Value.IsText)
                valeurFormatee = cellRange.Value.TextValue;
            if (cellRange.Value.IsNumeric)
                valeurFormatee = cellRange.Value.NumericValue.ToString(CultureInfo.InvariantCulture);
            if (cellRange.Value.IsBoolean)
                valeurFormatee = cellRange.Value.BooleanValue.ToString();
            if (cellRange.Value.IsDateTime)
                valeurFormatee = cellRange.Value.DateTimeValue.ToString(CultureInfo.InvariantCulture);
            cellRange.SetValue(null);
            return valeurFormatee;
        }

        public override Tuple<IMyRange, IMyRange> GetRangeGraphique(IMyGraphe graph)
        {
            Chart chart = ((ChartGraph)graph).GetChartDevEx();
            // Returns the chart's top-left and bottom-right cells as the two ends of its anchor
            // area.
            return new Tuple<IMyRange, IMyRange>(RangeRegistry.WorkbookMyRange(chart.TopLeftCell, null),
                RangeRegistry.WorkbookMyRange(chart.BottomRightCell, null));
        }

        public override void SupprimerGraphique(IMyGraphe graph)
        {
            ((ChartGraph)graph).GetChartDevEx().Delete();
        }

        public override void ViderGraphique(IMyGraphe graph)
        {
            ((ChartGraph)graph).GetChartDevEx()?.Series.Clear();
        }

        /// <summary>
        /// Null when no chart has this name; `rangeReport` may be null, and then every non-hidden
        /// sheet is searched.
        /// </summary>
        public override IMyGraphe GetGraphique(string identifiant, IMyRange rangeReport)
        {
            Chart? chart = GetChart(identifiant, rangeReport?.NomFeuille);
            if (chart != null)
                return new ChartGraph(chart);
            return null;
        }

        #endregion

        /// <summary>
        /// Merges the wrapped ranges with `GetRangeUnion` and wraps the result again.
        /// </summary>
        public override IMyRange MyUnion(List<IMyRange> ranges)
        {
            return RangeRegistry.WorkbookMyRange(
                GetRangeUnion(ranges.Select(x => ((CellRangeWrapper)x).GetRangeDevEx()).ToList()), null);
        }

        #region Configuration

        /// <summary>
        /// Collects the custom properties starting with "Config", in any case, keyed by the rest of
        /// their name. `AssemblerString` joins them with '_', and the text is split on commas.
        /// Errors are printed and returned as a failed result.
        /// </summary>
        private RetourAvecErreur<List<string>> GetNomsConfigurations()
        {
            try
            {
                DocumentCustomProperties proprietes = _workbook.DocumentProperties.Custom;
                var proprietesConfiguration = new Dictionary<string, string>();
                foreach (string nom in proprietes.Names)
                {
                    if (nom.StartsWith(PrefixeConfiguration, StringComparison.OrdinalIgnoreCase))
                        proprietesConfiguration.Add(nom.Substring(6), proprietes[nom].TextValue);
                }

                string noms = TableurHelper.AssemblerString(proprietesConfiguration, '_');
                if (!string.IsNullOrEmpty(noms))
                    return noms.Split(',').ToList();
                return new List<string>();
            }
            catch (Exception e)
            {
                ConsoleHelper.WriteLine(ExceptionHelper.GetMessage(e, true));
                return new RetourAvecErreur<List<string>>(e, true, null);
            }
        }

        /// <summary>
        /// Reads the values of the listed properties, skipping any that fail, and groups them by
        /// the integer before the first '_' in each key.
        /// </summary>
        public override RetourAvecErreur<List<string>> GetConfigurations()
        {
            var proprietesConfiguration = new Dictionary<string, string>();
            RetourAvecErreur<List<string>> retourNoms = GetNomsConfigurations();
            if (!retourNoms.IsOperationReussie)
                return retourNoms;

            DocumentCustomProperties proprietes = _workbook.DocumentProperties.Custom;
            foreach (string nom in retourNoms.Retour)
            {
                try
                {
                    string valeur = proprietes[nom].TextValue;
                    proprietesConfiguration.Add(nom.Substring(6), valeur);
                }
                catch (Exception)
                {
                }
            }

            List<Tuple<string, string>> elements = TableurHelper.AssemblerStringEnListe(proprietesConfiguration, '_');
            var configurations = new List<string>();
            string configuration = string.Empty;
            int indexCourant = 0;
            // Consecutive values with the same index are joined. Keys "0_0", "0_1" and "1_0"
            // holding "ab", "cd" and "ef" give ["abcd", "ef"].
            foreach (Tuple<string, string> element in elements)
            {
                int index = int.Parse(element.Item1.Substring(0, element.Item1.IndexOf('_')));
                if (index == indexCourant)
                {
                    configuration += element.Item2;
                }
                else
                {
                    configurations.Add(configuration);
                    indexCourant = index;
                    configuration = element.Item2;
                }
            }

            // The last group is added only when not empty.
            if (!string.IsNullOrEmpty(configuration))
                configurations.Add(configuration);

            return configurations;
        }

        #endregion

        #region TCD

        /// <summary>
        /// Pivot tables are not created or moved by this engine; both methods do nothing.
        /// </summary>
        public override void CreerTCD(ITableauCroiseDynamique tblCroiseDynamique, bool isCreerTcd)
        {
        }

        public override void DeplacerTcd(string identifiantTcd, IMyRange nouvelleCellule, string feuilleOrigine)
        {
        }

        /// <summary>
        /// Refreshes the caches of every pivot table whose source is not external.
        /// </summary>
        public override void RafraichirTcd()
        {
            foreach (Worksheet worksheet in _workbook.Worksheets)
                foreach (PivotTable pivotTable in worksheet.PivotTables)
                    if (pivotTable.Cache.CacheType != PivotCacheType.External)
                        pivotTable.Cache.Refresh();
        }

        /// <summary>
        /// Gives the data range of the first pivot table with this name, activating its sheet on
        /// the way; null when no sheet has one.
        /// </summary>
        public override IMyRange TcdExiste(string nomTcd, string zoneSource)
        {
            foreach (Worksheet worksheet in _workbook.Worksheets)
            {
                if (worksheet.PivotTables.Any(x => x.Name == nomTcd))
                {
                    var feuille = new WorksheetWrapper(worksheet);
                    if (feuille != GetFeuilleActive())
                        ActiverFeuille(feuille);
                    return GetRangeTcd(worksheet.PivotTables[nomTcd]);
                }
            }

            return null;
        }

        /// <summary>
        /// Counts pivot tables whose name starts with the prefix, case-sensitive, on all sheets.
        /// </summary>
        public override int NombreDeTcd(string prefixe)
        {
            int nombre = 0;
            foreach (Worksheet worksheet in _workbook.Worksheets)
                nombre += worksheet.PivotTables.Count(x => x.Name.StartsWith(prefixe, StringComparison.Ordinal));
            return nombre;
        }

        private IMyRange GetRangeTcd(PivotTable pivotTable)
        {
            return RangeRegistry.WorkbookMyRange(pivotTable.Location.DataRange, null);
        }

        #endregion

        /// <summary>
        /// Always false for this engine.
        /// </summary>
        protected override bool HasCalculObligatoire()
        {
            return false;
        }

        /// <summary>
        /// Sums the cell count of every data area on every sheet and multiplies it by 181. Areas of
        /// 10×5 and 100×3 give 350 cells and a result of 63350.
        /// </summary>
        public override long CalculerTaille()
        {
            long nbCellules = 0L;
            foreach (Worksheet worksheet in _workbook.Worksheets)
                foreach (CellRange area in worksheet.GetDataRange().Areas)
                    nbCellules += area.ColumnCount * area.RowCount;
            return nbCellules * 181L;
        }

        /// <summary>
        /// Rewrites a condition value through the DevExpress formula parser. A throwaway workbook
        /// with invariant culture parses it under the current culture. Empty input or a parse
        /// failure returns the input unchanged.
        /// </summary>
        private static string TransformStringAFormuleSafe(string formule)
        {
            if (MyCore.FW.Helper.StringHelper.IsStringNullOrEmpty(formule))
                return formule;

            bool isFormule = formule[0] == '=';
            using (var workbook = new Workbook())
            {
                workbook.Options.Culture = CultureInfo.InvariantCulture;
                var context = new ExpressionContext { Culture = CultureInfo.CurrentCulture };
                string expression;
                try
                {
                    expression = workbook.FormulaEngine.Parse(formule, context).ToString();
                }
                catch
                {
                    return formule;
                }

                // When the input started with '=' and the parsed text does not, `EQUAL_SEPARATOR`
                // is put back in front of it.
                return (isFormule && expression[0] != '=' ? EQUAL_SEPARATOR : string.Empty) + expression;
            }
        }

        #endregion

        #endregion
    }
}
