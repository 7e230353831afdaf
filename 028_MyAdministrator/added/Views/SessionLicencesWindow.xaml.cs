using GalroVik.RUI.Vue.Fenetres;

namespace App.Views
{
    /// <summary>The workstations that use a user's licence, each with its delete button.</summary>
    internal sealed partial class SessionLicencesWindow : MyWindow
    {
        internal SessionLicencesWindow(SessionLicencesViewModel vueModele)
        {
            InitializeComponent();
            DataContext = vueModele;
        }

        public override string NomUniquePourSizeForm => nameof(SessionLicencesWindow);
    }
}
