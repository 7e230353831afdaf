/*
 * Hosts a rich text editor that keeps its HTML in sync with the bindable HtmlText property in both
 * directions. A change to the property loads the editor and reapplies the default font. An edit in
 * the editor writes back to the property. The static updatingHtmlText flag stops each direction
 * from re-triggering the other. The control also prunes the context menu down to a few entries and
 * handles Ctrl shortcuts, with Ctrl+S running the bound EnregistrerCommand.
 */
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.RichEdit;
using DevExpress.XtraRichEdit;
using DevExpress.XtraRichEdit.Export.Html;
using GalroVik.RUI.Commands;
using GalroVik.RUI.Helper;
using GalroVik.RUI.Vue.Controles;
using GalroVik.RUI.Vue.Extensions;
using GalroVik.RUI.Vue.Extentions;
using MyIdentityProvider.Abstraction;
using MyKernel.BI.Configuration;
using MyKernel.BI.TablesBase;
using MyKernel.BI.User;
using MyKernel.RpcClient;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using MyKernel.BI.BI.MyEnum;

namespace App.Views
{
    internal partial class ExtendedRichTextBox : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Reentrancy guard shared by both sync directions; because it is static, it is shared by
        /// every instance of the control, not just this one.
        /// </summary>
        static bool updatingHtmlText =false;

        #region DependencyProperties

        private static readonly string DepPropHtmlText = nameof(HtmlText);
        /// <summary>
        /// Defaults to an empty string; OnPropChanged pushes every new value into the editor.
        /// </summary>
        public static readonly System.Windows.DependencyProperty HtmlTextProperty = System.Windows.DependencyProperty.Register(DepPropHtmlText, typeof(string), typeof(ExtendedRichTextBox), new System.Windows.FrameworkPropertyMetadata(string.Empty, System.Windows.FrameworkPropertyMetadataOptions.AffectsRender, OnPropChanged));

        public string HtmlText { get => (string)GetValue(HtmlTextProperty); set => SetValue(HtmlTextProperty, value); }

        #endregion

        #region DependencyProperties

        private static readonly string DepPropCouleurBordures = nameof(CouleurBordures);
        public static readonly System.Windows.DependencyProperty CouleurBorduresProperty = System.Windows.DependencyProperty.Register(DepPropCouleurBordures, typeof(System.Windows.Media.SolidColorBrush), typeof(ExtendedRichTextBox));
        public System.Windows.Media.SolidColorBrush CouleurBordures
        {
            get => (System.Windows.Media.SolidColorBrush)base.GetValue(CouleurBorduresProperty);
            set => base.SetValue(CouleurBorduresProperty, value);
        }

        #endregion

        #region DependencyProperties

        private static readonly string DepPropAjouterFichierCommand = nameof(AjouterFichierCommand);
        public static readonly System.Windows.DependencyProperty AjouterFichierCommandProperty = System.Windows.DependencyProperty.Register(DepPropAjouterFichierCommand, typeof(System.Windows.Input.ICommand), typeof(ExtendedRichTextBox));

        public System.Windows.Input.ICommand AjouterFichierCommand { get => (System.Windows.Input.ICommand)base.GetValue(AjouterFichierCommandProperty); set => base.SetValue(AjouterFichierCommandProperty, value); }

        #endregion

        #region DependencyProperties

        private static readonly string DepPropEnregistrerCommand = nameof(EnregistrerCommand);

        public static readonly System.Windows.DependencyProperty EnregistrerCommandProperty = System.Windows.DependencyProperty.Register(DepPropEnregistrerCommand, typeof(System.Windows.Input.ICommand), typeof(ExtendedRichTextBox));

        [System.ComponentModel.Category("Action")]
        [System.ComponentModel.Bindable(true)]
        public System.Windows.Input.ICommand EnregistrerCommand { get => (System.Windows.Input.ICommand)base.GetValue(EnregistrerCommandProperty); set => base.SetValue(EnregistrerCommandProperty, value); }

        #endregion

        #region   DependencyProperties

        private static readonly string DepPropCommandParameter = nameof(CommandParameter);
        public static readonly System.Windows.DependencyProperty CommandParameterProperty = System.Windows.DependencyProperty.Register(DepPropCommandParameter, typeof(object), typeof(ExtendedRichTextBox));

        [System.ComponentModel.Category("Action")]
        [System.ComponentModel.Bindable(true)]
        public object CommandParameter { get => base.GetValue(CommandParameterProperty); set => base.SetValue(CommandParameterProperty, value); }
        #endregion

        #region    DependencyProperties

        private static readonly string DepPropTypeVariables = nameof(TypeVariables);
        public static readonly System.Windows.DependencyProperty TypeVariablesProperty = System.Windows.DependencyProperty.Register(DepPropTypeVariables, typeof(EnumTypeVariables), typeof(ExtendedRichTextBox));
        public EnumTypeVariables TypeVariables { get => (EnumTypeVariables)base.GetValue(TypeVariablesProperty); set => base.SetValue(TypeVariablesProperty, value); }

        #endregion

        /// <summary>
        /// Configures HTML export from the editor. CSS is written inline, default character
        /// properties and list item styles are left out of the CSS, output is rooted at the body
        /// tag, and font sizes are in pixels. This shapes the HTML that later flows back into
        /// HtmlText.
        /// </summary>
        public ExtendedRichTextBox()
        {
            this.InitializeComponent();
            this.richEdit.Options.Behavior.Printing = DocumentCapability.Hidden;

            this.richEdit.Options.Export.Html.CssPropertiesExportType = CssPropertiesExportType.Inline;
            this.richEdit.Options.Export.Html.DefaultCharacterPropertiesExportToCss = false;
            this.richEdit.Options.Export.Html.ExportListItemStyle = false;
            this.richEdit.Options.Export.Html.ExportRootTag = DevExpress.XtraRichEdit.Export.Html.ExportRootTag.Body;
            this.richEdit.Options.Export.Html.FontUnit = HtmlFontUnit.Pixel;
            // Subscribed before Init, so the shortcut handling applies from the start.
            this.richEdit.PreviewKeyDown += ExtendedRichTextBox_PreviewKeyDown;
            this.Init();
        }

        /// <summary>
        /// Property-to-editor direction: returns at once if a sync is already running, otherwise
        /// loads the new HTML into the editor under the guard.
        /// </summary>
        private static void OnPropChanged(System.Windows.DependencyObject e, System.Windows.DependencyPropertyChangedEventArgs n)
        {
            var th = (ExtendedRichTextBox)e;
            if (updatingHtmlText)
                return;
            updatingHtmlText = true;
            // The cast passes null through unchanged if the property was set to null.
            th.richEdit.HtmlText = (string)n.NewValue;
            // Loading HTML can reset the document defaults, so the default colour, font and size
            // are applied again after each load.
            th.Init();
            // Pumps pending UI work while the guard is still set, so content-change notifications
            // raised by the load reach ChangementContenuRichText and return early instead of
            // writing back to HtmlText.
            GalroVik.RUI.Helper.ThreadingHelper.DoEvents();
            updatingHtmlText = false;
        }

        /// <summary>
        /// This syncs the bound HtmlText from the editor. The comparison is case-sensitive, so an edit
        /// that only changes letter case inside the HTML is still pushed to the property.
        /// </summary>
        private void ChangementContenuRichText(object sender, System.EventArgs e)
        {
            // Editor-to-property direction: skipped while OnPropChanged is loading, so loaded HTML
            // is not echoed back. Setting HtmlText below runs OnPropChanged, which also sees the
            // flag and returns.
            if (updatingHtmlText)
                return;
            updatingHtmlText = true;
            // If the sender is not a RichEditControl, newval is null, and a non-null HtmlText is
            // then set to null.
            var th = sender as RichEditControl;
            var newval = th?.HtmlText;
            if (!string.Equals(this.HtmlText, newval, StringComparison.Ordinal))
            {
                this.HtmlText = newval;
            }

            updatingHtmlText = false;
        }

        /// <summary>
        /// Keeps only button links whose content is null, not a string, or one of three captions
        /// compared case-insensitively. Every other link is removed, including every link that is
        /// not a BarButtonItemLink.
        /// </summary>
        private void RicherControl_PopupMenuShowing(object sender, PopupMenuShowingEventArgs e)
        {
            // Iterates over a copy, because links are removed from the live collection inside the
            // loop.
            foreach (var tt in e.Menu.ItemLinks.ToList())
            {
                if (tt is BarButtonItemLink fk)
                {
                    var ch = fk.ActualContent as string;
                    if (ch == null)
                    {
                        continue;
                    }
                    else if (string.Equals(ch, "Links", StringComparison.OrdinalIgnoreCase))
                    {
                        continue;
                    }
                    else if (string.Equals(ch, "Format de la police", StringComparison.OrdinalIgnoreCase))
                    {
                        continue;
                    }
                    else if (string.Equals(ch, "Insertion de la position", StringComparison.OrdinalIgnoreCase))
                    {
                        continue;
                    }
                }

                e.Menu.ItemLinks.Remove(tt);
            }
        }

        /// <summary>
        /// Matches only when Control is the sole modifier; Ctrl+Shift+S, for example, is not
        /// handled here.
        /// </summary>
        private void ExtendedRichTextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (Keyboard.Modifiers == ModifierKeys.Control)
            {
                // Ctrl+D and Ctrl+N are marked handled so the editor never receives them.
                if (e.Key == System.Windows.Input.Key.D)
                    e.Handled = true;
                if (e.Key == System.Windows.Input.Key.N)
                    e.Handled = true;
                // Ctrl+S is always swallowed. The save command runs only if it is bound and
                // CanExecute returns true for the current CommandParameter.
                if (e.Key == System.Windows.Input.Key.S)
                {
                    e.Handled = true;
                    if (this.EnregistrerCommand != null)
                    {
                        var parameter = this.CommandParameter;
                        if (this.EnregistrerCommand.CanExecute(parameter))
                        {
                            this.EnregistrerCommand.Execute(parameter);
                        }

                    }
                }
            }
        }

        /// <summary>
        /// Sets the default character properties: the foreground from a shared resource colour
        /// converted to System.Drawing, the font family from a shared resource, and size 10. It
        /// does nothing while the editor has no document.
        /// </summary>
        private void Init()
        {
            if (this.richEdit.Document == null)
                return;
            this.richEdit.Document.DefaultCharacterProperties.ForeColor = GalroVik.RUI.Vue.Resources.Couleurs.Gris32Foreground.Color.ToDrawingColor();
            this.richEdit.Document.DefaultCharacterProperties.FontName = GalroVik.RUI.Vue.Resources.Valeurs.FontFamily.Source;
            this.richEdit.Document.DefaultCharacterProperties.FontSize = 10;
        }
    }             
}
