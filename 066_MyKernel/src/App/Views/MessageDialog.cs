/*
 * Builds a message window from a main message, optional detail, technical detail and stack trace,
 * and chooses its buttons, icon and layout from the button-set and icon enums. The main
 * constructor sets up every control and stores a default result. The second constructor chains to
 * it and then shows a checkbox. Each button handler stores its result through SetDialogResult and
 * closes the window, and GetResult returns that value. Copying builds a plain-text report of the
 * version, title, messages and stack trace and puts it on the clipboard, but only while okButton
 * is visible.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using MyCore.FW.Helper;
using GalroVik.FW.MyEnum;
using GalroVik.RUI.Helper;
using GalroVik.RUI.Vue.Fenetres;
using GalroVik.RUI.Vue.Resources;
using GalroVik.RUI.VueModele;
using MyIdentity.BI.MyEditeur;
using MyTranslation.FW;


namespace App.Views
{
    internal sealed partial class MessageDialog : MyWindow
    {
        #region Champs privés

        /// <summary> Message principal </summary>
        private readonly string _message;

        /// <summary> Détail du message </summary>
        private readonly string _messageDetail;

        /// <summary> Détail technique </summary>
        private readonly string _detailTechnique;

        /// <summary> Pile d'appels </summary>
        private readonly string _stackTrace;

        /// <summary> Titre sans la version </summary>
        private readonly string _titleInitial;

        /// <summary> Nom de la propriété de la case à cocher </summary>
        private static readonly string IsCheckBoxCheckedPropertyName =
            ReflexionHelper<MessageDialog>.GetNomMembreSansAjout(dialog => dialog.IsCheckBoxChecked);

        #endregion

        #region Constructeurs

        /// <summary>
        /// Optional arguments default to a dialog with no technical detail, a collapsed expander,
        /// no version in the title, no stack trace and the translated OK/Cancel captions.
        /// </summary>
        internal MessageDialog(string message, string messageDetail, EnumCustomDialogIcons customDialogIcons,
            EnumBoutonsDialog boutonsDialog, string title, bool topMost, string detailTechnique = null, bool isVisibleExpander = false, bool isAffichageVersionDansTitre = false, string stackTrace = null, string textAutreBtn = null, string textOkBtn = null, string textCancelBtn = null) : base()
        {
            //Initialisation des composants
            InitializeComponent();

            Topmost = topMost;
            // The title is kept before the version suffix is added, so the clipboard report can
            // show it without the version.
            _titleInitial = title;
            Title = title;

            if (isAffichageVersionDansTitre)
            {
                Title += Traduction.rs_EspaceTireEspace + Editeur.VersionComplete;
            }            

            _message = message;
            _messageDetail = messageDetail;
            _detailTechnique = detailTechnique;
            _stackTrace = stackTrace;

            // Hidden by default; only the checkbox constructor makes it visible.
            checkBox.Visibility = Visibility.Collapsed;

            messageTextBlock.Inlines.Add(new Run(_message));
            if (!string.IsNullOrEmpty(_messageDetail))
            {
                messageTextBlock.Inlines.Add(new Run(Environment.NewLine));
                messageTextBlock.Inlines.Add(new Run(Environment.NewLine));
                // The detail is separated from the message by a blank line and drawn semi-bold.
                messageTextBlock.Inlines.Add(new Run(_messageDetail) { FontWeight = FontWeights.DemiBold });
            }


            if (string.IsNullOrEmpty(_messageDetail))
            {
                // titleTextBlock gets the same text as plain text with no bold run: message alone,
                // or message, blank line, detail.
                titleTextBlock.Text = _message;
            }
            else
            {
                titleTextBlock.Text = _message + Environment.NewLine + Environment.NewLine + _messageDetail;
            }

            okButtonSecondary.Visibility = boutonsDialog.IsOk() ? Visibility.Visible : Visibility.Collapsed;
            // Null or empty custom captions fall back to the translated OK and Annuler strings.
            okButtonSecondary.Content = string.IsNullOrEmpty(textOkBtn) ? Traduction.rs_OK : textOkBtn;

            cancelButton.Visibility = boutonsDialog.IsCancel() ? Visibility.Visible : Visibility.Collapsed;
            cancelButton.Content = string.IsNullOrEmpty(textCancelBtn) ? Traduction.rs_Annuler : textCancelBtn;

            yesButton.Visibility = boutonsDialog.IsYes() ? Visibility.Visible : Visibility.Collapsed;
            noButton.Visibility = boutonsDialog.IsNo() ? Visibility.Visible : Visibility.Collapsed;
            // When the button set includes Cancel, the No button is registered as the window's
            // cancel button, so the Escape key activates it.
            noButton.IsCancel = boutonsDialog.IsCancel();

            if (boutonsDialog.IsAutre())
            {
                //on privilégie de ne pas avoir 2x les deux boutons mais d'en montrer un qui dispose de la configutation la plus large attendue
                if (boutonsDialog == EnumBoutonsDialog.OKCancelAutre)
                {
                    // Only the OKCancelAutre set uses secondOtherButton. Every other set with
                    // Autre uses otherButton, so exactly one of the two is shown. textAutreBtn may
                    // be null, which leaves the button without a caption.
                    secondOtherButton.Visibility = Visibility.Visible;
                    secondOtherButton.Content = textAutreBtn;
                    otherButton.Visibility = Visibility.Collapsed;
                }
                else
                {
                    otherButton.Visibility = Visibility.Visible;
                    otherButton.Content = textAutreBtn;
                    secondOtherButton.Visibility = Visibility.Collapsed;
                }
            }
            else
            {
                otherButton.Visibility = Visibility.Collapsed;
                secondOtherButton.Visibility = Visibility.Collapsed;
            }
            // okButton is tied to the version flag, not to the button set. CopierEnClipboard tests
            // this same visibility, so copying works only when the version is shown in the title.
            okButton.Visibility = isAffichageVersionDansTitre ? Visibility.Visible : Visibility.Collapsed;


            if (!string.IsNullOrEmpty(detailTechnique))
            {
                detailsExpander.Visibility = Visibility.Visible;
                // The expander is shown only when technical detail exists. isVisibleExpander only
                // decides whether it starts open.
                detailsExpander.IsExpanded = isVisibleExpander;
                detailsTextBox.Text = detailTechnique;
            }
            else
            {
                detailsExpander.Visibility = Visibility.Collapsed;
            }

            // A null picto name means the icon value has no picture, which switches the dialog to
            // the narrower centred layout below.
            string pictoName = customDialogIcons.GetPictoName();


            if (pictoName != null)
            {
                // The picto name is used as a key into the vector image dictionary, and the entry
                // must be a ControlTemplate or the cast throws.
                iconControl.Template = (ControlTemplate)ResourceImagesVectorielles.DictionaryVectoriels[pictoName];
                // With an icon the window is 550 wide and the text is left-aligned and capped at
                // 400. Without one, the window is 390 wide, the text is centred, capped at 320,
                // and margins are tightened.
                Width = 550;
                messageTextBlock.HorizontalAlignment = HorizontalAlignment.Left;
                messageTextBlock.MaxWidth = 400;
                messageTextBlock.TextAlignment = TextAlignment.Left;
                if (customDialogIcons == EnumCustomDialogIcons.Warning)
                {
                    //On met ce picto en rouge
                    iconControl.Foreground = Couleurs.RougeWarning;
                }
            }
            else
            {
                iconControl.Visibility = Visibility.Collapsed;
                iconBorder.Visibility = Visibility.Collapsed;
                Width = 390;
                messageTextBlock.HorizontalAlignment = HorizontalAlignment.Center;
                messageTextBlock.MaxWidth = 320;
                messageTextBlock.TextAlignment = TextAlignment.Center;
                buttonsDockPanel.HorizontalAlignment = HorizontalAlignment.Center;
                buttonsDockPanel.Margin = new Thickness(20, 0, 20, 15);
                contentGrid.Margin = new Thickness(20, 25, 20, 18);
                leftStackPanel.Margin = new Thickness(0);
                rightStackPanel.Margin = new Thickness(5,0,0,0);
            }

            //inscrit la DataContext de la fenetre pour le copier
            DataContext = this;

            //retourne une valeur de dialog pour ne pas retourner null
            if (boutonsDialog.IsCancel())
            {
                // Preloads the result returned if the window closes without a button click, for
                // example through the title bar. Cancel takes priority over No, and Ok is the
                // fallback.
                _dialogResult = EnumDialogResult.Cancel;
            }
            else if (boutonsDialog.IsNo())
            {
                _dialogResult = EnumDialogResult.No;
            }
            else
            {
                _dialogResult = EnumDialogResult.Ok;
            }
        }

        internal MessageDialog(string message, string messageDetail, EnumBoutonsDialog boutonsDialog,
            bool isCheckBoxChecked, string checkBoxContent, EnumCustomDialogIcons customDialogIcons,
            bool topMost, string title = null) : this(message, messageDetail, customDialogIcons, boutonsDialog,
            title, topMost)
        {
            // Runs after the chained constructor has collapsed the checkbox, so these settings
            // override it.
            IsCheckBoxChecked = isCheckBoxChecked;
            checkBox.Visibility = Visibility.Visible;
            checkBox.Content = checkBoxContent;
        }
        #endregion

        #region Propriétés

        public override string NomUniquePourSizeForm
        {
            get
            {
                //clé spécifique car pas de size memorisé ici
                return "MyMessageBoxVisuelError";
            }
        }

        /// <summary> Le résultat du dialog </summary>
        private EnumDialogResult _dialogResult;

        /// <summary> Le résultat du dialog </summary>
        internal EnumDialogResult GetResult()
        {
            // Returns the value from the last button clicked, or the default chosen in the
            // constructor.
            return _dialogResult;
        }

        private void SetDialogResult(EnumDialogResult dialogResult)
        {
            _dialogResult = dialogResult;
        }

        #endregion

        #region Méthodes
        internal void SetOwner(Window owner)
        {
            // Must be called before the window is shown, because WindowStartupLocation is read
            // when the window opens.
            Owner = owner;
            //Comme si le owner est null la fenêtre ne se positionne pas sur l'écran, on doit faire la distinction pour une position propre
            WindowStartupLocation = Owner != null ? WindowStartupLocation.CenterOwner : WindowStartupLocation.CenterScreen;
        }


        /// <summary> Le "oui" a été clické </summary>
        private void PART_YES_BTN_OnClick(object sender, RoutedEventArgs e)
        {
            // Each button handler follows the same pattern: store the result first, then close, so
            // GetResult reflects the click once the window is closed.
            SetDialogResult(EnumDialogResult.Yes);
            Close();
        }


        /// <summary> Le "Non" a été clické </summary>
        private void PART_NO_BTN_OnClick(object sender, RoutedEventArgs e)
        {
            SetDialogResult(EnumDialogResult.No);
            Close();
        }

        /// <summary> Le "Ok" a été clické </summary>
        private void PART_OK_BTN_OnClick(object sender, RoutedEventArgs e)
        {
            SetDialogResult(EnumDialogResult.Ok);
            Close();
        }

        /// <summary> Le "Annuler" a été clické </summary>
        private void PART_CANCEL_BTN_OnClick(object sender, RoutedEventArgs e)
        {
            SetDialogResult(EnumDialogResult.Cancel);
            Close();
        }

        /// <summary> Le "Autre" a été clické </summary>
        private void PART_AUTRE_BTN_OnClick(object sender, RoutedEventArgs e)
        {
            SetDialogResult(EnumDialogResult.Autre);
            Close();
        }

        /// <summary> Dépendance propriété permettant de savoir si la case à cocher est cochée ou non </summary>
        public static readonly DependencyProperty IsCheckBoxCheckedProperty =
            DependencyProperty.Register(IsCheckBoxCheckedPropertyName, typeof(bool),
                typeof(MessageDialog), new UIPropertyMetadata(false));

        /// <summary> Boolean permettant de connaître si la case à cocher est cochée ou non </summary>
        public bool IsCheckBoxChecked
        {
            // Backed by IsCheckBoxCheckedProperty, which is registered under the name held in the
            // static field declared earlier in this file. Static initialisers run in textual
            // order, so that name exists before registration. The default is false.
            get { return (bool) GetValue(IsCheckBoxCheckedProperty); }
            set { SetValue(IsCheckBoxCheckedProperty, value); }
        }


        private void OnClick_ButtonCopier(object sender, RoutedEventArgs e)
        {
            // The button click and CopierCommand both go through CopierEnClipboard, so both obey
            // the same okButton gate.
            CopierEnClipboard();
        }

        /// <summary> Commande permettant de copier le texte de la messagebox </summary>
        private System.Windows.Input.ICommand? _copierCommand;

        /// <summary>
        /// Created on first access and reused afterwards. The window is its own DataContext, so
        /// XAML can bind to it.
        /// </summary>
        public System.Windows.Input.ICommand CopierCommand =>
            _copierCommand ??= new DelegateCommand(CopierEnClipboard);

        private void CopierEnClipboard()
        {
            if (okButton.Visibility == Visibility.Collapsed)
            {
                // If okButton is collapsed, nothing is copied and the copied pictogram stays
                // hidden.
                return;
            }

            string textecompletACopier = ContenuToClipboard_String();

            ClipboardHelper.SetText(textecompletACopier);

            // Shows the pictogram as confirmation once the text has been placed on the clipboard.
            copiedPictogram.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Each line is appended only when its source is non-empty, except the version line, which
        /// always comes first. For example, with title "Erreur", message "Echec" and no details,
        /// the result is three lines: version, title, then message.
        /// </summary>
        private string ContenuToClipboard_String()
        {
            string textecompletACopier =
                Traduction.rs_VersionClient + Traduction.rs_DeuxPoints + Editeur.VersionComplete;
            if (!string.IsNullOrEmpty(Title))
            {
                // The test is on the displayed Title, but the value written is _titleInitial, so
                // the version appears only once, on the first line.
                textecompletACopier += Environment.NewLine + Traduction.rs_Titre + Traduction.rs_DeuxPoints + _titleInitial;
            }

            if (!string.IsNullOrEmpty(_message))
            {
                textecompletACopier += Environment.NewLine + Traduction.rs_Message + Traduction.rs_DeuxPoints + _message;
            }

            if (!string.IsNullOrEmpty(_messageDetail))
            {
                textecompletACopier += Environment.NewLine + _messageDetail;
            }

            if (!string.IsNullOrEmpty(_detailTechnique))
            {
                textecompletACopier += Environment.NewLine + Traduction.rs_Detail + Traduction.rs_DeuxPoints + _detailTechnique;
            }

            if (!string.IsNullOrEmpty(_stackTrace))
            {
                // The stack trace starts on its own line after its label, because it is usually
                // multi-line.
                textecompletACopier += Environment.NewLine + Traduction.rs_DetailsTechniques + Traduction.rs_DeuxPoints + Environment.NewLine + _stackTrace;
            }

            return textecompletACopier;
        }
        #endregion
    }
}
