/*
 * Shows a key in a window that can copy it to the clipboard and be closed. Copying sets
 * IsCopyDone, which raises its notification, and moves keyboard focus onward from FocusButton.
 * Clicking a Run opens its text through the shell.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using GalroVik.RUI.Commun.Helper;
using GalroVik.RUI.Helper;
using MyKernel.BI.Authentification;
using GalroVik.FW.Constante;
using GalroVik.RUI.VueModele;
using GalroVik.FW.Cryptage;
using GalroVik.FW.Classe;
using GalroVik.RUI.Composant;
using GalroVik.FW.Helper;
using GalroVik.RUI.Vue.Fenetres;

namespace App.Views
{
    internal sealed partial class CopyKeyWindow : FormVM
    {
        internal CopyKeyWindow(string cle)
        {
            InitializeComponent();
            _cle = cle;
        }

        public override string NomUniquePourSizeForm => "MyVueSmtpShowClientSecret";

        public string Cle => _cle;

        public string LibelleBoutonCopier => MyTranslation.FW.Traduction.rs_CopierCleEnregistrement;

        /// <summary>
        /// Inserts the copy button's label into the help text, so the text names the button the
        /// user sees.
        /// </summary>
        public string TexteAide => string.Format(MyTranslation.FW.Traduction.rs_CommentObtenirMaCleActivationReponseLibelleBouton, LibelleBoutonCopier);

        public bool IsCopyDone
        {
            get => _isCopyDone;
            set
            {
                _isCopyDone = value;
                OnPropertyChanged(MonIsCopyDonePourNotifyChanged);
            }
        }

        /// <summary>
        /// Commands are created on first access and reused afterwards.
        /// </summary>
        public ICommand CopierCommand => _copierCommand ?? (_copierCommand = new DelegateCommand(Copier));

        private void Copier()
        {
            ClipboardHelper.SetText(Cle);
            IsCopyDone = true;

            // Moves focus one step to the right of FocusButton after the copy.
            FocusButton.MoveFocus(new TraversalRequest(FocusNavigationDirection.Right));
        }

        public ICommand OkCommand => _okCommand ?? (_okCommand = new DelegateCommand(Ok));

        private void Ok()
        {
            Close();
        }

        private void Run_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Starts the clicked Run's text with shell execute, so the system's default handler
            // for that text opens it.
            ProcessHelper.Start((sender as Run).Text, string.Empty, utiliserShellExecute: true);
        }

        private readonly string _cle;

        bool _isCopyDone;

        private static readonly string MonIsCopyDonePourNotifyChanged = MyCore.FW.Helper.ReflexionHelper<CopyKeyWindow>.GetNomMembreAvecAjout(t => t.IsCopyDone);

        private ICommand _okCommand;

        private ICommand _copierCommand;
    }
}
