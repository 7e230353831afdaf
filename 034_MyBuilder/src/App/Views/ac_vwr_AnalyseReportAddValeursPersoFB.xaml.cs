/*
 * Window for adding custom values to the report selected in a ReportContext. It stays topmost only
 * until its content first renders. It focuses the value box when that box becomes visible and runs
 * the add-value command when Enter is pressed. A mouse press outside the popup border ends
 * date-time entry.
 */
namespace App.Views {
    using GalroVik.RUI.Vue.Fenetres;
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Threading;

    /// <summary>
    /// Logique d'interaction pour ac_vwr_AnalyseReportAddValeursPersoFB.xaml
    /// </summary>
    internal sealed partial class ValueEntryWindow : MyWindow
    {
        public override string NomUniquePourSizeForm => ResourceStrings.diy(-1113808258);

        private readonly ReportContext contexte;

        internal ValueEntryWindow(ReportContext reportContext)
        {
            Topmost = true;
            contexte = reportContext;
            InitializeComponent();
            ValueBox.IsVisibleChanged += OnValueBoxIsVisibleChanged;
        }

        protected override void OnContentRendered(EventArgs e)
        {
            base.OnContentRendered(e);
            Topmost = false;
        }

        private void OnValueBoxIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (sender is GalroVik.RUI.Composant.AutoCompleteBox panel && panel.Visibility == Visibility.Visible)
            {
                // Focus is queued at Render priority, so it runs after the visibility change has
                // been handled rather than inside this handler.
                _ = Dispatcher.BeginInvoke(new Action(() => panel.Focus()), DispatcherPriority.Render);
            }
        }

        protected override void OnActivated(EventArgs e)
        {
            base.OnActivated(e);
            // ??= keeps any data context that is already set, so later activations do not replace
            // it with the context.
            DataContext ??= contexte;
        }

        private void OnGridKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key is Key.Enter && contexte.SelectedReport.AjouterValeurPersoCommand.CanExecute(null))
            {
                contexte.SelectedReport.AjouterValeurPersoCommand.Execute(null);
            }
        }

        private void OnPanelMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ButtonState is MouseButtonState.Pressed && !PopupBorder.IsMouseOver)
            {
                contexte.SelectedReport.IsAjoutValeurDateHeureEnCours = false;
            }
        }
    }
}
