using GalroVik.RUI.Vue.Fenetres;
using GalroVik.RUI.VueModele;
using GalroVik.RUI.VueModele.Interface;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyMessenger.RUI.VueModele;
using System;
using System.ComponentModel;
using System.Windows;

namespace App.Search
{
    /// <summary>
    /// Logique d'interaction pour ExecutionExpeditionWindows.xaml
    /// </summary>
    internal sealed partial class ExecutionExpeditionWindow : MyWindow
    {
        private readonly ExecutionExpeditionDC _context;

        public ExecutionExpeditionWindow(ExecutionExpeditionDC context)
        {
            _context = context;
            InitializeComponent();
            DataContext = context;
        }

        public override string NomUniquePourSizeForm => nameof(ExecutionExpeditionDC);

        /// <summary>
        /// The window may close only once the shipment is PasLanced. In any other state the
        /// close is cancelled, even after a cancel was requested.
        /// </summary>
        protected async override void OnClosing(CancelEventArgs e)
        {
            // A shipment waiting asynchronously is cancelled without asking.
            var lAnnulerExpedition = _context.GetEtatTraitement() == EnumEtatTraitement.EnAttente;

            if (MyCore.FW.Helper.ExtensionsHelper.IsIn(_context.GetEtatTraitement(), new[] { EnumEtatTraitement.EnCours, EnumEtatTraitement.EnAttente }))
            {
                var lEnCoursExecutionTraitement = _context.GetEtatTraitement() == EnumEtatTraitement.EnCours;

                // A running shipment is paused while the prompt is open. If the user declines to
                // stop, it is relaunched, so the pause never outlives the prompt.
                if (lEnCoursExecutionTraitement)
                {
                    _context.PauseExpedition();
                }

                if (GalroVik.FW.Classe.Prompt.ShowMessage(MyTranslation.FW.Traduction.rs_FermerFenetreArreteExpedition, GalroVik.FW.MyEnum.EnumCustomDialogIcons.Warning, GalroVik.FW.MyEnum.EnumBoutonsDialog.YesNo) == GalroVik.FW.MyEnum.EnumDialogResult.OK)
                {
                    lAnnulerExpedition = true;
                }
                else if (lEnCoursExecutionTraitement)
                {
                    _context.LancerAsync(false);
                }
            }

            if (lAnnulerExpedition)
            {
                // The close is held while the cancellation runs; once it ends, the window closes
                // again only if the cancellation brought the shipment back to PasLanced.
                e.Cancel = true;
                try
                {
                    // A failure to cancel is only logged, and the state check below still decides
                    // whether the window closes.
                    await _context.CancelExpeditionAsync();
                }
                catch(Exception exception)
                {
                    GalroVik.FW.Helper.Journal.EcrireException(exception);
                }

                if (_context.GetEtatTraitement() == EnumEtatTraitement.PasLanced)
                {
                    Close();
                }
                return;
            }

            if (_context.GetEtatTraitement() == EnumEtatTraitement.PasLanced)
            {
                // Outstanding work is drained before the base close runs.
                _context.WaitUntilNoneRunning();
                base.OnClosing(e);
            }
            else
            {
                e.Cancel = true;
            }
        }
    }
}
