namespace MyKernel.RUI.Vue.UserControls
{
    /// <summary>
    /// The password step of a sign-in: the masked box, and the plain box shown in its place.
    /// </summary>
    public sealed partial class UserControlAuthentificationEtapeAuthentification : System.Windows.Controls.UserControl
    {
        public UserControlAuthentificationEtapeAuthentification()
        {
            InitializeComponent();
        }
    }
}
