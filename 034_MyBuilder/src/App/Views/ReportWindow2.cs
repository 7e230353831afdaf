/*
 * Code-behind for a ribbon window that uses a ReportContext2 as its data context, closes the
 * report popup whenever the window loses focus or moves, hides the main window instead of closing
 * on the close command, and handles a set of menu and button clicks. The context is the only state
 * the handlers share: it must expose ManagerConfigurationBuilderVM from construction, while its
 * ReportVM may be null, and the comment and field menus check for that before use. The spreadsheet
 * menus connect through FabriqueTableur, then read or write the active cell's comment or turn a
 * report comment into XML shown in a dialog. A key sequence reveals a hidden button and the
 * banner, and one menu paints a fixed grid of cell colors into a new workbook, visiting the cells
 * in a random order.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using MyBuilder.BI.BI.Classe;
using MyBuilder.BI.Persistance.Classe;
using MyBuilder.BI.Persistance.Helper;
using MyBuilder.Engine.Client.MyTableur;
using MyBuilder.RPC.Client.Helper;
using MyBuilder.RUI;
using MyBuilder.RUI.Vue.UserControls;
using MyBuilder.RUI.VueModele;
using MyException.FW.Classe;
using MyException.FW.Interface;
using GalroVik.FW.Classe;
using GalroVik.FW.Helper;
using GalroVik.FW.MyEnum;
using GalroVik.RUI;
using GalroVik.RUI.Classe;
using GalroVik.RUI.Conversion;
using GalroVik.RUI.Helper;
using MyKernel.RPC.Client.Interfaces;
using MyKernel.RPC.Client.MyArco;
using MyKernel.RPC.Client.MyTableur;
using MyKernel.RPC.Client.MyTableur.MyGridTableur;
using MyKernel.RPC.Client.MyTableur.MyGridTableur.MyGrille;
using MyKernel.RPC.Client.Referentiel;
using MyKernel.RUI.Commun;
using MyKernel.RUI.Helper;
using MyKernel.RUI.Vue.Composants;
using MyKernel.RUI.Vue.Fenetres;
using MyKernel.RUI.Vue.Fenetres.FenetreChoix;
using MyKernel.RUI.Vue.UserControls;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.UserControls;
using MyOffice.FW.Win.MyOutlook;
using MyPersistance.FW.Persistance.Classe;
using MyTableur.FW.FW.Classe;
using MyTableur.FW.FW.Interface;
using MyTableur.FW.FW.MyEnum;
using System.Windows.Threading;

namespace App.Views
{
    internal sealed partial class ReportWindow2 : MyRibbonWindow
    {
        /// <summary>
        /// Shared state for every handler, set once in the constructor and never replaced. It is
        /// also the DataContext, so the XAML bindings and this code-behind read the same object. It
        /// is dereferenced without a null check in the constructor and in several handlers, so a
        /// null argument fails as soon as InitialiserGoNext runs.
        /// </summary>
        private readonly ReportContext2 context;

        /// <summary>
        /// Overrides the base window's key with a fixed string. The base class decides how this key
        /// is used, so any change to the string alters what the base class looks up or stores under
        /// it.
        /// </summary>
        public override string NomUniquePourSizeForm
        {
            // The getter takes no input and reads no state, so every instance of this window
            // returns the same key.
            get
            {
                // The literal is the whole result. It does not depend on the window's title or the
                // context.
                return "MainWindow";
            }
        }

        /// <summary>
        /// The order of the steps below matters. Named elements exist only after
        /// InitializeComponent, the context must be stored before InitialiserGoNext reads its
        /// banner, and the popup handlers are attached last, once the context they close through is
        /// in place.
        /// </summary>
        internal ReportWindow2(ReportContext2 context)
        {
            // Builds the XAML tree and assigns the named fields such as Go_Next and
            // ButtonContextMenu. Any code that touches those fields earlier would find them null.
            InitializeComponent();
            // Stores the context before anything reads it. InitialiserGoNext and every event
            // handler use this field instead of the DataContext property.
            this.context = context;
            // Bindings declared in XAML resolve against this object from now on, including those
            // on child elements that inherit the DataContext.
            base.DataContext = this.context;
            // Hides the revealed controls at startup. It reads
            // context.ManagerConfigurationBuilderVM, so it must come after the field assignment,
            // and it touches Go_Next, so it must come after InitializeComponent.
            InitialiserGoNext();
            // Deactivated fires when another window or application takes activation. Closing the
            // report popup here keeps it from staying open over other windows.
            Deactivated += Fenetre_LostFocus;
            // When the window is dragged, its popup would otherwise stay at its old screen
            // position, so moving the window closes it through the same handler.
            LocationChanged += Fenetre_LostFocus;
            // LostFocus is a routed event with RoutedEventArgs. The handler's EventArgs parameter
            // still accepts it through delegate contravariance, so one method serves all three
            // subscriptions.
            LostFocus += Fenetre_LostFocus;
        }

        /// <summary>
        /// Starts the update check only after the window's content has been rendered, so the check
        /// cannot delay the first paint of the window.
        /// </summary>
        protected override void OnContentRendered(EventArgs e)
        {
            // The base call raises the ContentRendered event before the background work is queued,
            // so subscribers see the normal order.
            base.OnContentRendered(e);
            // The check runs on a thread-pool thread and the returned Task is not awaited, so this
            // override returns at once and the UI thread stays free while the check runs.
            Task.Run(delegate
            {
                // Passes the banner view model that InitialiserGoNext hid, so the helper has the
                // banner object available when it checks for a new version. Its effect on
                // EstVisible is decided inside the helper.
                UpdaterManagerRUIHelper.VerifierNouvelleVersion(context.ManagerConfigurationBuilderVM.BandeauOscillant);
            });
        }

        /// <summary>
        /// A single handler for deactivation, window moves and focus loss. It ignores both
        /// arguments, so any of the three events has the same effect.
        /// </summary>
        private void Fenetre_LostFocus(object sender, EventArgs e)
        {
            // The null-conditional call makes this a no-op while no report page is open, which
            // happens at startup before a ReportVM exists.
            context.ReportVM?.FermerPopup();
        }

        /// <summary>
        /// Replaces the base close command. Instead of closing this window, it asks AppHelper to
        /// hide the main window, so the process and its state stay alive.
        /// </summary>
        protected override void Close_Execute()
        {
            // Nothing in this override closes the window or clears the context. The popup cleanup
            // in OnClosing therefore does not run on this path.
            AppHelper.CacherFenetrePrincipale();
        }

        /// <summary>
        /// Runs when the window really closes, for example through the quit menu, as opposed to the
        /// hide performed by Close_Execute.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            // The base call raises the Closing event first. The cleanup below still runs even if a
            // Closing handler sets e.Cancel, because e.Cancel is not checked here.
            base.OnClosing(e);
            // Closes any open popup and clears the context's history in a single call, after the
            // base processing.
            context.FermerPopupEtViderHistorique();
        }

        /// <summary>
        /// Opens a button's own context menu on a left click. WPF opens a context menu on right
        /// click by default, so this handler also makes it open on a normal click.
        /// </summary>
        private void ContextMenuButton_Click(object sender, RoutedEventArgs e)
        {
            // The direct cast throws InvalidCastException if the handler is attached to something
            // other than a Button. The null-conditional below only covers a null sender.
            Button button = (Button)sender;
            // A button without a ContextMenu is ignored, so the handler can be attached to any
            // button.
            if (button?.ContextMenu != null)
            {
                // A ContextMenu is not part of the visual tree and does not inherit the button's
                // DataContext, so it is copied by hand before opening. Without this, bindings
                // inside the menu would resolve against nothing.
                button.ContextMenu.DataContext = button.DataContext;
                // Setting IsOpen shows the menu. The DataContext copy must come first, or the menu
                // items would bind to the old context while they render.
                button.ContextMenu.IsOpen = true;
            }
        }

        /// <summary>
        /// Puts the revealable controls into their hidden start state. Only RootWindow_KeyUp makes
        /// them visible again, and nothing in this file hides them afterwards.
        /// </summary>
        private void InitialiserGoNext()
        {
            // Collapsed removes the button from layout entirely, so it takes no space until it is
            // revealed.
            Go_Next.Visibility = Visibility.Collapsed;
            // Gives the hidden button a fixed text as its content. The text is shown as-is once
            // the button becomes visible.
            Go_Next.Content = "http://easteregg.example/#/";
            // The banner starts hidden and is shown again by the same key sequence that reveals
            // the button.
            context.ManagerConfigurationBuilderVM.BandeauOscillant.EstVisible = false;
        }

        /// <summary>
        /// Click handler of the revealed button. It copies the DataContext like
        /// ContextMenuButton_Click does, but then opens the window-level ButtonContextMenu element.
        /// </summary>
        private void Go_Next_Click(object sender, RoutedEventArgs e)
        {
            // A direct cast, so the handler assumes it is attached to a Button.
            Button button = (Button)sender;
            // Unlike ContextMenuButton_Click, there is no null check here. The button must have a
            // ContextMenu, or this line throws NullReferenceException.
            button.ContextMenu.DataContext = button.DataContext;
            // Opens the named ButtonContextMenu, which is not necessarily the menu whose
            // DataContext was set on the line above.
            ButtonContextMenu.IsOpen = true;
        }

        /// <summary>
        /// Hands every released key to _Sequence. Once it reports that the sequence is complete,
        /// the hidden button and banner are shown.
        /// </summary>
        private void RootWindow_KeyUp(object sender, KeyEventArgs e)
        {
            // IsCompletedBy receives only the key, not any modifier state. How progress is kept
            // between presses, and when it resets, is decided inside _Sequence.
            if (_Sequence.IsCompletedBy(e.Key))
            {
                // Makes the button take part in layout again. Repeating the sequence sets the same
                // values again and has no further effect.
                Go_Next.Visibility = Visibility.Visible;
                // Shows the banner that InitialiserGoNext hid, so the banner view model receives
                // the banner content through the same flag.
                context.ManagerConfigurationBuilderVM.BandeauOscillant.EstVisible = true;
            }
        }

        private void MenuGraphique_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Each click builds a new view model and window, so several diagnostics windows can be
        /// open at once and none of them shares state with another.
        /// </summary>
        private void MenuDiagnostics_Click(object sender, RoutedEventArgs e)
        {
            // Show opens the window modelessly and returns at once, so this window stays usable
            // while diagnostics is open.
            new FormDiagnostics(new DiagnosticsVM()).Show();
        }

        /// <summary>
        /// Builds a fixed list of cell descriptions, shuffles it with random keys, then creates a
        /// new workbook and colors one cell per entry. Each cell is handled by its own background
        /// task, so the cells appear in random order.
        /// </summary>
        private void MenuCarte_Click(object sender, RoutedEventArgs e)
        {
            // A single Random instance for the whole table, so the keys come from one sequence.
            // Creating one per entry could give repeated values if they were seeded close together
            // in time.
            Random random = new Random();
            // Entries are grouped by their first value from 0 to 41, and within each group the
            // second value counts down from 29 to 0, giving 42 times 30, that is 1260 entries. The
            // next three values are passed unchanged to ColorierCellule. The sixth is
            // random.Next(1260), an integer from 0 to 1259 drawn independently for each entry, so
            // duplicate keys are possible even though the range matches the entry count.
            List<Sextuple<int, int, int, int, int, int>> list = new Sextuple<int, int, int, int, int, int>[]
            {
                new Sextuple<int, int, int, int, int, int>(0, 29, 114, 132, 82, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(0, 28, 123, 135, 87, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(0, 27, 115, 132, 78, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(0, 26, 115, 132, 78, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(0, 25, 115, 132, 78, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(0, 24, 107, 124, 70, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(0, 23, 110, 127, 73, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(0, 22, 113, 126, 72, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(0, 21, 107, 124, 70, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(0, 20, 104, 123, 68, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(0, 19, 107, 124, 70, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(0, 18, 115, 128, 75, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(0, 17, 113, 126, 73, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(0, 16, 110, 127, 73, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(0, 15, 110, 127, 73, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(0, 14, 112, 129, 75, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(0, 13, 110, 127, 73, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(0, 12, 113, 126, 72, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(0, 11, 108, 125, 70, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(0, 10, 112, 127, 72, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(0, 9, 113, 126, 72, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(0, 8, 113, 126, 72, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(0, 7, 113, 126, 72, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(0, 6, 113, 126, 72, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(0, 5, 113, 126, 72, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(0, 4, 113, 126, 72, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(0, 3, 113, 126, 72, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(0, 2, 113, 126, 72, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(0, 1, 113, 126, 72, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(0, 0, 113, 130, 76, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(1, 29, 118, 134, 85, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(1, 28, 124, 136, 88, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(1, 27, 123, 135, 87, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(1, 26, 124, 136, 88, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(1, 25, 128, 140, 94, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(1, 24, 124, 136, 88, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(1, 23, 116, 133, 79, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(1, 22, 121, 133, 85, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(1, 21, 118, 131, 78, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(1, 20, 116, 132, 83, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(1, 19, 123, 136, 83, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(1, 18, 123, 136, 83, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(1, 17, 115, 132, 78, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(1, 16, 115, 128, 75, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(1, 15, 121, 134, 81, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(1, 14, 125, 138, 84, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(1, 13, 123, 136, 83, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(1, 12, 119, 132, 79, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(1, 11, 113, 126, 72, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(1, 10, 119, 132, 78, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(1, 9, 115, 128, 74, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(1, 8, 113, 126, 72, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(1, 7, 111, 128, 73, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(1, 6, 112, 129, 74, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(1, 5, 115, 128, 74, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(1, 4, 121, 134, 80, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(1, 3, 120, 133, 80, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(1, 2, 120, 133, 80, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(1, 1, 123, 136, 83, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(1, 0, 123, 135, 87, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(2, 29, 130, 142, 94, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(2, 28, 135, 144, 97, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(2, 27, 126, 138, 90, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(2, 26, 130, 142, 94, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(2, 25, 129, 141, 95, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(2, 24, 128, 140, 94, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(2, 23, 130, 141, 85, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(2, 22, 123, 136, 83, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(2, 21, 125, 138, 84, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(2, 20, 124, 137, 84, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(2, 19, 130, 141, 85, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(2, 18, 130, 141, 85, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(2, 17, 124, 137, 84, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(2, 16, 125, 138, 85, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(2, 15, 131, 140, 83, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(2, 14, 130, 141, 85, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(2, 13, 130, 141, 85, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(2, 12, 127, 137, 84, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(2, 11, 123, 136, 82, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(2, 10, 127, 138, 82, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(2, 9, 130, 141, 85, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(2, 8, 128, 139, 83, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(2, 7, 130, 141, 85, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(2, 6, 130, 141, 85, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(2, 5, 130, 141, 85, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(2, 4, 131, 140, 87, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(2, 3, 131, 140, 87, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(2, 2, 128, 138, 85, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(2, 1, 124, 137, 84, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(2, 0, 125, 138, 85, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(3, 29, 141, 150, 97, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(3, 28, 143, 151, 94, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(3, 27, 136, 146, 94, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(3, 26, 141, 150, 95, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(3, 25, 139, 148, 95, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(3, 24, 135, 145, 93, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(3, 23, 132, 141, 96, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(3, 22, 130, 140, 88, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(3, 21, 130, 140, 87, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(3, 20, 128, 138, 85, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(3, 19, 133, 142, 87, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(3, 18, 132, 141, 86, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(3, 17, 119, 127, 80, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(3, 16, 90, 84, 52, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(3, 15, 75, 59, 36, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(3, 14, 74, 52, 29, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(3, 13, 89, 68, 37, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(3, 12, 107, 96, 51, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(3, 11, 134, 141, 87, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(3, 10, 136, 145, 90, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(3, 9, 134, 143, 88, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(3, 8, 134, 143, 88, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(3, 7, 142, 149, 95, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(3, 6, 137, 146, 93, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(3, 5, 131, 141, 88, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(3, 4, 131, 140, 85, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(3, 3, 134, 143, 88, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(3, 2, 131, 141, 88, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(3, 1, 137, 146, 99, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(3, 0, 136, 144, 93, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(4, 29, 145, 152, 98, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(4, 28, 148, 151, 96, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(4, 27, 145, 152, 98, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(4, 26, 145, 153, 96, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(4, 25, 145, 152, 98, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(4, 24, 147, 155, 98, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(4, 23, 145, 153, 96, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(4, 22, 141, 150, 95, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(4, 21, 133, 143, 90, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(4, 20, 136, 145, 90, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(4, 19, 144, 152, 95, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(4, 18, 110, 115, 75, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(4, 17, 38, 23, 30, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(4, 16, 39, 23, 24, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(4, 15, 55, 37, 25, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(4, 14, 81, 58, 24, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(4, 13, 105, 79, 28, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(4, 12, 112, 85, 30, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(4, 11, 110, 83, 38, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(4, 10, 143, 146, 91, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(4, 9, 147, 154, 100, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(4, 8, 147, 154, 100, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(4, 7, 145, 153, 96, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(4, 6, 149, 156, 102, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(4, 5, 145, 152, 98, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(4, 4, 145, 152, 98, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(4, 3, 148, 156, 99, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(4, 2, 143, 152, 97, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(4, 1, 142, 150, 103, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(4, 0, 138, 147, 100, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(5, 29, 153, 157, 96, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(5, 28, 155, 159, 98, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(5, 27, 150, 154, 95, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(5, 26, 147, 155, 98, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(5, 25, 152, 159, 105, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(5, 24, 153, 160, 108, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(5, 23, 152, 159, 105, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(5, 22, 150, 157, 103, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(5, 21, 149, 156, 102, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(5, 20, 152, 159, 105, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(5, 19, 139, 143, 92, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(5, 18, 32, 26, 26, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(5, 17, 25, 16, 21, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(5, 16, 42, 26, 29, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(5, 15, 81, 57, 31, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(5, 14, 146, 119, 50, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(5, 13, 196, 169, 80, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(5, 12, 206, 181, 89, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(5, 11, 169, 141, 68, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(5, 10, 121, 108, 56, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(5, 9, 155, 163, 106, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(5, 8, 154, 162, 105, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(5, 7, 156, 159, 104, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(5, 6, 158, 161, 106, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(5, 5, 156, 159, 104, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(5, 4, 148, 156, 99, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(5, 3, 153, 161, 104, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(5, 2, 155, 163, 106, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(5, 1, 154, 162, 105, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(5, 0, 143, 151, 100, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(6, 29, 160, 163, 108, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(6, 28, 161, 164, 109, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(6, 27, 159, 160, 100, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(6, 26, 157, 165, 108, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(6, 25, 165, 170, 106, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(6, 24, 155, 162, 108, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(6, 23, 154, 161, 109, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(6, 22, 155, 159, 108, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(6, 21, 154, 159, 105, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(6, 20, 152, 155, 100, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(6, 19, 85, 84, 56, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(6, 18, 23, 13, 22, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(6, 17, 28, 17, 25, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(6, 16, 60, 38, 27, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(6, 15, 124, 98, 37, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(6, 14, 189, 164, 72, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(6, 13, 220, 193, 102, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(6, 12, 225, 198, 107, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(6, 11, 216, 188, 104, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(6, 10, 121, 101, 50, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(6, 9, 145, 144, 98, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(6, 8, 160, 168, 111, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(6, 7, 160, 167, 113, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(6, 6, 158, 163, 107, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(6, 5, 158, 161, 106, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(6, 4, 163, 166, 111, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(6, 3, 164, 171, 117, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(6, 2, 160, 163, 108, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(6, 1, 155, 163, 106, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(6, 0, 152, 159, 105, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(7, 29, 160, 163, 108, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(7, 28, 162, 165, 110, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(7, 27, 162, 163, 103, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(7, 26, 170, 171, 111, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(7, 25, 171, 171, 107, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(7, 24, 162, 165, 110, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(7, 23, 148, 157, 104, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(7, 22, 139, 152, 99, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(7, 21, 118, 129, 87, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(7, 20, 116, 125, 78, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(7, 19, 42, 37, 31, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(7, 18, 23, 13, 22, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(7, 17, 34, 21, 31, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(7, 16, 99, 73, 38, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(7, 15, 163, 137, 53, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(7, 14, 191, 164, 73, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(7, 13, 211, 184, 95, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(7, 12, 213, 186, 97, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(7, 11, 211, 184, 95, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(7, 10, 144, 115, 57, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(7, 9, 106, 85, 54, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(7, 8, 170, 173, 120, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(7, 7, 165, 172, 118, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(7, 6, 162, 169, 115, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(7, 5, 167, 174, 120, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(7, 4, 167, 170, 115, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(7, 3, 168, 175, 121, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(7, 2, 152, 159, 105, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(7, 1, 143, 150, 96, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(7, 0, 148, 155, 101, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(8, 29, 132, 139, 95, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(8, 28, 149, 154, 100, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(8, 27, 159, 160, 100, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(8, 26, 170, 171, 111, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(8, 25, 170, 171, 111, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(8, 24, 161, 164, 109, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(8, 23, 124, 138, 89, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(8, 22, 110, 130, 81, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(8, 21, 100, 115, 76, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(8, 20, 90, 98, 57, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(8, 19, 26, 20, 22, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(8, 18, 24, 15, 20, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(8, 17, 35, 23, 25, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(8, 16, 107, 79, 32, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(8, 15, 147, 118, 52, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(8, 14, 160, 132, 58, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(8, 13, 172, 144, 70, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(8, 12, 210, 182, 98, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(8, 11, 188, 158, 85, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(8, 10, 143, 113, 59, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(8, 9, 84, 58, 43, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(8, 8, 162, 159, 104, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(8, 7, 169, 176, 124, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(8, 6, 163, 170, 118, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(8, 5, 143, 150, 99, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(8, 4, 128, 134, 86, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(8, 3, 133, 140, 88, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(8, 2, 127, 134, 80, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(8, 1, 117, 124, 80, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(8, 0, 108, 115, 71, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(9, 29, 134, 141, 97, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(9, 28, 137, 145, 98, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(9, 27, 155, 159, 98, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(9, 26, 169, 170, 110, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(9, 25, 170, 172, 109, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(9, 24, 146, 155, 100, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(9, 23, 88, 105, 71, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(9, 22, 90, 107, 71, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(9, 21, 77, 92, 59, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(9, 20, 70, 79, 52, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(9, 19, 31, 18, 25, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(9, 18, 28, 17, 23, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(9, 17, 39, 25, 25, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(9, 16, 129, 102, 47, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(9, 15, 134, 104, 50, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(9, 14, 146, 116, 54, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(9, 13, 145, 115, 51, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(9, 12, 192, 164, 81, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(9, 11, 149, 119, 57, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(9, 10, 115, 82, 47, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(9, 9, 69, 41, 37, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(9, 8, 135, 137, 90, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(9, 7, 155, 157, 107, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(9, 6, 144, 152, 101, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(9, 5, 109, 116, 74, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(9, 4, 99, 105, 69, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(9, 3, 101, 107, 71, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(9, 2, 113, 119, 75, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(9, 1, 102, 108, 72, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(9, 0, 96, 102, 68, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(10, 29, 131, 138, 96, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(10, 28, 131, 139, 92, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(10, 27, 144, 151, 99, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(10, 26, 157, 157, 103, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(10, 25, 157, 160, 105, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(10, 24, 118, 129, 86, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(10, 23, 79, 98, 66, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(10, 22, 83, 99, 70, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(10, 21, 80, 93, 65, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(10, 20, 72, 78, 52, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(10, 19, 33, 22, 28, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(10, 18, 34, 21, 28, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(10, 17, 35, 22, 32, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(10, 16, 121, 93, 45, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(10, 15, 200, 168, 85, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(10, 14, 209, 177, 90, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(10, 13, 181, 152, 72, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(10, 12, 203, 175, 91, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(10, 11, 206, 178, 94, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(10, 10, 158, 130, 65, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(10, 9, 61, 40, 35, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(10, 8, 102, 91, 63, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(10, 7, 97, 97, 59, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(10, 6, 91, 91, 57, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(10, 5, 85, 88, 59, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(10, 4, 83, 90, 59, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(10, 3, 91, 96, 64, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(10, 2, 99, 105, 71, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(10, 1, 99, 105, 71, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(10, 0, 93, 98, 68, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(11, 29, 102, 108, 82, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(11, 28, 112, 119, 85, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(11, 27, 103, 113, 79, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(11, 26, 109, 119, 82, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(11, 25, 115, 125, 88, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(11, 24, 113, 123, 86, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(11, 23, 93, 103, 69, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(11, 22, 88, 97, 66, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(11, 21, 78, 84, 58, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(11, 20, 55, 55, 43, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(11, 19, 37, 22, 27, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(11, 18, 38, 21, 27, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(11, 17, 35, 23, 27, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(11, 16, 91, 64, 34, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(11, 15, 167, 137, 64, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(11, 14, 209, 178, 88, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(11, 13, 172, 142, 69, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(11, 12, 195, 167, 84, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(11, 11, 203, 175, 91, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(11, 10, 130, 104, 53, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(11, 9, 60, 41, 35, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(11, 8, 70, 56, 43, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(11, 7, 78, 76, 53, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(11, 6, 78, 76, 53, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(11, 5, 78, 80, 56, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(11, 4, 82, 89, 58, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(11, 3, 83, 90, 59, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(11, 2, 84, 89, 59, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(11, 1, 84, 89, 59, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(11, 0, 68, 64, 52, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(12, 29, 92, 94, 76, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(12, 28, 80, 88, 67, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(12, 27, 80, 88, 67, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(12, 26, 91, 104, 76, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(12, 25, 81, 94, 68, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(12, 24, 73, 81, 60, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(12, 23, 70, 77, 57, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(12, 22, 68, 76, 55, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(12, 21, 60, 69, 47, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(12, 20, 48, 43, 37, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(12, 19, 38, 21, 26, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(12, 18, 38, 21, 27, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(12, 17, 37, 21, 26, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(12, 16, 84, 58, 35, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(12, 15, 144, 113, 51, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(12, 14, 174, 145, 67, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(12, 13, 139, 108, 51, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(12, 12, 153, 122, 57, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(12, 11, 183, 150, 71, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(12, 10, 92, 62, 39, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(12, 9, 53, 33, 30, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(12, 8, 69, 56, 41, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(12, 7, 78, 76, 53, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(12, 6, 78, 76, 53, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(12, 5, 79, 82, 53, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(12, 4, 82, 87, 57, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(12, 3, 80, 82, 58, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(12, 2, 81, 86, 56, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(12, 1, 78, 82, 57, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(12, 0, 63, 59, 47, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(13, 29, 91, 95, 76, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(13, 28, 80, 87, 66, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(13, 27, 78, 86, 64, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(13, 26, 84, 92, 68, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(13, 25, 84, 93, 68, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(13, 24, 78, 86, 65, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(13, 23, 76, 84, 63, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(13, 22, 74, 82, 61, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(13, 21, 65, 70, 52, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(13, 20, 47, 39, 37, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(13, 19, 38, 21, 27, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(13, 18, 38, 21, 27, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(13, 17, 38, 21, 26, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(13, 16, 69, 45, 31, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(13, 15, 123, 94, 41, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(13, 14, 162, 132, 59, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(13, 13, 150, 120, 51, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(13, 12, 183, 150, 71, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(13, 11, 164, 129, 63, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(13, 10, 56, 32, 41, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(13, 9, 60, 41, 35, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(13, 8, 68, 59, 43, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(13, 7, 78, 76, 53, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(13, 6, 78, 76, 53, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(13, 5, 78, 76, 53, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(13, 4, 77, 79, 55, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(13, 3, 78, 80, 56, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(13, 2, 79, 81, 57, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(13, 1, 75, 77, 54, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(13, 0, 65, 61, 49, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(14, 29, 91, 94, 75, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(14, 28, 80, 88, 67, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(14, 27, 79, 87, 66, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(14, 26, 78, 86, 65, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(14, 25, 78, 86, 65, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(14, 24, 78, 86, 65, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(14, 23, 78, 86, 65, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(14, 22, 78, 86, 65, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(14, 21, 74, 81, 63, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(14, 20, 43, 33, 32, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(14, 19, 38, 21, 27, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(14, 18, 38, 21, 27, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(14, 17, 38, 21, 27, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(14, 16, 55, 36, 30, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(14, 15, 86, 58, 34, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(14, 14, 118, 87, 43, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(14, 13, 155, 124, 57, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(14, 12, 173, 143, 71, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(14, 11, 69, 45, 35, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(14, 10, 50, 30, 29, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(14, 9, 57, 38, 32, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(14, 8, 74, 67, 49, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(14, 7, 80, 82, 58, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(14, 6, 78, 76, 53, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(14, 5, 78, 76, 53, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(14, 4, 78, 76, 53, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(14, 3, 78, 76, 53, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(14, 2, 76, 74, 53, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(14, 1, 66, 62, 50, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(14, 0, 62, 58, 47, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(15, 29, 95, 93, 72, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(15, 28, 88, 93, 73, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(15, 27, 80, 88, 67, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(15, 26, 71, 79, 58, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(15, 25, 70, 78, 57, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(15, 24, 70, 78, 57, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(15, 23, 71, 79, 58, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(15, 22, 71, 79, 58, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(15, 21, 70, 78, 57, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(15, 20, 42, 25, 31, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(15, 19, 38, 21, 27, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(15, 18, 38, 21, 27, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(15, 17, 49, 31, 27, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(15, 16, 77, 52, 30, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(15, 15, 73, 48, 28, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(15, 14, 76, 51, 29, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(15, 13, 90, 63, 34, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(15, 12, 57, 37, 30, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(15, 11, 50, 30, 29, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(15, 10, 50, 30, 29, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(15, 9, 57, 38, 34, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(15, 8, 94, 96, 74, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(15, 7, 103, 112, 81, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(15, 6, 93, 99, 71, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(15, 5, 87, 91, 68, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(15, 4, 79, 83, 60, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(15, 3, 79, 81, 59, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(15, 2, 72, 69, 50, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(15, 1, 65, 61, 49, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(15, 0, 60, 56, 45, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(16, 29, 109, 101, 65, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(16, 28, 92, 94, 72, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(16, 27, 95, 94, 64, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(16, 26, 105, 106, 66, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(16, 25, 92, 99, 66, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(16, 24, 86, 95, 68, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(16, 23, 88, 97, 66, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(16, 22, 80, 86, 60, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(16, 21, 62, 65, 46, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(16, 20, 38, 21, 27, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(16, 19, 38, 21, 27, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(16, 18, 39, 22, 28, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(16, 17, 84, 60, 32, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(16, 16, 128, 102, 43, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(16, 15, 119, 92, 39, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(16, 14, 126, 99, 46, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(16, 13, 148, 123, 57, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(16, 12, 52, 33, 27, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(16, 11, 50, 30, 29, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(16, 10, 50, 30, 29, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(16, 9, 57, 40, 33, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(16, 8, 97, 104, 71, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(16, 7, 105, 114, 87, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(16, 6, 104, 113, 82, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(16, 5, 103, 112, 81, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(16, 4, 96, 101, 78, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(16, 3, 86, 89, 68, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(16, 2, 74, 75, 57, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(16, 1, 68, 64, 52, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(16, 0, 67, 60, 50, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(17, 29, 102, 90, 64, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(17, 28, 102, 90, 66, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(17, 27, 111, 107, 60, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(17, 26, 120, 110, 59, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(17, 25, 129, 124, 69, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(17, 24, 68, 70, 46, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(17, 23, 62, 65, 38, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(17, 22, 52, 53, 35, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(17, 21, 46, 28, 26, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(17, 20, 39, 22, 28, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(17, 19, 63, 40, 32, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(17, 18, 69, 42, 31, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(17, 17, 129, 103, 44, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(17, 16, 174, 149, 65, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(17, 15, 173, 148, 64, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(17, 14, 178, 153, 69, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(17, 13, 175, 150, 70, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(17, 12, 118, 87, 43, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(17, 11, 57, 36, 31, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(17, 10, 50, 30, 29, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(17, 9, 51, 31, 30, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(17, 8, 60, 58, 37, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(17, 7, 79, 71, 52, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(17, 6, 75, 70, 48, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(17, 5, 84, 75, 34, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(17, 4, 97, 82, 41, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(17, 3, 105, 93, 53, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(17, 2, 88, 91, 70, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(17, 1, 86, 90, 75, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(17, 0, 80, 81, 67, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(18, 29, 102, 90, 66, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(18, 28, 102, 95, 66, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(18, 27, 112, 107, 67, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(18, 26, 120, 112, 63, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(18, 25, 135, 127, 65, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(18, 24, 141, 133, 71, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(18, 23, 112, 104, 57, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(18, 22, 63, 58, 36, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(18, 21, 39, 23, 24, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(18, 20, 38, 21, 27, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(18, 19, 76, 51, 29, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(18, 18, 83, 55, 31, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(18, 17, 156, 128, 54, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(18, 16, 202, 177, 84, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(18, 15, 212, 187, 94, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(18, 14, 207, 182, 89, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(18, 13, 215, 190, 97, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(18, 12, 200, 175, 82, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(18, 11, 152, 123, 53, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(18, 10, 60, 34, 35, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(18, 9, 46, 27, 31, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(18, 8, 53, 38, 33, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(18, 7, 62, 49, 33, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(18, 6, 60, 47, 31, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(18, 5, 92, 72, 37, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(18, 4, 106, 85, 40, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(18, 3, 109, 88, 43, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(18, 2, 104, 89, 50, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(18, 1, 88, 76, 52, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(18, 0, 90, 77, 58, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(19, 29, 102, 90, 66, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(19, 28, 111, 106, 66, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(19, 27, 124, 117, 65, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(19, 26, 130, 121, 62, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(19, 25, 137, 129, 67, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(19, 24, 121, 112, 53, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(19, 23, 76, 67, 36, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(19, 22, 44, 33, 27, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(19, 21, 52, 34, 22, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(19, 20, 39, 23, 26, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(19, 19, 66, 43, 25, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(19, 18, 89, 58, 29, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(19, 17, 156, 128, 54, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(19, 16, 207, 182, 89, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(19, 15, 224, 199, 106, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(19, 14, 222, 197, 104, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(19, 13, 225, 200, 107, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(19, 12, 227, 202, 109, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(19, 11, 212, 187, 95, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(19, 10, 109, 82, 29, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(19, 9, 54, 30, 26, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(19, 8, 51, 37, 34, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(19, 7, 73, 55, 31, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(19, 6, 82, 61, 32, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(19, 5, 92, 72, 37, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(19, 4, 118, 95, 45, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(19, 3, 122, 101, 46, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(19, 2, 114, 90, 42, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(19, 1, 92, 71, 42, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(19, 0, 107, 76, 47, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(20, 29, 123, 114, 73, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(20, 28, 147, 138, 83, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(20, 27, 152, 142, 83, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(20, 26, 134, 124, 73, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(20, 25, 115, 101, 62, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(20, 24, 80, 66, 40, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(20, 23, 42, 26, 29, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(20, 22, 68, 49, 32, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(20, 21, 112, 84, 36, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(20, 20, 98, 72, 37, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(20, 19, 82, 56, 31, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(20, 18, 91, 60, 29, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(20, 17, 150, 120, 48, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(20, 16, 209, 184, 91, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(20, 15, 227, 202, 109, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(20, 14, 227, 202, 110, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(20, 13, 229, 206, 113, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(20, 12, 233, 209, 119, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(20, 11, 225, 200, 107, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(20, 10, 173, 146, 57, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(20, 9, 94, 68, 35, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(20, 8, 47, 26, 35, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(20, 7, 54, 39, 34, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(20, 6, 100, 81, 38, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(20, 5, 107, 86, 41, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(20, 4, 136, 116, 45, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(20, 3, 138, 117, 50, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(20, 2, 108, 82, 47, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(20, 1, 94, 68, 43, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(20, 0, 100, 73, 44, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(21, 29, 146, 137, 82, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(21, 28, 140, 128, 80, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(21, 27, 107, 83, 59, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(21, 26, 88, 59, 51, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(21, 25, 70, 51, 45, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(21, 24, 34, 22, 36, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(21, 23, 32, 23, 28, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(21, 22, 47, 36, 32, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(21, 21, 83, 63, 39, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(21, 20, 112, 91, 44, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(21, 19, 140, 109, 44, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(21, 18, 119, 89, 29, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(21, 17, 151, 123, 50, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(21, 16, 209, 184, 92, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(21, 15, 231, 208, 115, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(21, 14, 233, 209, 119, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(21, 13, 233, 209, 119, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(21, 12, 231, 208, 115, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(21, 11, 230, 207, 114, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(21, 10, 219, 195, 99, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(21, 9, 148, 122, 48, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(21, 8, 51, 32, 34, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(21, 7, 41, 28, 35, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(21, 6, 73, 53, 42, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(21, 5, 126, 104, 46, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(21, 4, 122, 94, 44, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(21, 3, 111, 77, 49, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(21, 2, 111, 77, 49, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(21, 1, 109, 76, 43, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(21, 0, 111, 78, 47, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(22, 29, 131, 100, 72, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(22, 28, 109, 76, 59, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(22, 27, 99, 62, 53, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(22, 26, 94, 60, 51, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(22, 25, 40, 34, 48, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(22, 24, 32, 24, 35, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(22, 23, 22, 13, 32, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(22, 22, 25, 17, 32, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(22, 21, 30, 23, 30, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(22, 20, 42, 30, 30, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(22, 19, 57, 37, 38, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(22, 18, 91, 68, 37, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(22, 17, 131, 105, 44, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(22, 16, 196, 171, 81, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(22, 15, 230, 207, 114, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(22, 14, 233, 209, 119, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(22, 13, 233, 209, 119, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(22, 12, 227, 202, 110, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(22, 11, 217, 192, 100, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(22, 10, 187, 160, 83, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(22, 9, 122, 93, 49, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(22, 8, 64, 38, 37, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(22, 7, 45, 28, 34, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(22, 6, 37, 28, 33, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(22, 5, 103, 81, 44, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(22, 4, 131, 99, 48, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(22, 3, 129, 97, 48, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(22, 2, 127, 93, 47, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(22, 1, 122, 87, 47, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(22, 0, 112, 77, 47, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(23, 29, 98, 70, 67, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(23, 28, 115, 76, 61, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(23, 27, 108, 69, 54, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(23, 26, 82, 57, 53, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(23, 25, 42, 34, 49, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(23, 24, 26, 18, 31, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(23, 23, 22, 14, 27, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(23, 22, 25, 17, 30, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(23, 21, 40, 30, 31, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(23, 20, 50, 39, 33, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(23, 19, 40, 29, 35, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(23, 18, 39, 28, 32, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(23, 17, 65, 49, 34, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(23, 16, 116, 90, 39, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(23, 15, 164, 138, 63, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(23, 14, 180, 151, 75, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(23, 13, 172, 142, 70, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(23, 12, 151, 123, 58, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(23, 11, 120, 93, 46, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(23, 10, 111, 86, 46, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(23, 9, 95, 77, 39, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(23, 8, 78, 62, 39, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(23, 7, 47, 35, 39, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(23, 6, 45, 31, 44, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(23, 5, 45, 32, 42, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(23, 4, 122, 89, 48, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(23, 3, 138, 99, 44, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(23, 2, 139, 98, 44, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(23, 1, 144, 104, 43, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(23, 0, 115, 74, 46, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(24, 29, 94, 67, 72, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(24, 28, 101, 66, 60, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(24, 27, 104, 66, 57, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(24, 26, 60, 43, 51, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(24, 25, 37, 29, 40, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(24, 24, 30, 23, 31, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(24, 23, 43, 29, 29, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(24, 22, 53, 38, 33, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(24, 21, 62, 48, 35, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(24, 20, 57, 42, 35, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(24, 19, 54, 44, 34, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(24, 18, 40, 30, 31, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(24, 17, 33, 24, 29, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(24, 16, 49, 38, 34, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(24, 15, 89, 67, 43, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(24, 14, 108, 85, 44, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(24, 13, 109, 86, 44, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(24, 12, 113, 89, 45, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(24, 11, 113, 89, 45, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(24, 10, 80, 58, 45, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(24, 9, 62, 48, 39, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(24, 8, 76, 57, 40, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(24, 7, 51, 39, 39, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(24, 6, 49, 36, 45, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(24, 5, 49, 36, 46, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(24, 4, 110, 71, 42, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(24, 3, 138, 90, 44, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(24, 2, 138, 90, 44, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(24, 1, 130, 80, 45, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(24, 0, 84, 56, 53, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(25, 29, 89, 67, 70, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(25, 28, 97, 68, 72, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(25, 27, 91, 64, 53, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(25, 26, 47, 36, 50, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(25, 25, 40, 30, 41, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(25, 24, 28, 20, 33, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(25, 23, 48, 33, 38, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(25, 22, 75, 52, 36, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(25, 21, 88, 61, 40, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(25, 20, 64, 48, 33, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(25, 19, 39, 30, 31, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(25, 18, 41, 31, 32, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(25, 17, 31, 24, 32, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(25, 16, 31, 24, 32, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(25, 15, 49, 37, 39, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(25, 14, 78, 62, 37, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(25, 13, 76, 59, 41, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(25, 12, 86, 69, 43, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(25, 11, 81, 63, 41, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(25, 10, 66, 48, 36, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(25, 9, 55, 40, 37, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(25, 8, 55, 39, 40, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(25, 7, 49, 37, 39, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(25, 6, 49, 36, 45, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(25, 5, 49, 36, 46, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(25, 4, 89, 50, 53, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(25, 3, 125, 76, 44, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(25, 2, 130, 81, 49, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(25, 1, 129, 80, 48, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(25, 0, 72, 51, 58, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(26, 29, 91, 69, 72, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(26, 28, 104, 76, 64, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(26, 27, 82, 64, 54, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(26, 26, 45, 34, 48, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(26, 25, 40, 29, 45, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(26, 24, 28, 19, 40, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(26, 23, 22, 13, 32, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(26, 22, 42, 30, 32, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(26, 21, 86, 62, 34, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(26, 20, 79, 57, 36, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(26, 19, 43, 33, 34, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(26, 18, 31, 24, 32, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(26, 17, 31, 24, 32, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(26, 16, 31, 24, 32, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(26, 15, 39, 28, 34, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(26, 14, 62, 48, 39, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(26, 13, 75, 58, 40, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(26, 12, 64, 47, 37, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(26, 11, 60, 46, 37, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(26, 10, 52, 40, 40, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(26, 9, 49, 37, 37, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(26, 8, 47, 35, 39, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(26, 7, 49, 36, 46, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(26, 6, 49, 36, 46, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(26, 5, 49, 36, 46, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(26, 4, 68, 43, 46, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(26, 3, 146, 116, 62, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(26, 2, 146, 119, 64, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(26, 1, 146, 119, 64, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(26, 0, 108, 84, 60, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(27, 29, 95, 71, 59, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(27, 28, 90, 65, 60, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(27, 27, 60, 43, 53, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(27, 26, 45, 34, 48, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(27, 25, 40, 29, 45, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(27, 24, 30, 21, 42, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(27, 23, 22, 13, 32, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(27, 22, 22, 13, 32, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(27, 21, 33, 27, 29, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(27, 20, 57, 42, 35, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(27, 19, 53, 38, 33, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(27, 18, 30, 23, 31, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(27, 17, 30, 23, 31, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(27, 16, 33, 23, 32, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(27, 15, 36, 24, 34, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(27, 14, 58, 43, 36, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(27, 13, 66, 50, 37, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(27, 12, 59, 44, 37, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(27, 11, 54, 38, 39, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(27, 10, 52, 36, 39, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(27, 9, 47, 35, 37, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(27, 8, 46, 34, 38, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(27, 7, 49, 36, 46, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(27, 6, 51, 38, 48, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(27, 5, 58, 42, 45, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(27, 4, 47, 36, 50, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(27, 3, 91, 72, 55, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(27, 2, 120, 94, 59, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(27, 1, 116, 93, 59, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(27, 0, 106, 84, 60, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(28, 29, 81, 61, 60, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(28, 28, 59, 46, 56, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(28, 27, 45, 34, 48, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(28, 26, 45, 34, 48, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(28, 25, 42, 31, 47, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(28, 24, 26, 17, 36, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(28, 23, 22, 13, 32, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(28, 22, 22, 13, 32, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(28, 21, 22, 13, 32, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(28, 20, 25, 17, 30, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(28, 19, 43, 33, 32, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(28, 18, 28, 20, 31, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(28, 17, 23, 15, 30, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(28, 16, 30, 23, 31, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(28, 15, 34, 22, 34, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(28, 14, 43, 32, 36, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(28, 13, 60, 46, 37, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(28, 12, 60, 46, 37, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(28, 11, 49, 37, 39, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(28, 10, 44, 31, 38, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(28, 9, 37, 24, 34, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(28, 8, 39, 27, 37, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(28, 7, 49, 36, 43, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(28, 6, 64, 46, 44, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(28, 5, 68, 48, 47, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(28, 4, 50, 37, 47, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(28, 3, 49, 36, 46, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(28, 2, 72, 53, 49, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(28, 1, 86, 67, 53, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(28, 0, 81, 61, 54, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(29, 29, 81, 61, 60, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(29, 28, 75, 56, 58, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(29, 27, 46, 34, 48, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(29, 26, 45, 34, 48, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(29, 25, 42, 31, 47, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(29, 24, 23, 14, 33, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(29, 23, 22, 13, 32, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(29, 22, 22, 13, 32, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(29, 21, 22, 13, 32, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(29, 20, 22, 13, 32, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(29, 19, 25, 17, 30, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(29, 18, 26, 18, 31, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(29, 17, 22, 14, 29, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(29, 16, 30, 20, 31, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(29, 15, 34, 22, 34, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(29, 14, 34, 22, 34, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(29, 13, 45, 33, 35, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(29, 12, 59, 44, 37, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(29, 11, 46, 34, 38, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(29, 10, 38, 26, 36, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(29, 9, 33, 21, 33, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(29, 8, 36, 24, 36, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(29, 7, 47, 35, 37, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(29, 6, 54, 43, 39, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(29, 5, 65, 47, 45, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(29, 4, 66, 48, 46, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(29, 3, 58, 42, 45, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(29, 2, 50, 37, 47, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(29, 1, 65, 46, 48, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(29, 0, 81, 61, 54, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(30, 29, 81, 61, 60, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(30, 28, 68, 52, 55, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(30, 27, 45, 34, 48, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(30, 26, 37, 28, 47, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(30, 25, 30, 21, 40, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(30, 24, 22, 13, 32, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(30, 23, 22, 13, 32, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(30, 22, 22, 13, 32, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(30, 21, 22, 13, 32, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(30, 20, 22, 13, 32, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(30, 19, 22, 14, 29, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(30, 18, 25, 17, 32, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(30, 17, 22, 13, 32, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(30, 16, 25, 17, 32, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(30, 15, 30, 19, 33, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(30, 14, 33, 21, 33, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(30, 13, 36, 24, 34, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(30, 12, 52, 36, 37, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(30, 11, 50, 34, 37, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(30, 10, 33, 21, 35, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(30, 9, 33, 21, 33, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(30, 8, 33, 21, 33, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(30, 7, 46, 34, 38, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(30, 6, 42, 30, 34, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(30, 5, 59, 40, 42, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(30, 4, 59, 40, 44, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(30, 3, 54, 37, 43, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(30, 2, 49, 35, 48, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(30, 1, 49, 36, 46, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(30, 0, 71, 53, 49, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(31, 29, 77, 58, 60, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(31, 28, 56, 43, 53, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(31, 27, 43, 32, 48, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(31, 26, 30, 21, 42, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(31, 25, 27, 18, 39, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(31, 24, 22, 13, 32, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(31, 23, 22, 13, 32, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(31, 22, 22, 13, 32, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(31, 21, 22, 13, 32, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(31, 20, 22, 13, 32, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(31, 19, 22, 13, 32, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(31, 18, 22, 13, 32, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(31, 17, 22, 13, 32, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(31, 16, 22, 13, 32, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(31, 15, 22, 13, 32, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(31, 14, 32, 21, 35, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(31, 13, 33, 21, 33, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(31, 12, 39, 26, 36, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(31, 11, 38, 26, 36, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(31, 10, 33, 21, 33, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(31, 9, 33, 21, 33, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(31, 8, 33, 21, 33, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(31, 7, 36, 24, 34, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(31, 6, 60, 45, 40, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(31, 5, 99, 67, 44, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(31, 4, 90, 62, 40, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(31, 3, 85, 55, 44, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(31, 2, 57, 40, 46, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(31, 1, 49, 36, 46, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(31, 0, 51, 38, 48, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(32, 29, 62, 45, 61, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(32, 28, 47, 36, 50, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(32, 27, 37, 26, 42, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(32, 26, 30, 21, 42, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(32, 25, 28, 19, 40, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(32, 24, 22, 13, 32, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(32, 23, 22, 13, 32, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(32, 22, 22, 13, 32, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(32, 21, 22, 13, 32, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(32, 20, 22, 13, 32, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(32, 19, 22, 13, 32, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(32, 18, 22, 13, 32, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(32, 17, 22, 13, 32, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(32, 16, 22, 13, 32, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(32, 15, 22, 13, 32, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(32, 14, 24, 13, 30, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(32, 13, 27, 16, 32, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(32, 12, 32, 21, 35, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(32, 11, 39, 25, 38, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(32, 10, 82, 66, 40, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(32, 9, 131, 110, 47, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(32, 8, 137, 118, 60, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(32, 7, 95, 76, 43, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(32, 6, 95, 66, 36, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(32, 5, 104, 70, 42, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(32, 4, 105, 72, 39, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(32, 3, 102, 71, 43, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(32, 2, 62, 42, 44, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(32, 1, 46, 33, 50, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(32, 0, 49, 35, 50, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(33, 29, 59, 45, 58, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(33, 28, 45, 34, 48, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(33, 27, 37, 25, 45, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(33, 26, 39, 27, 47, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(33, 25, 30, 21, 40, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(33, 24, 27, 18, 37, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(33, 23, 22, 13, 32, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(33, 22, 22, 13, 32, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(33, 21, 22, 13, 32, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(33, 20, 22, 13, 32, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(33, 19, 22, 13, 32, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(33, 18, 22, 13, 32, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(33, 17, 22, 13, 32, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(33, 16, 22, 13, 32, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(33, 15, 22, 13, 32, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(33, 14, 35, 25, 34, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(33, 13, 118, 92, 57, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(33, 12, 176, 143, 66, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(33, 11, 189, 157, 72, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(33, 10, 198, 166, 79, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(33, 9, 203, 171, 84, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(33, 8, 165, 137, 64, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(33, 7, 165, 137, 64, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(33, 6, 79, 50, 42, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(33, 5, 77, 48, 44, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(33, 4, 98, 66, 43, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(33, 3, 91, 63, 42, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(33, 2, 55, 35, 47, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(33, 1, 45, 32, 49, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(33, 0, 46, 33, 53, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(34, 29, 54, 42, 54, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(34, 28, 45, 34, 48, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(34, 27, 39, 27, 47, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(34, 26, 30, 21, 40, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(34, 25, 30, 21, 42, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(34, 24, 27, 18, 37, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(34, 23, 22, 13, 32, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(34, 22, 19, 15, 32, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(34, 21, 22, 17, 37, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(34, 20, 29, 19, 30, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(34, 19, 42, 27, 32, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(34, 18, 27, 16, 32, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(34, 17, 22, 13, 30, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(34, 16, 22, 13, 32, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(34, 15, 36, 20, 30, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(34, 14, 99, 79, 44, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(34, 13, 175, 139, 65, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(34, 12, 191, 156, 72, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(34, 11, 193, 159, 72, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(34, 10, 191, 157, 70, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(34, 9, 183, 148, 66, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(34, 8, 170, 134, 60, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(34, 7, 131, 99, 48, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(34, 6, 71, 45, 44, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(34, 5, 66, 40, 43, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(34, 4, 65, 39, 40, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(34, 3, 56, 30, 41, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(34, 2, 27, 18, 35, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(34, 1, 38, 27, 43, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(34, 0, 46, 33, 53, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(35, 29, 54, 42, 54, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(35, 28, 42, 31, 47, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(35, 27, 31, 22, 41, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(35, 26, 30, 21, 42, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(35, 25, 36, 27, 48, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(35, 24, 35, 26, 45, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(35, 23, 22, 13, 32, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(35, 22, 31, 19, 29, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(35, 21, 63, 36, 29, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(35, 20, 88, 54, 26, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(35, 19, 110, 72, 23, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(35, 18, 98, 63, 25, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(35, 17, 117, 85, 24, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(35, 16, 104, 76, 28, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(35, 15, 120, 87, 36, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(35, 14, 175, 139, 61, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(35, 13, 155, 120, 54, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(35, 12, 181, 145, 59, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(35, 11, 179, 142, 61, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(35, 10, 176, 139, 59, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(35, 9, 162, 125, 55, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(35, 8, 113, 83, 49, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(35, 7, 70, 45, 41, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(35, 6, 52, 31, 36, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(35, 5, 47, 29, 41, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(35, 4, 40, 22, 34, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(35, 3, 33, 20, 37, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(35, 2, 24, 16, 37, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(35, 1, 27, 15, 37, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(35, 0, 29, 17, 39, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(36, 29, 74, 44, 46, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(36, 28, 37, 25, 45, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(36, 27, 30, 21, 42, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(36, 26, 28, 19, 38, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(36, 25, 23, 14, 33, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(36, 24, 22, 14, 29, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(36, 23, 20, 12, 27, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(36, 22, 56, 30, 31, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(36, 21, 63, 34, 28, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(36, 20, 81, 47, 22, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(36, 19, 84, 50, 25, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(36, 18, 109, 74, 18, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(36, 17, 87, 52, 24, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(36, 16, 121, 80, 34, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(36, 15, 117, 73, 36, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(36, 14, 96, 60, 38, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(36, 13, 163, 126, 58, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(36, 12, 157, 120, 49, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(36, 11, 166, 130, 56, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(36, 10, 151, 115, 53, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(36, 9, 147, 109, 46, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(36, 8, 170, 135, 71, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(36, 7, 126, 101, 45, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(36, 6, 51, 43, 32, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(36, 5, 20, 11, 30, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(36, 4, 21, 12, 31, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(36, 3, 25, 16, 37, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(36, 2, 23, 14, 35, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(36, 1, 23, 14, 35, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(36, 0, 25, 16, 37, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(37, 29, 78, 46, 47, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(37, 28, 44, 32, 44, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(37, 27, 26, 17, 36, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(37, 26, 23, 14, 33, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(37, 25, 22, 13, 32, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(37, 24, 11, 9, 20, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(37, 23, 11, 10, 18, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(37, 22, 31, 19, 21, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(37, 21, 61, 33, 32, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(37, 20, 63, 34, 30, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(37, 19, 79, 44, 25, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(37, 18, 71, 37, 27, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(37, 17, 63, 34, 26, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(37, 16, 76, 42, 30, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(37, 15, 82, 49, 30, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(37, 14, 139, 98, 42, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(37, 13, 126, 88, 43, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(37, 12, 148, 113, 49, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(37, 11, 136, 99, 47, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(37, 10, 123, 83, 47, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(37, 9, 161, 127, 56, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(37, 8, 168, 134, 62, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(37, 7, 145, 109, 51, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(37, 6, 101, 69, 44, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(37, 5, 20, 11, 30, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(37, 4, 21, 12, 31, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(37, 3, 25, 16, 37, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(37, 2, 25, 16, 37, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(37, 1, 23, 14, 35, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(37, 0, 23, 14, 35, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(38, 29, 69, 43, 46, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(38, 28, 39, 25, 40, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(38, 27, 30, 17, 34, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(38, 26, 22, 13, 32, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(38, 25, 21, 12, 29, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(38, 24, 11, 10, 18, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(38, 23, 11, 10, 18, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(38, 22, 11, 10, 18, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(38, 21, 22, 12, 21, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(38, 20, 25, 14, 20, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(38, 19, 28, 17, 21, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(38, 18, 24, 13, 19, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(38, 17, 42, 24, 22, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(38, 16, 53, 29, 25, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(38, 15, 112, 67, 34, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(38, 14, 83, 55, 31, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(38, 13, 102, 72, 36, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(38, 12, 95, 60, 38, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(38, 11, 90, 54, 38, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(38, 10, 95, 60, 40, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(38, 9, 136, 99, 46, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(38, 8, 163, 129, 57, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(38, 7, 125, 86, 45, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(38, 6, 98, 61, 32, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(38, 5, 23, 12, 28, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(38, 4, 20, 11, 28, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(38, 3, 20, 11, 28, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(38, 2, 23, 14, 35, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(38, 1, 23, 14, 35, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(38, 0, 23, 14, 35, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(39, 29, 37, 19, 35, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(39, 28, 37, 19, 35, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(39, 27, 34, 20, 35, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(39, 26, 22, 13, 32, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(39, 25, 20, 12, 27, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(39, 24, 11, 10, 18, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(39, 23, 11, 10, 18, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(39, 22, 11, 10, 18, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(39, 21, 11, 10, 18, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(39, 20, 11, 10, 18, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(39, 19, 11, 10, 18, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(39, 18, 11, 10, 18, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(39, 17, 11, 10, 18, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(39, 16, 20, 13, 21, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(39, 15, 44, 25, 31, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(39, 14, 50, 30, 32, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(39, 13, 62, 37, 33, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(39, 12, 66, 38, 34, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(39, 11, 66, 38, 34, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(39, 10, 66, 38, 34, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(39, 9, 70, 41, 33, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(39, 8, 124, 92, 41, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(39, 7, 106, 71, 41, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(39, 6, 55, 31, 31, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(39, 5, 30, 16, 29, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(39, 4, 19, 12, 28, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(39, 3, 20, 12, 27, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(39, 2, 18, 9, 28, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(39, 1, 22, 13, 34, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(39, 0, 23, 14, 35, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(40, 29, 37, 19, 35, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(40, 28, 34, 20, 35, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(40, 27, 27, 16, 32, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(40, 26, 27, 16, 32, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(40, 25, 22, 14, 29, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(40, 24, 11, 10, 18, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(40, 23, 11, 10, 18, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(40, 22, 11, 10, 18, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(40, 21, 11, 10, 18, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(40, 20, 11, 10, 18, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(40, 19, 11, 10, 18, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(40, 18, 11, 10, 18, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(40, 17, 11, 10, 18, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(40, 16, 20, 13, 21, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(40, 15, 45, 24, 29, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(40, 14, 47, 26, 31, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(40, 13, 48, 27, 32, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(40, 12, 48, 27, 32, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(40, 11, 48, 27, 32, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(40, 10, 48, 27, 32, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(40, 9, 48, 27, 32, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(40, 8, 67, 39, 35, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(40, 7, 58, 37, 34, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(40, 6, 27, 16, 30, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(40, 5, 20, 11, 30, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(40, 4, 20, 12, 27, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(40, 3, 20, 12, 27, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(40, 2, 20, 11, 28, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(40, 1, 23, 14, 35, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(40, 0, 23, 14, 35, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(41, 29, 34, 20, 35, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(41, 28, 22, 13, 32, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(41, 27, 15, 11, 25, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(41, 26, 20, 12, 25, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(41, 25, 12, 9, 18, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(41, 24, 11, 10, 18, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(41, 23, 11, 10, 18, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(41, 22, 11, 10, 18, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(41, 21, 11, 10, 18, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(41, 20, 11, 10, 18, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(41, 19, 11, 10, 18, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(41, 18, 11, 10, 18, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(41, 17, 11, 10, 18, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(41, 16, 11, 10, 18, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(41, 15, 11, 10, 18, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(41, 14, 12, 9, 18, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(41, 13, 18, 10, 21, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(41, 12, 29, 17, 29, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(41, 11, 29, 17, 27, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(41, 10, 29, 17, 29, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(41, 9, 27, 16, 30, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(41, 8, 34, 20, 33, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(41, 7, 46, 27, 31, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(41, 6, 25, 13, 23, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(41, 5, 20, 11, 30, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(41, 4, 20, 12, 27, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(41, 3, 20, 12, 27, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(41, 2, 20, 12, 27, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(41, 1, 18, 9, 28, random.Next(1260)),
                new Sextuple<int, int, int, int, int, int>(41, 0, 21, 12, 31, random.Next(1260))
            }.ToList();
            // Sorts ascending by the random key. Subtraction is a safe comparison here because
            // both keys lie between 0 and 1259, so the difference cannot overflow: for keys 700
            // and 35 it returns 665, which places the second entry first. List.Sort is not stable,
            // so entries with equal keys end up in any order.
            list.Sort((Sextuple<int, int, int, int, int, int> item1, Sextuple<int, int, int, int, int, int> item2) => item1.Item6 - item2.Item6);
            // Opens a new workbook through the factory instead of attaching to an existing one, so
            // the cell colors never touch the user's open sheets.
            TableurBase retour = FabriqueTableur.CreerClasseur(EnumTableur.Excel, "starcraft 2 map", false);
            // Maximizes the new workbook's window before anything is drawn in it.
            retour.SetMaximized();
            // Sets the zoom to 80 before painting, so the grid is shown at that zoom from the
            // first colored cell.
            retour.SetZoom(80);
            // Takes the active cell of the fresh workbook as the anchor. Every background task
            // below shifts from this same range object.
            IMyRange range = retour.GetCelluleActiveBasique();
            // Derives a range from the anchor with the offset arguments 0, 0, 30 and 1 and applies
            // Dimensionner with 2.14. This happens synchronously, before any task starts.
            range.CalculOffset(0, 0, 30, 1).Dimensionner(2.14);
            // Iterates in sorted order, but it only starts the tasks. Thread-pool tasks can run at
            // the same time and finish in any order, so the sorted order is the order in which
            // tasks are queued, not a guaranteed drawing order.
            foreach (Sextuple<int, int, int, int, int, int> item3 in list)
            {
                // Since C# 5, each foreach iteration has its own item3 variable, so each lambda
                // captures its own entry and not the last one. The task is not awaited, so the
                // menu handler returns as soon as all tasks are queued.
                Task.Run(async delegate
                {
                    // Catches errors from the coloring and the shift inside the task. Without it,
                    // such an exception would be stored in a Task that nothing observes, and the
                    // user would not see it.
                    try
                    {
                        // Passes the entry's first five values to ColorierCellule and keeps the
                        // returned range as the copy source for the next step.
                        IMyRange obj = retour.ColorierCellule(item3.Item1, item3.Item2, item3.Item3, item3.Item4, item3.Item5);
                        // Awaits a shift of the shared anchor by (0, 1). The awaited result is
                        // cast from the method's declared return type to IMyRange so it can serve
                        // as the copy target.
                        IMyRange iMyRange = (IMyRange)await range.DecalerDeAsync(0, 1);
                        // Values and formats (a formula as its value) are copied, without the
                        // comment, from the colored cell to the shifted range.
                        obj.CopierCelluleCommeAsync(iMyRange, EnumCopierCellule.Copier_Tout, EnumFormuleCopierCellule.CopierValeur, EnumComplementCopierCellule.Aucun, estCopierCommentaire: false);
                    }
                    catch (Exception ex)
                    {
                        // Shows the failure from inside the background task. The second argument
                        // is passed as true, and each failing task shows its own message.
                        Prompt.ShowException(ex, true);
                    }
                });
            }
        }

        /// <summary>
        /// Writes the current report's comment into the active cell of the spreadsheet used for
        /// execution. It needs both an open report page and a successful spreadsheet connection,
        /// and it checks them in that order.
        /// </summary>
        private void MenuEcrireCommentaire_Click(object sender, RoutedEventArgs e)
        {
            // ReportVM is null until a report page is open. The guard comes before connecting, so
            // a click in the wrong place never opens a spreadsheet connection.
            if (context.ReportVM == null)
            {
                // Informs the user and leaves. Nothing has been acquired yet, so there is nothing
                // to release.
                Prompt.ShowInformation("Vous devez être dans la page d'un report pour travailler avec les commentaires.");
                // Returns before the connection is made, so no connection is created when no
                // report page is open.
                return;
            }
            using RetourAvecErreurDisposable<TableurBase> retourAvecErreurDisposable = FabriqueTableur.SeConnecter(TableurRUI.TableurPourExecution, EnumFiger.Figer_Aucun, true, false);
            // The using declaration disposes the connection when the method exits, so the
            // failed-connection return below releases it too.
            if (!retourAvecErreurDisposable.IsOperationReussie)
            {
                // Shows the errors carried by the failed result, with an empty string as the extra
                // text, and does not throw.
                Prompt.ShowRetourAvecErreur(retourAvecErreurDisposable, string.Empty);
                // Leaves before any cell is touched. The connection result is still disposed on
                // the way out.
                return;
            }
            // A structure created with its default constructor is passed to the comment builder.
            // No settings are applied to it first.
            StructureTableau structure = new StructureTableau();
            // Builds the comment text from the report's bound object and assigns it to the active
            // cell, overwriting any comment the cell already had. MenuXmlDepuisTableur can read
            // such a comment back.
            retourAvecErreurDisposable.Retour.GetCelluleActiveAvanced().Commentaire = PersistanceReportHelper.CommentaireReport(structure, context.ReportVM.ObjetBinded);
        }

        /// <summary>
        /// Puts the same comment text that MenuEcrireCommentaire writes into a cell on the
        /// clipboard instead. No spreadsheet connection is opened.
        /// </summary>
        private void MenuCopierCommentaire_Click(object sender, RoutedEventArgs e)
        {
            // The same report-page guard as the write menu, because the comment is built from
            // ReportVM.ObjetBinded.
            if (context.ReportVM == null)
            {
                // The message is the same as for the write menu, so the user sees one wording for
                // both comment actions.
                Prompt.ShowInformation("Vous devez être dans la page d'un report pour travailler avec les commentaires.");
                // Returns before the clipboard is touched, so its previous content stays as it
                // was.
                return;
            }
            // A fresh default structure, as in the write menu, so for the same bound object the
            // clipboard and the cell comment receive text built the same way.
            ClipboardHelper.SetText(PersistanceReportHelper.CommentaireReport(new StructureTableau(), context.ReportVM.ObjetBinded));
        }

        /// <summary>
        /// Reads the active cell's comment, parses it into a GroupePersistantDico and shows that
        /// group as XML. The whole path, including disposing the connection, is inside a try block,
        /// so any exception is logged and shown instead of escaping the click handler.
        /// </summary>
        private void MenuXmlDepuisTableur_Click(object sender, RoutedEventArgs e)
        {
            // The try also covers the end of the using declaration, so an exception thrown while
            // disposing the connection is caught as well.
            try
            {
                using RetourAvecErreurDisposable<TableurBase> retourAvecErreurDisposable = FabriqueTableur.SeConnecter(TableurRUI.TableurPourExecution, EnumFiger.Figer_Aucun, true, false);
                // A failed connection stops the command before the spreadsheet is read. Dispose
                // still runs when the method exits.
                if (!retourAvecErreurDisposable.IsOperationReussie)
                {
                    // Shows the errors carried by the failed connection result, as the write menu
                    // does.
                    Prompt.ShowRetourAvecErreur(retourAvecErreurDisposable, string.Empty);
                    // Returns with nothing parsed or displayed.
                    return;
                }
                // Reader passed to the spreadsheet to extract the comment. It is created for each
                // click, so no reader state carries over between clicks.
                CommentaireReader bIInfoCommentaireReader = new CommentaireReader();
                // The CancellationTokenSource is created inline and is never cancelled here, so
                // the read runs until it completes. Only the Commentaire text of the result is
                // kept.
                string text = retourAvecErreurDisposable.Retour.GetCelluleCommentaireEC(bIInfoCommentaireReader, new CancellationTokenSource()).Commentaire;
                // Handles both a null and an empty comment, so the parser never receives an empty
                // input.
                if (string.IsNullOrEmpty(text))
                {
                    // Tells the user that the active cell's comment is empty instead of showing a
                    // parse error for empty input.
                    Prompt.ShowInformation("Le commentaire de la cellule active est vide.");
                    // Returns before parsing, and the connection is disposed on the way out.
                    return;
                }
                // Parses the comment text into a tuple whose first item is the group shown below.
                // The second argument is passed as false, and the tuple's boolean item is not used
                // by this handler.
                RetourAvecErreur<Tuple<GroupePersistantDico, bool>> retour = PersistanceReport.CreerGroupeDicoDepuisCommentaireStatic(text, false);
                // Parse failures come back in the result instead of as exceptions, so they are
                // shown as errors and are not written to the log.
                if (!retour.IsOperationReussie)
                {
                    // Shows the parse errors carried by the result, with an empty string as the
                    // extra text.
                    Prompt.ShowRetourAvecErreur(retour, string.Empty);
                    // Returns without building or showing any XML.
                    return;
                }
                // Serializes only the group, the first tuple item, so the dialog shows the parsed
                // structure and not the raw comment.
                string contenu = ConvertisseurToXML.ToStringXML(retour.Retour.Item1);
                // Shows the XML in a message dialog with the application logo and a single OK
                // button. The content is passed separately from the title.
                Prompt.ShowMessage("XML généré depuis le tableur", EnumCustomDialogIcons.Logo_Application, EnumBoutonsDialog.OK, null, contenu, true);
            }
            catch (Exception ex)
            {
                // Logs the full exception before showing it, so it is recorded even if the dialog
                // below cannot be displayed.
                Journal.EcrireException(ex);
                // Shows the same exception to the user without the extra argument passed in the
                // coloring menu.
                Prompt.ShowException(ex);
            }
        }

        /// <summary>
        /// Runs the same parse-and-show path as MenuXmlDepuisTableur, but takes the text from a
        /// file chosen by the user instead of from a cell comment, and needs neither a report page
        /// nor a spreadsheet.
        /// </summary>
        private void MenuXmlDepuisFichier_Click(object sender, RoutedEventArgs e)
        {
            // Covers the file dialog, reading the file and parsing it. Exceptions such as a
            // missing or unreadable file are logged and shown.
            try
            {
                // Only an OK result continues. Cancelling the dialog skips everything silently.
                // The chosen path comes back through the out parameter, and the filter limits the
                // listed files to the shown pattern.
                if (Prompt.ShowOpenFileDialog("Ouvrir fichier XML à importer", "XML|*.xml03", "", true, out string file, string.Empty) == EnumDialogResult.OK)
                {
                    // Reads the whole file into memory as one string. With no encoding given,
                    // File.ReadAllText detects a byte-order mark and otherwise uses UTF-8.
                    string text = File.ReadAllText(file);
                    // Uses the same parser and the same false argument as the spreadsheet path, so
                    // a file must contain the same text format as a cell comment.
                    RetourAvecErreur<Tuple<GroupePersistantDico, bool>> retour = PersistanceReport.CreerGroupeDicoDepuisCommentaireStatic(text, false);
                    // A failed parse is shown through the result's errors. It is not thrown, so it
                    // is not logged.
                    if (!retour.IsOperationReussie)
                    {
                        // Shows the parse errors for the chosen file, and the handler then ends
                        // without showing XML.
                        Prompt.ShowRetourAvecErreur(retour, string.Empty);
                    }
                    else
                    {
                        // Serializes the first tuple item, exactly as the spreadsheet path does.
                        string contenu = ConvertisseurToXML.ToStringXML(retour.Retour.Item1);
                        // Uses the same dialog title as the spreadsheet path, even though the text
                        // came from a file.
                        Prompt.ShowMessage("XML généré depuis le tableur", EnumCustomDialogIcons.Logo_Application, EnumBoutonsDialog.OK, null, contenu, true);
                    }
                }
            }
            catch (Exception ex)
            {
                // The log receives any I/O or parsing exception raised after the user picked a
                // file.
                Journal.EcrireException(ex);
                // Shows the exception after it has been logged, so a failed import never closes
                // the window.
                Prompt.ShowException(ex);
            }
        }

        /// <summary>
        /// Tells the user the display name and the code identifier of the field selected in the
        /// report's field selector. It needs a report page and a selection, and it checks them in
        /// that order.
        /// </summary>
        private void MenuInfoChamp_Click(object sender, RoutedEventArgs e)
        {
            // Checked first because the selector below is reached through ReportVM.
            if (context.ReportVM == null)
            {
                // The message explains that a report page is needed to work with fields.
                Prompt.ShowInformation("Vous devez être dans la page d'un report pour travailler avec les champs.");
                // Returns before the selector is read, so a null ReportVM is never dereferenced.
                return;
            }
            // SelectedItem is null when no field is selected, which the next check handles.
            ChampReportVM selectedItem = context.ReportVM.SelecteurChampReport.SelectedItem;
            // Without a selection there is no Nom or Identifiant to show.
            if (selectedItem == null)
            {
                // Tells the user where to select a field before trying again.
                Prompt.ShowInformation("Veuillez sélectionner un champ dans dans l'onglet Mise à jour champ");
                // Returns without showing field information.
                return;
            }
            // The message shows both values. For a field whose Nom is "Total" and whose
            // Identifiant is "MontantTotal", it reads that the field name is [Total] and that it
            // is reached through ChampReportVM.MontantTotal.
            Prompt.ShowInformation($"Le nom du champ sélectionné est [{selectedItem.Nom}].\r\nIl est accessible dans le code avec la propriété ChampReportVM.{selectedItem.Identifiant}");
        }

        /// <summary>
        /// Opens the application data folder for the user. The path comes from AppDataHelper,
        /// called with false.
        /// </summary>
        private void MenuOuvrirAppData_Click(object sender, RoutedEventArgs e)
        {
            // ProcessHelper receives the folder path as the target and an empty string as
            // arguments. The three booleans are passed as given, and no result is checked here.
            ProcessHelper.Start(AppDataHelper.GetCheminAppData(false), string.Empty, true, false, false);
        }

        /// <summary>
        /// Quits by closing the application's main window. Unlike Close_Execute, which only hides
        /// it, this goes through Close.
        /// </summary>
        private void MenuQuitter_Click(object sender, RoutedEventArgs e)
        {
            // Application.Current.MainWindow is whatever window WPF records as the main one. If
            // that is this window, Close raises Closing and the popup cleanup in OnClosing runs.
            Application.Current.MainWindow.Close();
        }
    }
}
