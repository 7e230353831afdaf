/*
 * Declares static storage for an administrator data context and form.
 */
using MyAdministrator.RUI.Vue.Forms;
using MyAdministrator.RUI.VueModele;
using System.Windows;

internal static partial class AdminForms
{


    private static AdministratorDC DC;
    private static FormAdministrator FormAdministrator;



}
