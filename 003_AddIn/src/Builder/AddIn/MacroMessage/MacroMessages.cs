/*
 * Gives the Excel add-in's menu actions a way to start companion desktop programs with
 * command-line parameters, and to run a few Excel commands directly. Most actions go through the
 * static Launch_(product, param). It finds the program's executable by walking up from the add-in
 * assembly's folder with FindProductPath and then starts it. Some actions first check through
 * GetProcesRaw that Builder is already running, and otherwise show a translated message. Launch
 * can then block, pumping the dispatcher with DoEvents, until a caller invokes ActionFinie or the
 * Builder process ends; the _isWaiting flag is the state those two share.
 */
using Builder.AddIn.Classe;
using MyFile.Data.Helper;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Builder.AddIn.MacroMessage
{
    /// <summary>
    /// Exposed to COM with no generated class interface, so COM clients reach it only through the
    /// interfaces it implements, such as IMacroMessages.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    public sealed class MacroMessages : IMacroMessages
    {
        #region CONSTRUCTEURS
        /// <summary>
        /// Starts the journal under the product's full display name and the app-data path. It then
        /// loads the language manager and switches the translation culture to the current language,
        /// so the rs_ strings later shown in message boxes use that language.
        /// </summary>
        public MacroMessages()
        {
            GalroVik.FW.Helper.Journal.Initialiser(EnumProduitAddIn.Builder.ToDisplayName(), GalroVik.FW.Helper.AppDataHelper.GetCheminAppData(), string.Empty, string.Empty, string.Empty);

            _managerLangue = new MyTranslation.FW.Classe.ManagerLangue(GalroVik.FW.Helper.AppDataHelper.GetCheminAppData(), true);
            MyTranslation.FW.Traduction.ChangerCulture(MyTranslation.FW.MyEnum.EnumLangueHelper.GetCultureInfo(_managerLangue.LangueEnCours));
        }

        #endregion

        #region PROPRIETES
        /// <summary>
        /// Relative folder, made of the app-data folder name joined with the collect folder name.
        /// GetCheminFichierProduitCollecte puts it between a product folder and its executable to
        /// build the second layout that FindProductPath searches.
        /// </summary>
        private static readonly string _nomDossierCollecteProduitBuilder = PathHelper.Combiner(ProductPaths._nomDossierAppData, ProductPaths._nomDossierCollecte);

        internal MyTranslation.FW.Classe.ManagerLangue GetLanguageManager()
        {
            return _managerLangue;
        }
        private readonly MyTranslation.FW.Classe.ManagerLangue _managerLangue;
        /// <summary>
        /// Set by Wait and cleared by ActionFinie; apart from the Builder process exiting, it is
        /// the only thing that ends the Wait loop.
        /// </summary>
        private bool _isWaiting;
        #endregion

        #region ACTION MENU BUILDER
        /// <summary>
        /// With at least one path, the parameter is PARAMETRES_COLLECTE followed by the paths
        /// joined with the numeric separator, e.g. [a, b] gives PARAMETRES_COLLECTE + a + separator
        /// + b. A null or empty list sends PARAMETRE_EXCEL instead.
        /// </summary>
        internal void SendMessageList(List<string> listeCheminFichier)
        {
            var parametres = listeCheminFichier != null && listeCheminFichier.Count > 0
                ? Constante.PARAMETRES_COLLECTE + string.Join(Constante.SEPARATEUR_PARAMETRE_NUMERIQUE, listeCheminFichier)
                : Constante.PARAMETRE_EXCEL;
            Launch_(EnumProduitAddIn.Builder, parametres);
        }

        /// <summary>
        /// Forwards param to Builder only when a Builder process for the current user is found;
        /// otherwise it asks the user to open Builder first.
        /// </summary>
        private void Launch_(string param)
        {
            if (GetProcesRaw(EnumProduitAddIn.Builder) != null)
            {
                Launch_(EnumProduitAddIn.Builder, param);
            }
            else
            {
                System.Windows.Forms.MessageBox.Show(MyTranslation.FW.Traduction.rs_VeuillezDAbordOuvrirLeBuilder);
            }
        }

        internal void SendBuilderCommandA()
        {
            Launch_(EnumProduitAddIn.Builder, Constante.PARAMETRE_HOMETRUCK);
        }

        internal void SendBuilderCommandB()
        {
            Launch_(EnumProduitAddIn.Builder, Constante.PARAMETRE_MESSENGER);
        }

        /// <summary>
        /// Same guard as Launch_(string), written inline: the parameter is sent only if Builder is
        /// already running.
        /// </summary>
        internal void SendBuilderCommandC()
        {
            if (GetProcesRaw(EnumProduitAddIn.Builder) != null)
            {
                Launch_(EnumProduitAddIn.Builder, Constante.PARAMETRE_CYRITIA);
            }
            else
            {
                System.Windows.Forms.MessageBox.Show(MyTranslation.FW.Traduction.rs_VeuillezDAbordOuvrirLeBuilder);

            }
        }

        internal void SendBuilderCommandD()
        {
            if (GetProcesRaw(EnumProduitAddIn.Builder) != null)
            {
                Launch_(EnumProduitAddIn.Builder, Constante.PARAMETRE_298);
            }
            else
            {
                MessageBox.Show(MyTranslation.FW.Traduction.rs_VeuillezDAbordOuvrirLeBuilder);
            }
        }

        internal void SendBuilderCommandE()
        {
            Launch_(EnumProduitAddIn.Builder, Constante.PARAMETRE_BDF_STATS);
        }

        internal void SendBuilderCommandF()
        {
            Launch_(EnumProduitAddIn.Builder, Constante.PARAMETRE_EXTRACTIONBILAN);
        }

        internal void SendBuilderCommandG()
        {
            Launch_(EnumProduitAddIn.Builder, Constante.PARAMETRE_COMPTER_COLLECTES);
        }

        /// <summary>
        /// Runs a built-in Office control, given by its idMso, through the host Excel application's
        /// command bars.
        /// </summary>
        internal void ExecuteMsoCommandOne()
        {
            AddInHost.GetThisAddIn().Application.CommandBars.ExecuteMso(Constante.IDMSO_ASSISTANCE);
        }

        internal void ExecuteMsoCommandTwo()
        {
            AddInHost.GetThisAddIn().Application.CommandBars.ExecuteMso(Constante.IDMSO_GITHUB);
        }

        /// <summary>
        /// ActiveChart is null when no chart is active, so the type is changed only when a chart is
        /// active; otherwise the call does nothing.
        /// </summary>
        internal void SetActiveChartType(Microsoft.Office.Interop.Excel.XlChartType chart)
        {
            var graphique = AddInHost.GetThisAddIn().Application.ActiveChart;
            if (graphique != null)
            {
                AddInHost.GetThisAddIn().Application.ActiveChart.ChartType = chart;
            }
        }


        internal void SendMessengerCommandA()
        {
            Launch_(EnumProduitAddIn.Messenger, Constante.PARAMETRE_LANCER_MESSENGER);
        }

        internal void SendMessengerCommandB()
        {
            Launch_(EnumProduitAddIn.Messenger, Constante.PARAMETRE_LANCER_MESSENGER_TRANSFERTS);
        }

        /// <summary>
        /// When ProductPaths.IsEnabled() is true, the editor parameter goes through the
        /// running-Builder check; otherwise the plain parameter is sent with no check.
        /// </summary>
        internal void SendConditionalCommandOne()
        {
            if (ProductPaths.IsEnabled())
            {
                this.Launch_(Constante.PARAMETRE_EDITORMAGASIN);
            }
            else
            {
                Launch_(EnumProduitAddIn.Builder, Constante.PARAMETRE_MAGASIN);
            }

        }

        internal void SendConditionalCommandTwo()
        {
            if (ProductPaths.IsEnabled())
            {
                this.Launch_(Constante.PARAMETRE_EDITORTRANSFERTS);
            }
            else
            {
                Launch_(EnumProduitAddIn.Builder, Constante.PARAMETRE_TRANSFERTS);
            }
        }

        internal void SendToggleMessage(bool pIsBuilder)
        {
            Launch_(EnumProduitAddIn.Builder, pIsBuilder ? Constante.PARAMETRE_VIEWERBUILDER : Constante.PARAMETRE_VIEWERMESSENGER);
        }

        internal void SendBuilderCommandH()
        {
            Launch_(EnumProduitAddIn.Builder, Constante.PARAMETRE_VIEWERSOLVER);
        }

        /// <summary>
        /// Sends the scenario parameter only when IsBuilderDontLanched reports exactly one matching
        /// process and a Builder process for the current user exists. Otherwise nothing happens and
        /// no message is shown.
        /// </summary>
        internal void SendBuilderCommandI()
        {
            if (IsBuilderDontLanched() && GetProcesRaw(EnumProduitAddIn.Builder) != null)
            {
                Launch_(EnumProduitAddIn.Builder, Constante.PARAMETRE_EXECUTERSCENARIO);
            }
        }

        internal void SendBuilderCommandJ()
        {
            Launch_(EnumProduitAddIn.Builder, Constante.PARAMETRE_VIEWARBRES);
        }

        internal void SendBuilderCommandK()
        {
            Launch_(EnumProduitAddIn.Builder, Constante.PARAMETRE_GESTION);
        }

        /// <summary>
        /// Sends parametres to Builder and, when isAttendre is true, blocks in Wait. The finally
        /// clause makes the wait happen even if launching throws, e.g. when the product lookup in
        /// FindProductPath fails.
        /// </summary>
        public void Launch(string parametres, bool isAttendre = false)
        {
            try
            {
                Launch_(EnumProduitAddIn.Builder, parametres);
            }
            finally
            {
                if (isAttendre)
                {
                    Wait();
                }
            }
        }

        /// <summary>
        /// When IsEnabled() is true, Cyritia and Messenger go through the running-Builder check and
        /// return; other products, or all products when it is false, fall through. A product other
        /// than Builder that is already running gets the open-last-file parameter. Builder, or a
        /// product that is not yet running, is started with an empty command line.
        /// </summary>
        internal void SendToProduct(EnumProduitAddIn pEnumProduitAddIn)
        {
            if (ProductPaths.IsEnabled())
            {
                switch (pEnumProduitAddIn)
                {
                    case EnumProduitAddIn.Cyritia:
                        this.Launch_(ProductPaths._nomDossierProduitCyritia);
                        return;
                    case EnumProduitAddIn.Messenger:
                        this.Launch_(Constante.PARAMETRE_MESSENGERECO);
                        return;
                }
            }

            if (GetProcesRaw(pEnumProduitAddIn) != null && pEnumProduitAddIn != EnumProduitAddIn.Builder)
            {
                Launch_(pEnumProduitAddIn, Constante.PARAMETRE_OUVRIR_DERNIER_FICHIER);
            }
            else
            {
                Launch_(pEnumProduitAddIn, string.Empty);
            }
        }

        /// <summary>
        /// Each pass pumps pending dispatcher work through DoEvents, which is where a call to
        /// ActionFinie can arrive and clear the flag. The loop also stops as soon as no Builder
        /// process is found, so closing Builder ends the wait too.
        /// </summary>
        private void Wait()
        {
            _isWaiting = true;
            while (_isWaiting && GetProcesRaw(EnumProduitAddIn.Builder) != null)
            {
                DoEvents();
            }
        }

        /// <summary>
        /// Ends a pending Wait by clearing _isWaiting; when nothing is waiting, the flag simply
        /// stays false.
        /// </summary>
        public void ActionFinie()
        {
            _isWaiting = false;
        }

        /// <summary>
        /// Asks the add-in to update its icons for the workbook currently active in Excel.
        /// </summary>
        public void UpdateIcons()
        {
            AddInHost.GetThisAddIn().UpdateIcons(AddInHost.GetThisAddIn().Application.ActiveWorkbook);
        }

        /// <summary>
        /// Resolves the executable with FindProductPath. If no file exists there, including when
        /// the search returned null, it shows the product's full title in a translated
        /// not-installed message and returns. Otherwise it starts the process with the trimmed
        /// parameter string; any exception from starting is shown to the user and written to the
        /// journal rather than rethrown. param must not be null because of the Trim call.
        /// </summary>
        private static void Launch_(EnumProduitAddIn pEnumProduitAddIn, string param)
        {
            var fileNameExe = FindProductPath(pEnumProduitAddIn);

            if (!System.IO.File.Exists(fileNameExe))
            {
                System.Windows.Forms.MessageBox.Show(string.Format(MyTranslation.FW.Traduction.rs_ProduitXPasInstalledSurPoste, ProductPaths.GetProductName(pEnumProduitAddIn, true)));
                return;
            }

            try
            {
                GalroVik.FW.Helper.ProcessHelper.Start(fileNameExe, param.Trim(), false, false, false);
            }
            catch (Exception e)
            {
                System.Windows.Forms.MessageBox.Show(e.Message);
                GalroVik.FW.Helper.Journal.EcrireException(e);
            }
        }

        /// <summary>
        /// Searches upward from the folder of the executing assembly's code base. At each level it
        /// tries product folder/executable, then the collect layout from
        /// GetCheminFichierProduitCollecte, and returns the first file that exists. Starting in
        /// R/X/Y it checks R/X/Y, then R/X, then R. A product missing from ExecutablePaths makes
        /// the dictionary lookup throw before any search.
        /// </summary>
        internal static string FindProductPath(EnumProduitAddIn pEnumProduitAddIn)
        {
            var pCheminDossier = Path.GetDirectoryName(new Uri(Assembly.GetExecutingAssembly().CodeBase).LocalPath);
            var nomFichier = ProductPaths.ExecutablePaths[pEnumProduitAddIn];
            var nomFichierCollecte = GetCheminFichierProduitCollecte(pEnumProduitAddIn);

            while (pCheminDossier != null)
            {
                if (System.IO.File.Exists(Path.Combine(pCheminDossier, nomFichier)))
                {
                    return Path.Combine(pCheminDossier, nomFichier);
                }

                if (System.IO.File.Exists(Path.Combine(pCheminDossier, nomFichierCollecte)))
                {
                    return Path.Combine(pCheminDossier, nomFichierCollecte);
                }

                // GetParent gives null at the root, which ends the loop and leads to the null
                // result.
                pCheminDossier = System.IO.Directory.GetParent(pCheminDossier)?.FullName;
            }

            return null;
        }

        /// <summary>
        /// Builds product folder / collect folder / executable for Builder, Cyritia and Messenger;
        /// any other value, such as Center, throws ArgumentOutOfRangeException.
        /// </summary>
        private static string GetCheminFichierProduitCollecte(EnumProduitAddIn pEnumProduitAddIn)
        {
            switch (pEnumProduitAddIn)
            {
                case EnumProduitAddIn.Builder:
                    return Path.Combine(ProductPaths._nomDossierProduitBuilder, _nomDossierCollecteProduitBuilder, ProductPaths._nomExeBuilder);
                case EnumProduitAddIn.Cyritia:
                    return Path.Combine(ProductPaths._nomDossierProduitCyritia, _nomDossierCollecteProduitBuilder, ProductPaths._nomExeCyritia);
                case EnumProduitAddIn.Messenger:
                    return Path.Combine(ProductPaths._nomDossierAppMessenger, _nomDossierCollecteProduitBuilder, ProductPaths._nomExeMessenger);
                default:
                    throw new ArgumentOutOfRangeException(nameof(pEnumProduitAddIn));
            }
        }

        /// <summary>
        /// Looks for a current-user process named after the located executable's file name without
        /// extension, so detecting a running product depends on the same upward search as launching
        /// it. Callers treat null as not running.
        /// </summary>
        private static System.Diagnostics.Process GetProcesRaw(EnumProduitAddIn pEnumProduitAddIn)
        {
            var p = GalroVik.FW.Helper.ProcessHelper.GetProcessByNameCurrentUser(Path.GetFileNameWithoutExtension(FindProductPath(pEnumProduitAddIn)));
            return p;
        }

        /// <summary>
        /// True only when exactly one process named "BuilderError" has a name that starts,
        /// case-insensitively, with the Builder prefix.
        /// </summary>
        private static bool IsBuilderDontLanched()
        {
            return System.Diagnostics.Process.GetProcessesByName("BuilderError").Count(t => t.ProcessName.ToUpper().StartsWith(ProductPaths._prefixBuilder.ToUpper())) == 1;
        }
        #endregion

        #region DOEVENTS
        /// <summary>
        /// Queues StopFrame at Background priority, then pushes a nested frame that processes
        /// queued dispatcher work until StopFrame clears Continue. Background is below input and
        /// render priority, so those pending items run before the frame exits.
        /// </summary>
        [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand, Flags = System.Security.Permissions.SecurityPermissionFlag.UnmanagedCode)]
        public static void DoEvents()
        {
            var nestedFrame = new System.Windows.Threading.DispatcherFrame();
            System.Windows.Threading.Dispatcher.CurrentDispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new System.Windows.Threading.DispatcherOperationCallback(StopFrame), nestedFrame);
            System.Windows.Threading.Dispatcher.PushFrame(nestedFrame);
        }

        /// <summary>
        /// Setting Continue to false makes the PushFrame call in DoEvents return.
        /// </summary>
        internal static object StopFrame(object frame)
        {
            ((System.Windows.Threading.DispatcherFrame)frame).Continue = false;
            return null;
        }


        #endregion
    }
}
