using System.Windows;
using MyAdministrator.RUI.Vue.Forms;
using MyAdministrator.RUI.VueModele;

internal static partial class AdminForms
{
    /// <summary>
    /// Opens the Administrator's main window on the data context that startup built; the window's own start asks for
    /// the server and the sign-in.
    /// </summary>
    internal static void RunMain(string[] args, AdministratorDC dc)
    {
        DC = dc;
        FormAdministrator = new FormAdministrator(DC);
        Application.Current.MainWindow = FormAdministrator;
        FormAdministrator.Show();
    }
}
