/*
 * Window showing the FormatEditorVM it is given as data context, with its own type name as its
 * NomUniquePourSizeForm key.
 */
namespace App.Views
{
    using GalroVik.RUI.Vue.Fenetres;

    internal partial class ReportSettingsWindow
    {
        internal ReportSettingsWindow(FormatEditorVM formatEditor)
        {
            this.InitializeComponent();
            this.DataContext = formatEditor;
        }

        public override string NomUniquePourSizeForm => nameof(ReportSettingsWindow);
    }
}
