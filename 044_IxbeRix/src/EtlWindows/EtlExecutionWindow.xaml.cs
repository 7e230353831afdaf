/*
 * Window that follows an ETL run: its view binds to the given ExecutionETLDC, which is set as data
 * context right after the XAML components load.
 */
using GalroVik.RUI.Vue.Fenetres;
using IxbeRix.RUI.VueModele;

namespace EtlWindows
{
    /// <summary>
    /// Fenêtre de suivi de l'exécution d'un ETL
    /// </summary>
    internal sealed partial class EtlExecutionWindow : MyWindow
    {
        public EtlExecutionWindow(ExecutionETLDC executionETLDC)
        {
            InitializeComponent();
            DataContext = executionETLDC;
        }

        public override string NomUniquePourSizeForm => "3F6A2C91-8B4D-4E57-A1C3-5D7E9F0B2A64";
    }
}
