/*
 * Lets the Word ribbon run actions in a separate Builder executable. The constructor sets up the
 * journal, hands DoEvents to AsyncHelper and applies the culture of the saved language. Each
 * action method calls LaunchProduct with its own argument string. LaunchProduct finds the
 * executable by walking up the folders from this assembly's location, then starts it. Past first
 * checks that a Builder process is already running for the current user. DoEvents lets a caller
 * wait while the WPF dispatcher keeps processing queued work.
 */
using Builder.Word.AddIn.Classe;
using MyFile.Data.Helper;
using GalroVik.FW.Helper;
using MyTranslation.FW;
using MyTranslation.FW.Classe;
using MyTranslation.FW.MyEnum;
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Windows.Threading;
using System.Windows.Forms;
using System.Reflection;

namespace Builder.Word.AddIn.MacroMessage
{
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    public sealed class MacroMessages : IMacroMessages
    {
        /// <summary>
        /// Middle folder segment of the installed layout that GetInstalledRelativePath builds for
        /// each product.
        /// </summary>
        private static readonly string addinsFolder = PathHelper.Combiner(new string[] { "ElneNo", "Addins" });

        private readonly ManagerLangue languageManager;

        internal ManagerLangue GetLanguageManager()
        {
            return languageManager;
        }

        internal MacroMessages()
        {
            // The journal is initialised first so the later steps run with logging in place. The
            // culture is switched last because it reads the language that the manager has just
            // loaded.
            Journal.Initialiser(EnumProduitAddIn.Builder.GetProductName(), AppDataHelper.GetCheminAppData(false), string.Empty, string.Empty, string.Empty);
            AsyncHelper.Initialiser(DoEvents);
            languageManager = new ManagerLangue(AppDataHelper.GetCheminAppData(false), true);
            Traduction.ChangerCulture(languageManager.LangueEnCours.GetCultureInfo());
        }

        /// <summary>
        /// Shuts down the current WPF Application's dispatcher, if one exists. When there is no WPF
        /// Application, the null-conditional call does nothing.
        /// </summary>
        ~MacroMessages()
        {
            System.Windows.Application current = System.Windows.Application.Current;
            current?.Dispatcher.BeginInvokeShutdown(DispatcherPriority.Send);
        }

        /// <summary>
        /// Matches processes by the executable's file name without its extension, limited to the
        /// current user.
        /// </summary>
        private static Process GetRunningProcess(EnumProduitAddIn product)
        {
            return ProcessHelper.GetProcessByNameCurrentUser(Path.GetFileNameWithoutExtension(FindProductExecutable(product)));
        }

        /// <summary>
        /// When the executable is not found, FindProductExecutable returns null and
        /// File.Exists(null) is false, so the user sees the "not installed" message instead of an
        /// exception. A failure while starting the process is shown and logged, not rethrown.
        /// </summary>
        private static void LaunchProduct(EnumProduitAddIn product, string arguments)
        {
            string text = FindProductExecutable(product);
            if (!File.Exists(text))
            {
                MessageBox.Show(string.Format(Traduction.rs_ProduitXPasInstalledSurPoste, ProductPaths.GetProductLabel(product, true)));
                return;
            }
            try
            {
                ProcessHelper.Start(text, arguments.Trim(), false, false, false);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                Journal.EcrireException(ex);
            }
        }

        /// <summary>
        /// Starts from the folder of the add-in assembly; CodeBase is a URI, so Uri.LocalPath turns
        /// it into a file path. At each level it tries the ProductFilePaths layout before the
        /// installed layout, and the first file that exists wins. For example, from C:\A\B it
        /// checks both paths under C:\A\B, then under C:\A, then under C:\. Returns null if none is
        /// found.
        /// </summary>
        private static string FindProductExecutable(EnumProduitAddIn product)
        {
            string text = Path.GetDirectoryName(new Uri(Assembly.GetExecutingAssembly().CodeBase).LocalPath);
            string text2 = ProductPaths.ProductFilePaths[product];
            string text3 = GetInstalledRelativePath(product);
            // Directory.GetParent returns null at the drive root, which ends the loop.
            for (; text != null; text = Directory.GetParent(text)?.FullName)
            {
                if (File.Exists(Path.Combine(text, text2)))
                {
                    return Path.Combine(text, text2);
                }
                if (File.Exists(Path.Combine(text, text3)))
                {
                    return Path.Combine(text, text3);
                }
            }
            return null;
        }

        /// <summary>
        /// A value missing from ProductFilePaths throws KeyNotFoundException during the lookup in
        /// FindProductExecutable, before this switch is reached.
        /// </summary>
        private static string GetInstalledRelativePath(EnumProduitAddIn product)
        {
            switch (product)
            {
                case EnumProduitAddIn.Builder:
                    return Path.Combine("Builder", addinsFolder, "Warehouse.exe");
                case EnumProduitAddIn.Cyritia:
                    return Path.Combine(StringCache.am(-84136827), addinsFolder, StringCache.am(-84136783));
                case EnumProduitAddIn.Messenger:
                    return Path.Combine(StringCache.am(-84136799), addinsFolder, StringCache.am(-84136747));
                default:
                    throw new ArgumentOutOfRangeException(StringCache.am(-84136894));
            }
        }

        /// <summary>
        /// Starting Builder here only makes sense while an instance is already running. Otherwise
        /// the user is asked to open it first and nothing is launched.
        /// </summary>
        public void Past()
        {
            if (GetRunningProcess(EnumProduitAddIn.Builder) != null)
            {
                LaunchProduct(EnumProduitAddIn.Builder, StringCache.am(-84136881));
            }
            else
            {
                MessageBox.Show(Traduction.rs_VeuillezDAbordOuvrirLeBuilder);
            }
        }

        /// <summary>
        /// This method and the next three differ only in the argument string passed to the Builder
        /// executable.
        /// </summary>
        public void UpdateDocument()
        {
            LaunchProduct(EnumProduitAddIn.Builder, StringCache.am(-84136868));
        }

        public void UpdateSelection()
        {
            LaunchProduct(EnumProduitAddIn.Builder, StringCache.am(-84136841));
        }

        internal void ShowSelectedElementInfo()
        {
            LaunchProduct(EnumProduitAddIn.Builder, StringCache.am(-84136559));
        }

        internal void ShowAllDocumentInfo()
        {
            LaunchProduct(EnumProduitAddIn.Builder, StringCache.am(-84136535));
        }

        /// <summary>
        /// Queues a Background-priority callback that clears the frame's Continue flag, then pushes
        /// the frame. PushFrame keeps processing dispatcher items until that callback runs, so it
        /// returns once the higher-priority pending work has been handled.
        /// </summary>
        [SecurityPermission(SecurityAction.Demand, Flags = SecurityPermissionFlag.UnmanagedCode)]
        public static void DoEvents()
        {
            DispatcherFrame dispatcherFrame = new DispatcherFrame();
            Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background, (DispatcherOperationCallback)StopDispatcherFrame, dispatcherFrame);
            Dispatcher.PushFrame(dispatcherFrame);
        }

        internal static object StopDispatcherFrame(object frame)
        {
            ((DispatcherFrame)frame).Continue = false;
            // Returns null only because DispatcherOperationCallback requires an object result.
            return null;
        }
    }
}
