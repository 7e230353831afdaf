/*
 * Drives Excel through COM interop as the Excel implementation of TableurBase, registering its
 * static creators with FabriqueTableur so callers obtain instances only through the factory. Each
 * creator builds a TableurXL, then either starts a new Excel process, which the instance owns and
 * closes on dispose, or attaches to one already running, then binds the workbook field and checks
 * the connection. Figer and Defiger must be paired: Figer switches off alerts, screen updating,
 * events, interaction, calculation, AutoRecover and editing and saves three of the prior values in
 * fields, and Defiger puts them back. Results are reported as RetourAvecErreur values rather than
 * thrown.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using MyException.FW.Classe;
using MyException.FW.Helper;
using GalroVik.FW.Diagnostics;
using GalroVik.FW.Helper;
using MyTableur.FW.FW.Classe;
using MyTableur.FW.FW.MyEnum;
using MyTranslation.FW;
using Excel = Microsoft.Office.Interop.Excel; // Pour Excel .NET
using MyTableur.FW.FW.Interface;
using System.Runtime.CompilerServices;

namespace MyExcel.FW.FW.Classe
{
    public sealed partial class TableurXL : TableurBase
    {
        #region VARIABLES INTERNE

        /// <summary>
        /// true si l'instance Excel a été créée par ce tableur
        /// </summary>
        bool ownsApplication;
        /// <summary>
        /// Set by whichever creator runs: a new COM instance when the tableur owns Excel, or the
        /// running instance it attached to otherwise.
        /// </summary>
        Excel.Application excelApplication;
        /// <summary>
        /// Stays null until OpenNewWorkbook or OpenOrAttachWorkbook binds it.
        /// </summary>
        Excel._Workbook? workbook;
        /// <summary>
        /// Lazily filled caches; null means not yet computed, and the two range separators are read
        /// from Excel once per instance.
        /// </summary>
        string? separatorRangeAddress, unionRangeAddress, cachedGeneralFormat, cachedDecimalSeparator, cachedThousandsSeparator;
        /// <summary>
        /// The three is*Fige flags tell Defiger which saved values (calculFige, autoRecoverFige,
        /// allowEditFige) are pending restore; Defiger clears each flag before restoring.
        /// </summary>
        bool isCalculFige, isAutoRecoverFige, isAllowEditFige, autoRecoverFige, allowEditFige;
        Excel.XlCalculation calculFige;

        #endregion VARIABLES INTERNE

        #region CONSTRUCTEUR

        /// <summary>
        /// Private so that instances are built only by the static creators below.
        /// </summary>
        private TableurXL() { }

        #endregion

        #region METHODE OVERRIDE

        /// <summary>
        /// Type Excel
        /// </summary>
        public override EnumTableur TypeTableur => EnumTableur.Excel;

        #endregion METHODE OVERRIDE

        #region METHODE PUBLIC STATIC
        /// <summary>
        /// Initialisation du type de tableur
        /// </summary>
        public static void Initialiser(bool isParDefaut)
        {
            // Only when isParDefaut is true does Excel become the application-wide default
            // tableur; the factory registration below happens either way.
            if (isParDefaut)
            {
                TableurApplication.Tableur = EnumTableur.Excel;
            }
            // Hands the factory one delegate per way of obtaining a tableur, keyed by
            // EnumTableur.Excel.
            FabriqueTableur.Initialiser(EnumTableur.Excel, new ElementFabriqueTableur(CreateTableurResult, OpenFileTableur, OpenFromStream, OpenFromFileAsync, IsExcelRunning, EnsureExcelVisible, CreateForSheet));


        }

        /// <summary>
        /// Always starts a fresh Excel process holding a single sheet with the given name.
        /// </summary>
        private static TableurBase CreateForSheet(string fichierFeuilleSurClasseurPardefaut, bool isVerbose)
        {
            TableurXL tableur = new TableurXL();
            tableur.OpenNewWorkbook(fichierFeuilleSurClasseurPardefaut);
            return tableur;
        }
        private void OpenNewWorkbook(string feuilleSurClasseurPardefaut)
        {
            // The instance owns this process, so InterneDispose will call Fermer on it unless
            // ConserverClasseur clears the flag.
            ownsApplication = true;

            //recupere type de excel avec guid
            Type typeExcel = Marshal.GetTypeFromCLSID(new Guid("00024500-0000-0000-C000-000000000046"));

            //creer instance excel
            excelApplication = (Excel.Application)Activator.CreateInstance(typeExcel);

            //creation workbook vide
            workbook = excelApplication.Workbooks.Add(Type.Missing);

            // The target sheet has to exist before the delete loop runs, so that at least one
            // sheet survives it.
            if (!IsFeuilleExiste(feuilleSurClasseurPardefaut))
            {
                CreerFeuille(feuilleSurClasseurPardefaut, string.Empty);
            }

            //supprime tous sheet mais un avec nom souhaite
            foreach (Excel._Worksheet worksheet in workbook.Worksheets)
            {
                // Sheets whose name differs from the requested one, even only by letter case, are
                // deleted.
                if (worksheet.Name != feuilleSurClasseurPardefaut)
                {
                    worksheet.Delete();
                }
            }

            excelApplication.Visible = true;

            // Rebinds workbook to whatever Excel reports as active after the sheet changes.
            workbook = excelApplication.ActiveWorkbook;
        }


        /// <summary>
        /// Runs four steps in a fixed order, each returning early on failure: start or attach to
        /// Excel, open or pick the workbook, make Excel visible if asked, then probe the
        /// connection; performance mode is switched off and freezing applied only after all four
        /// pass.
        /// </summary>
        private RetourAvecErreur ConnectWorkbook(bool isEditable, string? fichierPath, bool isVisible, bool isVerbose, EnumFiger enumFiger)
        {
            // isEditable doubles as StartApplication's isPassif: true starts a new Excel that this
            // tableur owns, false attaches to a running one.
            RetourAvecErreur retour = StartApplication(isEditable);
            if (!retour.IsOperationReussie)
            {
                return retour;
            }

            retour = OpenOrAttachWorkbook(isEditable, fichierPath, isVerbose);
            if (!retour.IsOperationReussie)
            {
                return retour;
            }

            // Visibility is only ever switched on here, never off.
            if (!excelApplication.Visible && isVisible)
            {
                excelApplication.Visible = true;
            }

            retour = TestConnexionTableur();
            if (!retour.IsOperationReussie)
            {
                return retour;
            }

            CallSiteGroups.DesactiverPerformanceMode(excelApplication);
            base.GestionFigage(enumFiger);
            return RetourAvecErreur.OperationReussie;
        }
        /// <summary>
        /// When isEditable is true the file is opened in the new Excel with alerts silenced;
        /// otherwise the running instance's active workbook is used and fichierPath is ignored.
        /// </summary>
        private RetourAvecErreur OpenOrAttachWorkbook(bool isEditable, string? fichierPath, bool isVerbose)
        {
            if (isEditable)
            {
                // Saved so the user's alert setting is put back once the open completes.
                bool alertPrecedente = excelApplication.DisplayAlerts; // Notification de ce qu'on vient de changer
                bool isDesactiverDisplayAlert = false;
                int nombreTentative = 0;
                try
                {
                    excelApplication.DisplayAlerts = false; // Empêche l'affichage des messages d'alerte (si la feuille est déjà ouverte par l'utilisateur)


                    Excel.Workbooks classeurs = excelApplication.Workbooks;
                    ConsoleHelper.WriteLine("Lecture feuille : " + fichierPath);
                    // isVerbose holds the isReadOnly of FabriqueTableur.OuvrirClasseur, which the
                    // delegate passes in that position, so it is Open's ReadOnly argument.
                    workbook = classeurs.Open(fichierPath, Type.Missing, isVerbose, Type.Missing,
                         Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
                    ReleaseComObject(ref classeurs);
                }
                finally
                {
                    // The finally block runs even if Open throws, so alerts are restored before
                    // the exception propagates. Each failed restore waits one second, giving up
                    // after 20 attempts (about 20 seconds).
                    nombreTentative = 0;
                    do
                    {
                        try
                        {
                            excelApplication.DisplayAlerts = alertPrecedente;
                            isDesactiverDisplayAlert = true;
                        }
                        catch
                        {
                            isDesactiverDisplayAlert = false;
                            nombreTentative++;
                            Thread.Sleep(1000);
                        }
                    } while (!isDesactiverDisplayAlert && nombreTentative < 20);


                }


                // Reached only when every restore attempt threw; the workbook may be open but the
                // call is reported as failed.
                if (!isDesactiverDisplayAlert)
                {
                    return new RetourAvecErreur(false, Traduction.rs_LeClasseurMetTropTempsOuvrir);
                }


            }
            else
            {
                workbook = excelApplication.ActiveWorkbook;
            }
            return RetourAvecErreur.OperationReussie;
        }

        /// <summary>
        /// isPassif true: a new Excel is created through its COM class id and owned by this
        /// tableur; false: an existing instance is looked up and not owned.
        /// </summary>
        private RetourAvecErreur StartApplication(bool isPassif)
        {
            ConsoleHelper.WriteLine("Connexion au tableur Excel");
            ownsApplication = isPassif;
            if (isPassif)
            {
                try
                {
                    //recupere type de excel avec guid
                    Type typeExcel = Marshal.GetTypeFromCLSID(new Guid("00024500-0000-0000-C000-000000000046"));

                    //creer instance excel
                    excelApplication = (Excel.Application)Activator.CreateInstance(typeExcel);
                }
                catch (Exception ex)
                {
                    // Any failure creating the COM object is reported as Excel not being
                    // installed.
                    return new RetourAvecErreur(false, Traduction.rs_ExcelPasInstalled);
                }
            }
            else
            {
                // A null result means no running Excel was found, so the user is asked to start it
                // first.
                excelApplication = AssemblyIdentity.RechercherInstanceExcel(true);
                if (excelApplication == null)
                {
                    return new RetourAvecErreur(false, Traduction.rs_VeuillezOuvrirExcelAvantApplication);
                }
            }

            return RetourAvecErreur.OperationReussie;
        }

        /// <summary>
        /// Attaches to the running Excel and its active workbook; the factory's isEditable flag is
        /// passed on as the visibility request.
        /// </summary>
        private static RetourAvecErreurDisposable<TableurBase> CreateTableurResult(EnumFiger enumFiger, bool isEditable, bool isVerbose)
        {
            try
            {

                TableurXL classeurPoste = new TableurXL();
                // Arguments in order: no new process, no file, visible when isEditable, not
                // read-only, then the freeze mode.
                RetourAvecErreur retour = classeurPoste.ConnectWorkbook(false, null, isEditable, false, enumFiger);
                if (!retour.IsOperationReussie)
                {
                    return new RetourAvecErreurDisposable<TableurBase>(retour);
                }

                return new RetourAvecErreurDisposable<TableurBase>(classeurPoste, true, null, null);
            }
            catch (Exception ex)
            {
                return new RetourAvecErreurDisposable<TableurBase>(ex);

            }

        }
        /// <summary>
        /// Starts a new Excel and opens fichierPath in it; here too isEditable is passed as the
        /// visibility request.
        /// </summary>
        internal static RetourAvecErreurDisposable<TableurBase> OpenFileTableur(string? fichierPath, bool isEditable, bool isVerbose, EnumFiger enumFiger, bool isPerformance)
        {
            TableurXL? tableur = null;
            try
            {
                if (Diagnostics.IsLogCacheFichier)
                {
                    Journal.EcrireJournal("Init classeur in ApplicationExcel", EnumLog.Verbeux);
                }

                tableur = new TableurXL();

                RetourAvecErreur retour = tableur.ConnectWorkbook(true, fichierPath, isEditable, isVerbose, enumFiger);
                if (!retour.IsOperationReussie)
                {
                    // The tableur is returned even on failure, together with the error message and
                    // detail.
                    return new RetourAvecErreurDisposable<TableurBase>(tableur, retour.IsOperationReussie, retour.MessageErreur, retour.DetailErreur);
                }

                return new RetourAvecErreurDisposable<TableurBase>(tableur, true, null, null);
            }
            catch (Exception ex)
            {
                // The partly built tableur, possibly null if construction failed, travels with the
                // exception message.
                return new RetourAvecErreurDisposable<TableurBase>(tableur, false, null, ex.Message);
            }


        }


        #endregion

        #region METHODES PUBLIQUE STATIC
        /// <summary>
        /// Clears the caller's reference through ref so the variable cannot be reused; null input
        /// returns at once.
        /// </summary>
        internal static void ReleaseComObject<T>(ref T? interneObjet) where T : class
        {
            if (interneObjet == null)
            {
                return;
            }
            Marshal.IsComObject(interneObjet);
            interneObjet = null;
        }

        /// <summary>
        /// Collection runs before and after release so that lingering runtime-callable wrappers are
        /// finalized.
        /// </summary>
        protected override void InterneDispose()
        {
            GarbageCollectorHelper.Collecter();

            if (excelApplication != null)
            {
                try
                {
                    // Only an Excel started by this tableur is closed; an attached instance is
                    // left running for the user.
                    if (ownsApplication)
                    {
                        Fermer(false);
                    }

                    ReleaseComObject(ref excelApplication);
                }
                catch
                {

                }


            }

            GarbageCollectorHelper.Collecter();
        }


        #endregion

        #region METHODE PUBLIQUE

        /// <summary>
        /// Toggling Interactive forces a round trip to Excel; a throw means the COM link no longer
        /// answers.
        /// </summary>
        public override RetourAvecErreur TestConnexionTableur()
        {

            if (excelApplication.Interactive == true)
            {
                try
                {
                    excelApplication.Interactive = false;
                    excelApplication.Interactive = true;
                    return RetourAvecErreur.OperationReussie;
                }
                catch (Exception ex)
                {
                    return new RetourAvecErreur(false, Traduction.rs_UneErreurLorsDeLaConnexionAuTableur);
                }
            }
            else
            {
                // When Interactive is already false, no probe is made and success is returned.
                return RetourAvecErreur.OperationReussie;
            }

        }

        /// <summary>
        /// Reads the list separator Excel uses in local addresses: the union of A1 and B1 gives an
        /// address such as "$A$1,$B$1", where "$A$1" takes indexes 0 to 3 and the character at
        /// index 4 is the separator.
        /// </summary>
        protected override string GetSeparatorRange()
        {
            if (separatorRangeAddress != null)
            {
                return separatorRangeAddress;
            }
            Excel.Range cellA1 = excelApplication.Range["A1"];
            Excel.Range cellB1 = excelApplication.Range["B1"];

            Excel.Range union = excelApplication.Union(cellA1, cellB1);
            ReleaseComObject(ref cellA1);
            ReleaseComObject(ref cellB1);

            // Substring(4, 1) relies on the first cell address being exactly four characters long.
            separatorRangeAddress = union.get_AddressLocal(Type.Missing, Type.Missing, Excel.XlReferenceStyle.xlA1).Substring(4, 1);
            ReleaseComObject(ref union);
            return separatorRangeAddress;

        }


        /// <summary>
        /// Same technique with the non-adjacent cells A1 and B2, whose union address such as
        /// "$A$1,$B$2" also yields the character at index 4; the result is cached separately.
        /// </summary>
        protected override string GetUnionRange()
        {
            if (unionRangeAddress != null)
            {
                return unionRangeAddress;
            }
            Excel.Range cell1A1 = excelApplication.Range["A1"];
            Excel.Range cell1B2 = excelApplication.Range["B2"];

            Excel.Range union = excelApplication.Union(cell1A1, cell1B2);
            ReleaseComObject(ref cell1A1);
            ReleaseComObject(ref cell1B2);
            unionRangeAddress = union.get_AddressLocal(Type.Missing, Type.Missing, Excel.XlReferenceStyle.xlA1).Substring(4, 1);
            ReleaseComObject(ref union);

            return unionRangeAddress;
        }
        #endregion METHODE PUBLIQUE


        #region METHODE PRIVE
        /// <summary>
        /// Indique si un processus Excel est en cours d'exécution
        /// </summary>
        /// <returns>
        /// True si un processus Excel existe, false sinon
        /// </returns>
        private static bool IsExcelRunning()
        {
            // True when the lookup returns at least one Excel process.
            Process[] processes = AssemblyIdentity.RechercherProcessusExcel();
            return processes.Any();
        }

        /// <summary>
        /// Attaches to a running Excel or starts a new one, shows it, and adds a blank workbook
        /// when none is open; every failure is swallowed.
        /// </summary>
        private static void EnsureExcelVisible()
        {
            try
            {
                Excel.Application? _xlApp = AssemblyIdentity.RechercherInstanceExcel(false);

                if (_xlApp == null)
                {
                    Type typeExcel = Marshal.GetTypeFromCLSID(new Guid("00024500-0000-0000-C000-000000000046"));
                    _xlApp = (Excel.Application)Activator.CreateInstance(typeExcel);
                }

                _xlApp.Visible = true;
                Excel.Workbooks classeurs = _xlApp.Workbooks;
                if (classeurs.Count == 0)
                {
                    classeurs.Add(Type.Missing);
                }
                ReleaseComObject(ref classeurs);
            }
            catch
            {


            }


        }

        #endregion


        #region FIGER


        /// <summary>
        /// Does nothing unless freezing is enabled in Diagnostics. Each setting's old value is
        /// saved and an is-set flag raised right after it is changed, so the catch block restores
        /// only what was actually changed.
        /// </summary>
        public override void Figer()
        {
            if (!Diagnostics.IsFiger)
            {
                return;
            }
            base.Figer();

            bool isSetAlerte = false;
            bool isSetCalcul = false;
            bool isSetCalculAutomatique = false;
            bool isSetInteraction = false;
            bool isSetAutoRecover = false;
            bool isSetEvenement = false;
            bool isSetScreenRecover = false;

            //Pour ne pas avoir de l'alerte
            bool alertPrecedente = true;
            // Despite its name, this holds the previous ScreenUpdating value.
            bool calculPrecedente = true;
            bool evenementPrecedente = true;
            bool interactionPrecedente = true;
            bool autoRecoverClasseurActive = true;
            Excel.XlCalculation calculAutomatiquePrecedente = Excel.XlCalculation.xlCalculationAutomatic;
            bool allowEditPrecedente = true;

            try
            {

                alertPrecedente = excelApplication.DisplayAlerts;
                excelApplication.DisplayAlerts = false;
                isSetAlerte = true;

                calculPrecedente = excelApplication.ScreenUpdating;
                excelApplication.ScreenUpdating = false;
                isSetCalcul = true;

                evenementPrecedente = excelApplication.EnableEvents;
                excelApplication.EnableEvents = false;
                isSetEvenement = true;

                interactionPrecedente = excelApplication.Interactive;
                excelApplication.Interactive = false;
                isSetInteraction = true;


                // The AllowEdit change is wrapped separately so that a workbook refusing it does
                // not abort the rest of the freeze.
                CallSiteGroups.ActiverPerformanceMode(excelApplication);
                try
                {
                    dynamic activeWorkbook = excelApplication.ActiveWorkbook;
                    allowEditPrecedente = activeWorkbook.AllowEdit;
                    activeWorkbook.AllowEdit = false;
                    // isSetScreenRecover marks that AllowEdit was changed.
                    isSetScreenRecover = true;
                }
                catch
                {
                }

                // Calculation mode is switched to manual only while Excel is visible.
                if (excelApplication.Visible)
                {
                    calculAutomatiquePrecedente = excelApplication.Calculation;
                    excelApplication.Calculation = Excel.XlCalculation.xlCalculationManual;
                    isSetCalculAutomatique = true;


                }

                autoRecoverClasseurActive = excelApplication.AutoRecover.Enabled;
                excelApplication.AutoRecover.Enabled = false;
                isSetAutoRecover = true;

                // Defiger puts these three back; a Figer called again before Defiger keeps the
                // values saved by the first one, not the frozen ones.
                if (!isCalculFige && !isAutoRecoverFige && !isAllowEditFige)
                {
                    isCalculFige = isSetCalculAutomatique;
                    calculFige = calculAutomatiquePrecedente;
                    isAutoRecoverFige = isSetAutoRecover;
                    autoRecoverFige = autoRecoverClasseurActive;
                    isAllowEditFige = isSetScreenRecover;
                    allowEditFige = allowEditPrecedente;
                }


            }
            catch
            {
                // Roll back in the same order as the changes; errors during rollback are ignored.
                try
                {
                    if (isSetAlerte)
                    {
                        excelApplication.DisplayAlerts = alertPrecedente;
                    }

                    if (isSetCalcul)
                    {
                        excelApplication.ScreenUpdating = calculPrecedente;
                    }

                    if (isSetEvenement)
                    {
                        excelApplication.EnableEvents = evenementPrecedente;
                    }

                    if (isSetInteraction)
                    {
                        excelApplication.Interactive = interactionPrecedente;
                    }

                    if (isSetCalculAutomatique && excelApplication.Visible)
                    {
                        excelApplication.Calculation = calculAutomatiquePrecedente;
                    }

                    if (isSetAutoRecover)
                    {
                        excelApplication.AutoRecover.Enabled = autoRecoverClasseurActive;
                    }

                    if (isSetScreenRecover)
                    {
                        dynamic activeWorkbook = excelApplication.ActiveWorkbook;
                        activeWorkbook.AllowEdit = allowEditPrecedente;
                    }
                }
                catch (Exception ex)
                {

                }
            }

        }


        /// <summary>
        /// DisplayAlerts, ScreenUpdating, EnableEvents and Interactive are forced back to true
        /// rather than to the values Figer saw; only calculation, AutoRecover and AllowEdit get
        /// their saved values.
        /// </summary>
        public override void Defiger()
        {
            base.Defiger();

            RestoreApplicationState(excelApplication);

            try
            {
                if (isCalculFige)
                {
                    // Clearing the flag before assigning means a failed restore is not retried by
                    // a later Defiger.
                    isCalculFige = false;
                    excelApplication.Calculation = calculFige;
                }

                if (isAutoRecoverFige)
                {
                    isAutoRecoverFige = false;
                    excelApplication.AutoRecover.Enabled = autoRecoverFige;
                }

                if (isAllowEditFige)
                {
                    isAllowEditFige = false;
                    dynamic activeWorkbook = excelApplication.ActiveWorkbook;
                    activeWorkbook.AllowEdit = allowEditFige;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Once ownership is dropped, InterneDispose leaves Excel and its workbook open.
        /// </summary>
        public override void ConserverClasseur()
        {
            ownsApplication = false;
        }

        /// <summary>
        /// Each step is logged, and a failure stops the remaining assignments without propagating.
        /// </summary>
        private static void RestoreApplicationState(Excel.Application? application)
        {
            ConsoleHelper.WriteLine("Restauration application null : " + (application == null).ToString());
            if (application != null)
            {
                ConsoleHelper.WriteLine("DisplayAlerts : " + application.DisplayAlerts.ToString());
                try
                {
                    application.DisplayAlerts = true;
                    application.ScreenUpdating = true;
                    application.EnableEvents = true;
                    application.Interactive = true;
                    CallSiteGroups.DesactiverPerformanceMode(application);
                }
                catch (Exception ex)
                {
                    ConsoleHelper.WriteLine("Erreur restauration : " + ExceptionHelper.GetMessage(ex, true));
                }
            }
            ConsoleHelper.WriteLine("Fin restauration");
        }
        #endregion

        #region FILTRE

        /// <summary>
        /// Only ExcelRange cells are handled; any other IMyRange is ignored.
        /// </summary>
        protected override void AjouterFiltreSurListing(IMyRange cellule)
        {
            if (cellule is ExcelRange range)
            {
                dynamic worksheet = range.GetRange().Parent;
                // Any filter already on the sheet is removed first, since a sheet holds only one
                // AutoFilter.
                if (worksheet.AutoFilterMode == true)
                {
                    worksheet.AutoFilterMode = false;
                }
                // The field index is the range's column count, so a five-column range filters on
                // its fifth column, with no criteria and the drop-down shown.
                range.GetRange().AutoFilter(range.GetRange().Columns.Count, Type.Missing, Excel.XlAutoFilterOperator.xlAnd, Type.Missing, true);
            }
        }
        #endregion

        public override void SupprimerFeuille(IMyWorksheet worksheet)
        {
            // The cast throws InvalidCastException for any worksheet not wrapped by
            // ExcelWorksheetWrapper.
            Excel._Worksheet sheet = ((ExcelWorksheetWrapper)worksheet).GetExcelWorksheet();
            sheet.Delete();
            ReleaseComObject(ref sheet);
        }
    }
}
