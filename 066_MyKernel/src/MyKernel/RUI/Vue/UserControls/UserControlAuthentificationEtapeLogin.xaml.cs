namespace MyKernel.RUI.Vue.UserControls
{
    /// <summary>
    /// Logique d'interaction pour UserControlAuthentificationEtapeLogin.xaml
    /// </summary>
    public sealed partial class UserControlAuthentificationEtapeLogin : System.Windows.Controls.UserControl //Pas de DataContext pour isoler le composant du ViewModel MVVM
    {
        /// <summary>
        /// LoginPromptBlock and LoginTextBox are only created by InitializeComponent, so they are
        /// null before it runs.
        /// </summary>
        public UserControlAuthentificationEtapeLogin()
        {
            InitializeComponent();
        }
    }
}
