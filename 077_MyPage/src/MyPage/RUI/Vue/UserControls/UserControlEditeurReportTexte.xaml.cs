/*
 * Wraps the ReportEditor rich-edit control with HTML export options and font defaults, and with no
 * binding for its content. A dialog lets the user edit the raw HTML and load it back. A palette of
 * CouleurNuancierVM swatches is exposed through CouleursNuancierFond and SelectedCouleurFond.
 * Selecting a swatch toggles the IsSelected flags and recomputes CouleurTexte, whose callback
 * reapplies the font defaults. CouleurFond paints the editor view when it changes and again when
 * the editor loads.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Core.Native;
using DevExpress.Xpf.RichEdit;
using Dialogs;
using MyPage.RUI.VueModele;
using MyKernel.RUI.VueModele;
using MyCore.FW.Helper;
using Color = System.Drawing.Color;
using Application = System.Windows.Application;

namespace MyPage.RUI.Vue.UserControls
{
    /// <summary>
    /// Logique d'interaction pour UserControlEditeurReportTexte.xaml
    /// </summary>
    public sealed partial class UserControlEditeurReportTexte
    {
        #region Constructeurs


        public UserControlEditeurReportTexte()
        {
            InitializeComponent();
            ReportEditor.Options.Behavior.Printing = DevExpress.XtraRichEdit.DocumentCapability.Hidden;
            ReportEditor.Options.Export.Html.CssPropertiesExportType = DevExpress.XtraRichEdit.Export.Html.CssPropertiesExportType.Inline;
            ReportEditor.Options.Export.Html.DefaultCharacterPropertiesExportToCss = false;
            ReportEditor.Options.Export.Html.ExportRootTag = DevExpress.XtraRichEdit.Export.Html.ExportRootTag.Body;
            ReportEditor.Options.Export.Html.FontUnit = DevExpress.XtraRichEdit.Export.Html.HtmlFontUnit.Pixel;
            ReportEditor.PreviewKeyDown += OnPreviewKeyDown;
            // Loaded is hooked on the inner editor rather than on this control, so the background
            // is applied once the editor itself is loaded.
            ReportEditor.Loaded += OnLoaded;
            // Called after the options are set; it does nothing if the editor has no Document yet.
            InitDefaultFontProperties();
        }

        #endregion


        #region Déclarations des DP


        private static readonly string nomMembreCouleurTexte = ReflexionHelper<UserControlEditeurReportTexte>.GetNomMembreSansAjout(uc => uc.CouleurTexte);
        /// <summary>
        /// Defaults to Color.DeepPink until a value is set, explicitly or through a swatch
        /// selection.
        /// </summary>
        public static readonly DependencyProperty CouleurTexteProperty = DependencyProperty.Register(nomMembreCouleurTexte, typeof(Color), 
                                                                                                      typeof(UserControlEditeurReportTexte),
                                                                                                      new UIPropertyMetadata(Color.DeepPink, CouleurTexteChange));

        private static readonly string nomMembreCouleurFond = ReflexionHelper<UserControlEditeurReportTexte>.GetNomMembreSansAjout(uc => uc.CouleurFond);
        /// <summary>
        /// Defaults to Couleurs.RougeErreurAdministrator; the change callback repaints the view
        /// only once ActiveView exists.
        /// </summary>
        public static readonly DependencyProperty CouleurFondProperty = DependencyProperty.Register(nomMembreCouleurFond, typeof(SolidColorBrush),
                                                                                                    typeof(UserControlEditeurReportTexte),
                                                                                                    new UIPropertyMetadata(GalroVik.RUI.Vue.Resources.Couleurs.RougeErreurAdministrator, FondCouleurChange));

        /// <summary>
        /// Nested lists of swatches with no change callback; the palette itself is only held here
        /// for the view to display.
        /// </summary>
        public static readonly DependencyProperty CouleursNuancierFondProperty = DependencyProperty.Register(nameof(CouleursNuancierFond), 
                                                                                                             typeof(MyObservableCollectionSimple<List<List<CouleurNuancierVM>>>), typeof(UserControlEditeurReportTexte),
                                                                                                             new PropertyMetadata(null));

        public static readonly DependencyProperty SelectedCouleurFondProperty = DependencyProperty.Register(nameof(SelectedCouleurFond), typeof(CouleurNuancierVM),
                                                                                                             typeof(UserControlEditeurReportTexte),
                                                                                                             new PropertyMetadata(null, SelectedCouleurFondChange));


        #endregion


        #region Propriétés CLR des DP


        private void OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Only Ctrl alone matches; with other modifiers also held, the keys pass through.
            if (Keyboard.Modifiers == ModifierKeys.Control)
            {
                if (e.Key == Key.Divide)
                {
                    // Handled in preview, so Ctrl+numpad divide and Ctrl+numpad multiply never
                    // reach the editor.
                    e.Handled = true;
                }
                if (e.Key == Key.Multiply)
                {
                    e.Handled = true;
                }
            }
        }


        private void OnRedimensionnerLaTableA4Click(object sender, ItemClickEventArgs e)
        {
            // The dialog is seeded with the editor's current HTML, so the user edits the raw
            // markup.
            TextInputDialog fenetre = new TextInputDialog(ReportEditor.HtmlText);
            if (GalroVik.RUI.Vue.WindowManager.ShowWindow(fenetre, fenetre, true, true))
            {
                // The editor content is replaced only when ShowWindow returns true; otherwise it
                // is left unchanged.
                ReportEditor.HtmlText = fenetre.ValueTextBox.Text;
                // The text colour and font family are applied again after the document content has
                // been replaced.
                InitDefaultFontProperties();
            }
        }


        public void InitDefaultFontProperties()
        {
            // Guards the calls from the constructor and from the CouleurTexte callback, which can
            // run while the editor has no Document.
            if (ReportEditor.Document == null)
                return;

            ReportEditor.Document.DefaultCharacterProperties.ForeColor = CouleurTexte;
            ReportEditor.Document.DefaultCharacterProperties.FontName = GalroVik.RUI.Vue.Resources.Valeurs.FontFamily.Source;
        }


        private void OnPopupMenuShowing(object sender, PopupMenuShowingEventArgs e)
        {
            // Clears every menu entry, so the context menu shows nothing.
            e.Menu.ItemLinks.Clear();
        }


        public Color CouleurTexte
        {
            get { return (Color)GetValue(CouleurTexteProperty); }
            set { SetValue(CouleurTexteProperty, value); }
        }


        private static void CouleurTexteChange(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            ((UserControlEditeurReportTexte)sender).InitDefaultFontProperties();
        }


        public SolidColorBrush CouleurFond
        {
            get { return (SolidColorBrush)GetValue(CouleurFondProperty); }
            set { SetValue(CouleurFondProperty, value); }
        }


        private static void FondCouleurChange(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            UserControlEditeurReportTexte control = (UserControlEditeurReportTexte)sender;
            // Without a view yet, the colour is skipped here; OnLoaded applies the current
            // CouleurFond later.
            if (control.ReportEditor.ActiveView != null)
            {
                control.ReportEditor.ActiveView.BackColor = ConvertExtensions.ToDrawingColor(((SolidColorBrush)e.NewValue).Color);
            }
        }


        public MyObservableCollectionSimple<List<List<CouleurNuancierVM>>> CouleursNuancierFond
        {
            get { return (MyObservableCollectionSimple<List<List<CouleurNuancierVM>>>)GetValue(CouleursNuancierFondProperty); }
            set { SetValue(CouleursNuancierFondProperty, value); }
        }


        public CouleurNuancierVM SelectedCouleurFond
        {
            get { return (CouleurNuancierVM)GetValue(SelectedCouleurFondProperty); }
            set { SetValue(SelectedCouleurFondProperty, value); }
        }


        private void OnPopUpCouleursFontClick(object sender, ItemClickEventArgs e)
        {
            // The popup is anchored to the first link info whose control has focus; if none has
            // focus, FirstOrDefault yields null.
            ColorPopup.PlacementTarget = ((BarItemLinkBase)e.Link).LinkInfos.FirstOrDefault(f => f.ControlHasFocus);
            ColorPopup.IsOpen = true;
        }


        private static void SelectedCouleurFondChange(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            // The previous swatch is deselected first, so at most one swatch set through this
            // property carries IsSelected.
            if (e.OldValue is CouleurNuancierVM oldValue)
            {
                oldValue.IsSelected = false;
            }

            if (e.NewValue is not CouleurNuancierVM n)
            {
                // When the selection is cleared, only the deselection happens and CouleurTexte
                // keeps its last value.
                return;
            }
            n.IsSelected = true;

            SelectedCouleurFondChange(sender, n);
        }


        private static void SelectedCouleurFondChange(DependencyObject sender, CouleurNuancierVM n)
        {
            if (sender is not UserControlEditeurReportTexte userControl)
            {
                return;
            }

            // The fixed Gris51 theme colour is passed with the chosen swatch colour; setting
            // CouleurTexte with the result triggers CouleurTexteChange and then
            // InitDefaultFontProperties.
            Color? couleurFond = MyKernel.BI.Resources.CouleursTheme.Gris51;
            userControl.CouleurTexte = GalroVik.RUI.Helper.CouleursHelper.GetCouleurSelonFond(couleurFond, n.Couleur);
        }


        #endregion


        #region Méthodes de traitements


        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // This applies a CouleurFond that was set before ActiveView existed and so was skipped
            // by FondCouleurChange.
            ReportEditor.ActiveView.BackColor = ConvertExtensions.ToDrawingColor(CouleurFond.Color);
        }


        #endregion
    }
}
