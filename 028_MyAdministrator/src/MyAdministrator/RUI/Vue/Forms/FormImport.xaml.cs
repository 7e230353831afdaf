/*
 * Window that hosts an ImportExtensionDC. It binds the context on its first activation. After the
 * content has rendered, it awaits the context's import loading, so the window is displayed before
 * data arrives.
 */
using System.Windows;
using MyAdministrator.RUI.VueModele;
using GalroVik.RUI.Vue.Fenetres;

namespace MyAdministrator.RUI.Vue.Forms
{
    /// <summary>
    /// Interaction logic for FormImport.xaml
    /// </summary>
    public sealed partial class FormImport : MyWindow
    {
        private readonly ImportExtensionDC m_ImportExtensionDC;

        public FormImport(ImportExtensionDC importExtensionDC)
        {
            this.InitializeComponent();

            // Stored here rather than assigned to DataContext. OnActivated does the binding later.
            this.m_ImportExtensionDC = importExtensionDC;
        }

        public override string NomUniquePourSizeForm => "demented";

        protected override void OnActivated(EventArgs args)
        {
            base.OnActivated(args);

            if (this.DataContext is null)
            {
                this.DataContext = this.m_ImportExtensionDC;
            }
        }

        /// <summary>
        /// This is async void, so the awaited load runs without blocking rendering. Any exception
        /// it throws is raised back on the dispatcher.
        /// </summary>
        protected override async void OnContentRendered(EventArgs e)
        {
            await this.m_ImportExtensionDC.ChargerFenetreImportAsync();
        }
    }
}
