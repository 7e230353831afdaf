/*
 * Builds a dialog window that shows a text and up to three buttons. The constructor supplies each
 * button's caption, command and parameter, and read-only properties expose them to the view's
 * bindings. The window becomes its own DataContext on first activation, and each button is visible
 * only when its caption was given. The longer constructor chains to the shorter one and adds only
 * the third button, so both share the same title, width and owner setup.
 */
using MyCore.FW.Helper;
using GalroVik.FW;
using GalroVik.RUI.Vue.Fenetres;
using System;
using System.Windows;
using System.Windows.Input;

namespace MyKernel.RUI.Vue.Fenetres.Dialogs
{
    /// <summary>
    /// Interaction logic for FormDialogMultiBouton.xaml
    /// </summary>
    public sealed partial class FormDialogMultiBouton : MyWindow
    {
        #region Membres

        private readonly String _texte;

        private readonly String _caption1;
        private readonly String _caption2;
        private readonly String _caption3;

        private readonly String _caption4;

        private readonly ICommand command1;
        private readonly Object parameter1;

        private readonly ICommand command2;
        private readonly Object parameter2;

        private readonly ICommand command3;
        private readonly Object parameter3;

        private readonly ICommand command4;
        private readonly Object parameter4;
        #endregion

        #region Constructeurs

        /// <summary>
        /// A command and its parameter are stored together only when the command is non-null; with
        /// command1 null and parameter1 "x", Parameter1 stays null. Captions are stored either way,
        /// so a button can be visible with no command behind it.
        /// </summary>
        public FormDialogMultiBouton(String titre, String texte, Double width, String caption1 = null, ICommand command1 = null, Object parameter1 = null,
            String caption2 = null, ICommand command2 = null, Object parameter2 = null)
        {
            InitializeComponent();

            Title = titre;
            Width = width;
            _texte = texte;
            _caption1 = caption1;
            _caption2 = caption2;

            if (command1 != null)
            {
                this.command1 = command1;
                this.parameter1 = parameter1;
            }

            if (command2 != null)
            {
                this.command2 = command2;
                this.parameter2 = parameter2;
            }

            // Owner is assigned only when the dialog is built on the application's UI thread,
            // because WPF rejects an owner that lives on another thread. It is never assigned when
            // this window is itself the main window.
            if (Dispatcher.Thread == Application.Current.Dispatcher.Thread)
                if (this != Application.Current.MainWindow)
                    Owner = Application.Current.MainWindow;
        }

        public FormDialogMultiBouton(String titre, String texte, Double width,
            String caption1 = null, ICommand command1 = null, Object parameter1 = null,
            String caption2 = null, ICommand command2 = null, Object parameter2 = null,
            String caption3 = null, ICommand command3 = null, Object parameter3 = null)
            : this(titre, texte, width, caption1, command1, parameter1, caption2, command2, parameter2)
        {
            _caption3 = caption3;

            if (command3 != null)
            {
                this.command3 = command3;
                this.parameter3 = parameter3;
            }
        }
        #endregion

        #region Override

        // L'id du formulaire permettant de le reseizer
        public override String NomUniquePourSizeForm => ExtensionsHelper.AutoToString();

        public String Texte => _texte;

        public String Caption1 => _caption1;

        public String Caption2 => _caption2;

        public String Caption3 => _caption3;

        public String Caption4 => _caption4;

        /// <summary>
        /// Visibility depends only on the caption being non-null, not on it containing text.
        /// </summary>
        public Boolean Bouton1Visible => Caption1 != null;

        public Boolean Bouton2Visible => Caption2 != null;

        public Boolean Bouton3Visible => Caption3 != null;

        public Boolean Bouton4Visible => Caption4 != null;

        protected override void OnActivated(EventArgs args)
        {
            base.OnActivated(args);

            // DataContext is filled only when nothing was set before activation, so a context
            // supplied by the caller is kept. Activation can fire many times, but the assignment
            // happens once.
            if (DataContext == null)
                DataContext = this;
        }

        public ICommand Command1 => command1;

        public Object Parameter1 => parameter1;

        public ICommand Command2 => command2;

        public Object Parameter2 => parameter2;

        public ICommand Command3 => command3;

        public Object Parameter3 => parameter3;

        public ICommand Command4 => command4;

        public Object Parameter4 => parameter4;

        private void CloseButton_Click(Object sender, RoutedEventArgs e)
        {
            // Setting DialogResult to true closes a window shown with ShowDialog and makes that
            // call return true.
            base.DialogResult = true;
        }
        #endregion
    }
}
