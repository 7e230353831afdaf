/*
 * Shows a prompt with a message, one editable value and an optional second value, and records
 * which button closed it. The caller passes in the button set, texts, icon and an optional
 * validator, and may call SetOwner. Once the window closes, GetDialogResult, Valeur1 and Valeur2
 * hold the outcome. The window is its own DataContext, so the markup binds to Valeur1, Valeur2 and
 * the IsYes/IsNo/IsOk/IsCancel flags. Yes and Ok run the validator on Valeur1 and keep the window
 * open with the error shown when it fails, while No and Cancel close at once.
 */
using System;
using GalroVik.FW.Abreviations;
using GalroVik.FW.MyEnum;
using GalroVik.RUI.Vue.Fenetres;
using MyCore.FW.Helper;
using GalroVik.RUI.Composant;
using System.Windows;
using System.Windows.Controls;
using MyException.FW.Interface;
using GalroVik.RUI.Vue.Resources;
using GalroVik.RUI.Helper;

namespace App.Views
{
    /// <summary>
    /// Interaction logic for DialogIdentificationExterne.xaml
    /// </summary>
    internal sealed partial class DialogWindow : FormVM
    {
        /// <summary>
        /// The constructor sets this to Cancel, so closing the window any way other than through a
        /// button reports Cancel.
        /// </summary>
        private EnumDialogResult dialogResult;
        private readonly EnumBoutonsDialog boutons;
        /// <summary>
        /// Optional check on Valeur1 only. Its IsOperationReussie decides whether Yes or Ok may
        /// close the window.
        /// </summary>
        private readonly Func<string?, IRetourAvecErreur>? validation;
        private string? valeur1;
        /// <summary>
        /// Property name passed to OnPropertyChanged for Valeur1, computed once for the type from
        /// the property expression rather than written as a literal.
        /// </summary>
        private static readonly string Valeur1PropertyName = ReflexionHelper<DialogWindow>.GetNomMembreAvecAjout(p => p.Valeur1);
        private string? valeur2;
        private static readonly string Valeur2PropertyName = ReflexionHelper<DialogWindow>.GetNomMembreAvecAjout(p => p.Valeur2);

        internal DialogWindow(EnumBoutonsDialog buttons, string? title, string? message, string value, string? detail = null, string? secondaryCaption = null, string? secondaryValue = null, string? footer = null, EnumCustomDialogIcons dialogIcon = EnumCustomDialogIcons.Information, Func<string?, IRetourAvecErreur>? validator = null)
        {
            InitializeComponent();
            SetDialogResult(EnumDialogResult.Cancel);
            ContentRendered += DialogWindow_ContentRendered;
            boutons = buttons;
            validation = validator;
            Title = title;
            errorText.Visibility = Visibility.Collapsed;
            messageText.Text = message;
            // Set through the property rather than the field, so change notification is raised.
            Valeur1 = value;
            if (string.IsNullOrEmpty(detail))
            {
                detailText.Visibility = Visibility.Collapsed;
            }
            else
            {
                detailText.Text = detail;
            }

            if (string.IsNullOrEmpty(secondaryCaption))
            {
                secondaryLabel.Visibility = Visibility.Collapsed;
                secondaryTextBox.Visibility = Visibility.Collapsed;
            }
            else
            {
                secondaryLabel.Text = secondaryCaption;
                // secondaryValue is used only when a caption is given. Otherwise Valeur2 stays
                // null and both second-field controls are collapsed.
                Valeur2 = secondaryValue;
            }

            if (string.IsNullOrEmpty(footer))
            {
                footerText.Visibility = Visibility.Collapsed;
            }
            else
            {
                footerText.Text = footer;
            }

            // When GetPictoName returns null, both the icon and its border are collapsed, so no
            // empty frame is left.
            string? pictoName = dialogIcon.GetPictoName();
            if (pictoName != null)
            {
                icon.Template = (ControlTemplate)ResourceImagesVectorielles.DictionaryVectoriels[pictoName];
            }
            else
            {
                icon.Visibility = Visibility.Collapsed;
                iconBorder.Visibility = Visibility.Collapsed;
            }
            // Assigned after every field is set, so bindings first resolve against the initialized
            // values.
            base.DataContext = this;
        }

        public override string NomUniquePourSizeForm => TextLookup.abt(1998387589);

        internal EnumDialogResult GetDialogResult()
        {
            return dialogResult;
        }

        private void SetDialogResult(EnumDialogResult result)
        {
            dialogResult = result;
        }

        internal void SetOwner(Window owner)
        {
            Owner = owner;
            // With a null owner the window centers on the screen. WPF reads WindowStartupLocation
            // only when the window is first shown, so this has effect only if it is called before
            // then.
            WindowStartupLocation = Owner != null ? WindowStartupLocation.CenterOwner : WindowStartupLocation.CenterScreen;
        }

        public string? Valeur1
        {
            get
            {
                return valeur1;
            }
            set
            {
                valeur1 = value;
                OnPropertyChanged(Valeur1PropertyName);
            }
        }

        public string? Valeur2
        {
            get
            {
                return valeur2;
            }
            set
            {
                valeur2 = value;
                OnPropertyChanged(Valeur2PropertyName);
            }
        }

        /// <summary>
        /// Each flag forwards to a check on the button set fixed at construction. None of them
        /// raises change notification, because boutons never changes.
        /// </summary>
        public bool IsYes => boutons.IsYes();

        public bool IsNo => boutons.IsNo();

        public bool IsOk => boutons.IsOk();

        public bool IsCancel => boutons.IsCancel();

        /// <summary>
        /// Focus is given to the value box only after the first render, when it can take focus. The
        /// handler then removes itself, so this runs once.
        /// </summary>
        private void DialogWindow_ContentRendered(object sender, EventArgs args)
        {
            FocusHelper.MyFocus(valueTextBox);
            ContentRendered -= DialogWindow_ContentRendered;
        }

        private void Yes_Click(object sender, RoutedEventArgs args)
        {
            if (validation != null)
            {
                // A failed check shows its message and returns without setting a result, so the
                // window stays open and the result is still Cancel. Later failures overwrite the
                // message.
                IRetourAvecErreur result = validation(Valeur1);
                if (!result.IsOperationReussie)
                {
                    errorText.Visibility = Visibility.Visible;
                    errorText.Text = result.MessageErreur;
                    return;
                }
            }

            SetDialogResult(EnumDialogResult.Yes);
            Close();
        }

        private void No_Click(object sender, RoutedEventArgs args)
        {
            // No and Cancel skip validation and close immediately.
            SetDialogResult(EnumDialogResult.No);
            Close();
        }

        private void Ok_Click(object sender, RoutedEventArgs args)
        {
            if (validation != null)
            {
                IRetourAvecErreur result = validation(Valeur1);
                if (!result.IsOperationReussie)
                {
                    errorText.Visibility = Visibility.Visible;
                    errorText.Text = result.MessageErreur;
                    return;
                }
            }

            SetDialogResult(EnumDialogResult.Ok);
            Close();
        }

        private void Cancel_Click(object sender, RoutedEventArgs args)
        {
            SetDialogResult(EnumDialogResult.Cancel);
            Close();
        }

        private void ValueTextBox_TextChanged(object sender, RoutedEventArgs args)
        {
            // Reads the text from the routed source, so any TextBox whose TextChanged reaches this
            // handler overwrites Valeur1. A source that is not a TextBox is ignored.
            TextBox? textBox = args.Source as TextBox;
            if (textBox != null)
            {
                Valeur1 = textBox.Text;
            }
        }
    }
}
