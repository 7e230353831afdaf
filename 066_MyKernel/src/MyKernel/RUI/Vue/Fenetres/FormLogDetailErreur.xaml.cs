using System.Collections.Generic;
using System.Windows;
using MyKernel.BI.BI.Classe;

namespace MyKernel.RUI.Vue.Fenetres
{
    /// <summary>
    /// The error details of one object of a run, under the launcher's name.
    /// </summary>
    public partial class FormLogDetailErreur : Window
    {
        public FormLogDetailErreur(EnumTypeLog typeLog, List<LogDetailErreur> erreurs, string launcherId, string launcherName, bool isExportCSVBOM)
        {
            InitializeComponent();
            Title = launcherName;
            GrilleErreurs.ItemsSource = erreurs;
        }
    }
}
