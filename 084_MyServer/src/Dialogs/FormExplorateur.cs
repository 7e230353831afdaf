/*
 * Shows a window whose XAML bindings read from the LocalProjectViewModel given to the constructor,
 * and returns a fixed string from the NomUniquePourSizeForm override that the base window
 * requires.
 */
using System.Windows;
using System.Windows.Controls;
using GalroVik.FW.Classe;
using GalroVik.RUI.Vue;
using GalroVik.RUI.Vue.Fenetres;
using GalroVik.RUI.VueModele;
using System.Windows.Markup;
using MyCore.FW.Helper;

namespace Dialogs
{
    internal sealed partial class FormExplorateur : global::GalroVik.RUI.Vue.Fenetres.MyWindow, IComponentConnector
    {
        public FormExplorateur(LocalProjectViewModel viewModel)
        {
            InitializeComponent();
            base.DataContext = viewModel;
        }

        public override string NomUniquePourSizeForm => "FrmHelp";
    }
}
