/*
 * Shows diagnostic messages held in a DiagnosticsVM. Each ConsoleHelper.NouvelleLigne event
 * appends a timestamped line to Messages, and the text box scrolls to the end on every change. The
 * static event subscription made in the constructor is removed in the Closed handler. Without that
 * removal, the event would keep the closed window alive.
 */
using System;
using System.CodeDom.Compiler;
using System.Globalization;
using System.Windows;
using GalroVik.FW.Diagnostics;
using System.Windows.Controls;
using MyKernel.RUI.VueModele;
using GalroVik.FW.Events;
using GalroVik.RUI.Vue.Fenetres;

namespace MyKernel.RUI.Vue.Fenetres
{
    /// <summary>
    /// Logique d'interaction pour FormDiagnostics.xaml
    /// </summary>
    public sealed partial class FormDiagnostics
    {
        private readonly DiagnosticsVM _diagnosticsVM;

        public FormDiagnostics(DiagnosticsVM diagnosticsVM)
        {
            _diagnosticsVM = diagnosticsVM;
            InitializeComponent();
            // The two FormDiagnostics1_Activated overloads are told apart by parameter type. The
            // EventArgs one handles Activated, and the MessageEventArgs one handles NouvelleLigne.
            Activated += FormDiagnostics1_Activated;
            ConsoleHelper.NouvelleLigne += FormDiagnostics1_Activated;
        }

        public override string NomUniquePourSizeForm
        {
            get
            {
                return "FormDiagnostics";
            }
        }

        private void FormDiagnostics1_Activated(object sender, EventArgs e)
        {
            // Reassigned on every activation, not only the first.
            DataContext = _diagnosticsVM;
        }

        private void FormDiagnostics1_Activated(object sender, MessageEventArgs e)
        {
            // Each line begins with a newline, then the current-culture date and time, " : " and
            // the message. For message "ok", this appends "\n<time> : ok".
            _diagnosticsVM.Messages += "\n" + DateTime.Now.ToString(CultureInfo.CurrentCulture) + " : " +
                                       e.Message;
        }

        private void FormulaireDeDiagnostics_Closed(object sender, EventArgs e)
        {
            // Undoes the NouvelleLigne subscription from the constructor.
            ConsoleHelper.NouvelleLigne -= FormDiagnostics1_Activated;
        }

        private void txtMessages_TextChanged(object sender, TextChangedEventArgs e)
        {
            ((TextBox)sender).ScrollToEnd();
        }
    }
}
