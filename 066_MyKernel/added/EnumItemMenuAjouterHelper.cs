using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using MyTranslation.FW;

namespace MyKernel.RUI.VueModele
{
    /// <summary>
    /// Label and pictogram of an entry of the add-source menu, read from the translations and the
    /// application's resources by the entry's name.
    /// </summary>
    public static class EnumItemMenuAjouterHelper
    {
        public static string GetLibelleMenu(this EnumItemMenuAjouter item)
        {
            return Traduction.GetRessource("rs_" + item, CultureInfo.CurrentUICulture);
        }

        public static ControlTemplate GetIcon(this EnumItemMenuAjouter item)
        {
            return Application.Current?.TryFindResource("Picto" + item) as ControlTemplate;
        }
    }

    /// <summary>
    /// The kinds of project server that ServeurProjetVM's list filters the projects by, each the
    /// server name that the configuration holds.
    /// </summary>
    public static class EnumServeurProjet
    {
        public const string JiraTVA = nameof(JiraTVA);
        public const string JiraDocument = nameof(JiraDocument);
        public const string MyProjetWeb = nameof(MyProjetWeb);
        public const string MyDoc = nameof(MyDoc);
        public const string DocsClients = nameof(DocsClients);
    }
}

namespace Global
{
    /// <summary>
    /// Names read by the desktop programs' project list (the agenda project of the Outlook editions).
    /// </summary>
    public static class RUI
    {
        public static string Agenda => MyTranslation.FW.Traduction.GetRessource(nameof(Agenda), System.Globalization.CultureInfo.CurrentUICulture);
    }
}
