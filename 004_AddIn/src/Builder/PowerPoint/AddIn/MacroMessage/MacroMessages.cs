/*
 * Starts a product's workbook (.xlsm) with a macro name as its argument whenever a ribbon action
 * needs it, and shows a message when that fails. The constructor sets up the journal, the wait
 * helper, the language manager and the current culture, in that order. Each action uses
 * GetPathToProduitAddIn to find the workbook by walking up from the add-in assembly's folder, then
 * OuvrirProduit starts it. Past differs from the other actions: it first checks that a process
 * with the workbook's file name is already running for the current user. COM sees this class only
 * through IMacroMessages, because no class interface is generated.
 */
#region Usings

using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Windows.Threading;
using Builder.PowerPoint.AddIn.Classe;
using MyFile.Data.Helper;
using GalroVik.FW.Helper;
using MyTranslation.FW;
using MyTranslation.FW.Classe;
using MyTranslation.FW.MyEnum;

#endregion
#pragma warning disable CS1591

namespace Builder.PowerPoint.AddIn.MacroMessage
{
    [ComVisible(true), ClassInterface(ClassInterfaceType.None)]
    public sealed class MacroMessages : IMacroMessages
    {
        internal MacroMessages()
        {
            #region Initialiser le journal

            // Logging is set up first, so Journal is ready when OuvrirProduit later logs
            // exceptions from starting a product.
            Journal.Initialiser(EnumProduitAddIn.Builder.ToProductPath(),
                                 AppDataHelper.GetCheminAppData(false), string.Empty, string.Empty, string.Empty);
            // AsyncHelper gets DoEvents as its callback, so its waits can keep the current
            // dispatcher's queued work running.
            AsyncHelper.Initialiser((Action) (DoEvents));

            #endregion

            // The language manager has to exist before the next step, because the culture is taken
            // from its LangueEnCours.
            m_ManagerLangue = new ManagerLangue(GalroVik.FW.Helper.AppDataHelper.GetCheminAppData(false), true);
            #region ~~> Changer la culture courante

            Traduction.ChangerCulture(EnumLangueHelper.GetCultureInfo(GetLanguageManager().LangueEnCours));

            #endregion
        }

        #region Properties

        internal ManagerLangue GetLanguageManager() => m_ManagerLangue;
        private readonly ManagerLangue m_ManagerLangue;
        /// <summary>
        /// Relative subfolder that GetPathOfTheMacro places between a product folder and its
        /// workbook when it builds the fallback search path.
        /// </summary>
        private readonly static string borderMacro = PathHelper.Combiner("Complements", "Macros");

        #endregion

        #region Destructors

        /// <summary>
        /// The finalizer runs on the finalizer thread. When a WPF Application exists, it asks that
        /// application's dispatcher to shut down asynchronously at Send priority. When none exists,
        /// it does nothing.
        /// </summary>
        ~MacroMessages()
        {
            System.Windows.Application app = System.Windows.Application.Current;
            if (app == null)
                return;
            app.Dispatcher.BeginInvokeShutdown(DispatcherPriority.Send);
        }

        #endregion

        #region Initialisation and methods for Check Process and run it

        private static Process CheckifAppIsRunning(EnumProduitAddIn enumProAddIn)
        {
            // A path of Builder\Builder.xlsm gives the name "Builder", which is then matched
            // against the current user's process names.
            string chemin = Path.GetFileNameWithoutExtension(GetPathToProduitAddIn(enumProAddIn));
            return ProcessHelper.GetProcessByNameCurrentUser(chemin);
        }

        private static void OuvrirProduit(EnumProduitAddIn enumProAddIn, string macro)
        {
            string Table = GetPathToProduitAddIn(enumProAddIn);

            // File.Exists returns false for null, so a workbook that GetPathToProduitAddIn did not
            // find also ends up in this branch.
            if (! File.Exists(Table))
            {
                MessageBox.Show(string.Format(Traduction.rs_ProduitXPasInstalledSurPoste, ProductCatalog.GetProductPath(enumProAddIn, true)));
                return;
            }
            try
            {
                ProcessHelper.Start(Table, macro.Trim(), false, false, false);
            }
            catch (Exception ex)
            {
                // A start failure is shown and logged but not rethrown, so the ribbon click that
                // caused it returns normally.
                MessageBox.Show(ex.Message);
                Journal.EcrireException(ex, null);
            }
        }

        private static string GetPathToProduitAddIn(EnumProduitAddIn enumProAddIn)
        {
            // CodeBase is a URI, so it is turned into a local path before its directory is taken
            // as the first folder to search.
            var courant = Path.GetDirectoryName(new Uri(Assembly.GetExecutingAssembly().CodeBase).LocalPath);
            var chemin = ProductCatalog.ProductPaths[enumProAddIn];
            // The fallback path is built before the loop, so an enum value without a case in
            // GetPathOfTheMacro throws even when the main path would have matched.
            var chemin2 = GetPathOfTheMacro(enumProAddIn);

            // At each level the ProductPaths entry is checked before the Complements\Macros
            // fallback. For an assembly in C:\A\bin, the search tries
            // C:\A\bin\Builder\Builder.xlsm, then
            // C:\A\bin\Builder\Complements\Macros\Builder.xlsm, then C:\A, then C:\.
            while (courant != null)
            {
                if (File.Exists(System.IO.Path.Combine(courant, chemin)))
                    return System.IO.Path.Combine(courant, chemin);
                if (File.Exists(System.IO.Path.Combine(courant, chemin2)))
                    return System.IO.Path.Combine(courant, chemin2);

                // GetParent returns null at the drive root. That ends the loop, and the method
                // returns null.
                courant = Directory.GetParent(courant)?.FullName;
            }

            return null;
        }

        private static string GetPathOfTheMacro(EnumProduitAddIn enumProAddIn)
        {
            switch (enumProAddIn)
            {
                case EnumProduitAddIn.Builder:
                    return Path.Combine(ProductCatalog.GetProductPath(EnumProduitAddIn.Builder, false), borderMacro, "Builder.xlsm");
                case EnumProduitAddIn.Cyritia:
                    return Path.Combine(ProductCatalog.GetProductPath(EnumProduitAddIn.Cyritia, false), borderMacro, "CyriTia.xlsm");
                case EnumProduitAddIn.Messenger:
                    return Path.Combine(ProductCatalog.GetProductPath(EnumProduitAddIn.Messenger, false), borderMacro, "Messenger4.xlsm");
                default:
                    // Only Builder, Cyritia and Messenger have a fallback path; any other value
                    // throws here.
                    throw new ArgumentOutOfRangeException("enumProAddIn");
            }
        }

        #endregion

        public void Past(bool isRedim)
        {
            // Pasting needs the Builder workbook to be open already. If no such process is found,
            // the user is asked to open it and nothing is started.
            if (CheckifAppIsRunning(EnumProduitAddIn.Builder) != null)
                OuvrirProduit(EnumProduitAddIn.Builder, isRedim ? "Paste-Redim" : "Paste-NoRedim");
            else
                MessageBox.Show(Traduction.rs_VeuillezDAbordOuvrirLeBuilder);
        }

        /// <summary>
        /// Unlike Past, the update and info actions start the workbook without checking for a
        /// running process.
        /// </summary>
        public void UpdateSlide()
        {
            OuvrirProduit(EnumProduitAddIn.Builder, "UpdateSlide");
        }

        public void UpdatePresentation()
        {
            OuvrirProduit(EnumProduitAddIn.Builder, "MAJ_Report_With_Builder");
        }

        internal void ShowSelectedInfo()
        {
            OuvrirProduit(EnumProduitAddIn.Builder, "GetInfoSlide");
        }

        internal void ShowAllInfo()
        {
            OuvrirProduit(EnumProduitAddIn.Builder, "GetInfoPresentation");
        }

        [System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.Demand, UnmanagedCode = true)]
        public static void DoEvents()
        {
            // BeginInvoke queues StopFrame at Background priority, and PushFrame then runs a
            // nested loop. Queued work of higher priority runs first, until StopFrame clears
            // Continue and PushFrame returns.
            var frame = new DispatcherFrame();
            Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background, (DispatcherOperationCallback)StopFrame, frame);
            Dispatcher.PushFrame(frame);
        }

        // Exits the nested message loop
        internal static object StopFrame(object f) { ((DispatcherFrame)f).Continue = false; return null; }
    }
}
