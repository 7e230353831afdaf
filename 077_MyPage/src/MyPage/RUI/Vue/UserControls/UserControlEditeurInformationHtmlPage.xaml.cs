/*
 * Wraps the HtmlEditor rich-edit control as an HTML editor whose text is exposed two ways through
 * BindableHtmlText. The constructor sets HTML export options (inline CSS, pixel fonts, body root
 * tag), hides printing, applies font defaults and stores the HTML the editor produces for an empty
 * document. Edits flow out through ContentChanged into BindableHtmlText. Text flows in from an
 * OngletVM data context, both its InformationHtml and its UpdateBindableHtmlText event, and from
 * BindableHtmlText on Loaded. The static ValeursHtmlSontEgales compares two HTML strings after
 * mapping null to that stored empty-document HTML.
 */
using System;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.RichEdit;
using MyCore.FW.Helper;
using GalroVik.RUI.Helper;
using GalroVik.RUI.Vue.Resources;
using MyPage.RUI.VueModele;
using Color = System.Drawing.Color;
using StringComparison = System.StringComparison;



namespace MyPage.RUI.Vue.UserControls
{
    /// <summary>
    /// Logique d'interaction pour UserControlEditeurInformationHtmlPage.xaml
    /// </summary>
    public sealed partial class UserControlEditeurInformationHtmlPage
    {
        /// <summary>
        /// Static, so it is shared by every instance and each constructor overwrites it. Until a
        /// control has been built it stays string.Empty, so OnPreProcessHtml maps null to "".
        /// </summary>
        private static string htmlTexteParDefaut = string.Empty;

        #region Constructeurs


        public UserControlEditeurInformationHtmlPage()
        {
            InitializeComponent();
            HtmlEditor.Options.Behavior.Printing = DevExpress.XtraRichEdit.DocumentCapability.Hidden;
            HtmlEditor.Options.Export.Html.CssPropertiesExportType = DevExpress.XtraRichEdit.Export.Html.CssPropertiesExportType.Inline;
            HtmlEditor.Options.Export.Html.DefaultCharacterPropertiesExportToCss = false;
            HtmlEditor.Options.Export.Html.ExportListItemStyle = false;
            HtmlEditor.Options.Export.Html.ExportRootTag = DevExpress.XtraRichEdit.Export.Html.ExportRootTag.Body;
            HtmlEditor.Options.Export.Html.FontUnit = DevExpress.XtraRichEdit.Export.Html.HtmlFontUnit.Pixel;
            HtmlEditor.PreviewKeyDown += OnPreviewKeyDown;
            // The defaults are in place before the editor is cleared and its HTML read back on the
            // next two lines.
            InitDefaultFontProperties();	
            HtmlEditor.HtmlText = null;
            // Reading HtmlText right after assigning null gives the editor's markup for an empty
            // document, which OnPreProcessHtml later uses in place of null.
            htmlTexteParDefaut = HtmlEditor.HtmlText;
            DataContextChanged += OnDataContextChanged;
            HtmlEditor.ContentChanged += OnContentChanged;
            Loaded += OnLoaded;
        }

        #endregion


        #region Déclarations des DP


        /// <summary>
        /// Binds two-way by default with a null default. A binding writes through SetValue and
        /// skips the CLR setter below, so bound values reach the editor only in OnLoaded.
        /// </summary>
        public static readonly DependencyProperty BindableHtmlTextProperty = DependencyProperty.Register("BindableHtmlText", typeof(string),
                                                                                                          typeof(UserControlEditeurInformationHtmlPage),
                                                                                                          new FrameworkPropertyMetadata(null,
                                                                                                                                        FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        private static readonly string nomMembreCouleurTexte = ReflexionHelper<UserControlEditeurInformationHtmlPage>.GetNomMembreSansAjout(uc => uc.CouleurTexte);
        /// <summary>
        /// Defaults to white; each change reruns InitDefaultFontProperties with the new colour.
        /// </summary>
        public static readonly DependencyProperty CouleurTexteProperty = DependencyProperty.Register(nomMembreCouleurTexte, typeof(Color), typeof(UserControlEditeurInformationHtmlPage),
                                                                                                      new UIPropertyMetadata(Color.White, CouleurTexteChange));

        private static readonly string nomMembreCouleurFond = ReflexionHelper<UserControlEditeurInformationHtmlPage>.GetNomMembreSansAjout(uc => uc.CouleurFond);
        /// <summary>
        /// Defaults to Couleurs.BleuProfond; each change repaints the editor view background.
        /// </summary>
        public static readonly DependencyProperty CouleurFondProperty = DependencyProperty.Register(nomMembreCouleurFond, typeof(SolidColorBrush), typeof(UserControlEditeurInformationHtmlPage),
                                                                                                    new UIPropertyMetadata(Couleurs.BleuProfond, FondCouleurChange));

        #endregion


        #region Propriétés CLR des DP


        public string BindableHtmlText
        {
            get { return (string)GetValue(BindableHtmlTextProperty); }
            set
            {
                SetValue(BindableHtmlTextProperty, value);

                // OnContentChanged passes the editor's own HtmlText here, so on that path the
                // ordinal comparison finds the strings equal and the editor is not reloaded with
                // its own content.
                if (value != HtmlEditor.HtmlText)
                {
                    HtmlEditor.HtmlText = value;
                }
            }
        }


        /// <summary>
        /// Target of OngletVM.UpdateBindableHtmlText; it goes through the setter so the editor
        /// content follows the new value.
        /// </summary>
        public void UpdateBindableHtmlText(string value)
        {
            BindableHtmlText = value;
        }


        public Color CouleurTexte
        {
            get { return (Color)GetValue(CouleurTexteProperty); }
            set { SetValue(CouleurTexteProperty, value); }
        }


        private static void CouleurTexteChange(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            ((UserControlEditeurInformationHtmlPage)sender).InitDefaultFontProperties();
        }


        public SolidColorBrush CouleurFond
        {
            get { return (SolidColorBrush)GetValue(CouleurFondProperty); }
            set { SetValue(CouleurFondProperty, value); }
        }


        /// <summary>
        /// The brush colour is converted to a System.Drawing colour because ActiveView.BackColor
        /// takes that type.
        /// </summary>
        private static void FondCouleurChange(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            ((UserControlEditeurInformationHtmlPage)sender).HtmlEditor.ActiveView.BackColor = CouleursHelper.ToDrawingColor(((SolidColorBrush)e.NewValue).Color);
        }


        #endregion


        #region Méthodes de traitement



        /// <summary>
        /// The subscription to the old view model is removed before subscribing to the new one.
        /// </summary>
        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            OngletVM ancienOnglet = e.OldValue as OngletVM;
            if (ancienOnglet != null)
            {
                // Unsubscribing keeps a previously bound tab from pushing text into this editor
                // after the data context moves on.
                ancienOnglet.UpdateBindableHtmlText -= UpdateBindableHtmlText;
            }
            OngletVM onglet = e.NewValue as OngletVM;
            if (onglet != null)
            {
                // The tab's InformationHtml is written straight into the editor, bypassing
                // BindableHtmlText.
                HtmlEditor.HtmlText = onglet.InformationHtml;
                onglet.UpdateBindableHtmlText += UpdateBindableHtmlText;
            }
        }


        private void OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            // The equality test matches Ctrl alone; Ctrl combined with Shift or Alt does not reach
            // these checks.
            if (Keyboard.Modifiers == ModifierKeys.Control)
            {
                if (e.Key == Key.Divide)
                {
                    // Marked handled in the preview phase, so the editor never receives
                    // Ctrl+numpad divide or Ctrl+numpad multiply.
                    e.Handled = true;
                }
                if (e.Key == Key.Multiply)
                {
                    e.Handled = true;
                }
            }
        }


        /// <summary>
        /// Text takes the colour held by CouleurTexte; a CouleurTexte change reapplies these
        /// defaults with the new colour.
        /// </summary>
        public void InitDefaultFontProperties()
        {
            HtmlEditor.Document.DefaultCharacterProperties.ForeColor = CouleurTexte;
            HtmlEditor.Document.DefaultCharacterProperties.FontName = GalroVik.RUI.Vue.Resources.Valeurs.FontFamily.Source;
            HtmlEditor.Document.DefaultCharacterProperties.FontSize = 10f;
            // Hyperlinks get Gris3 whatever CouleurTexte is, and the indexer expects a style named
            // "Hyperlink" to exist in the document.
            HtmlEditor.Document.CharacterStyles["Hyperlink"].ForeColor = CouleursHelper.ToDrawingColor(Couleurs.Gris3.Color);
        }


        private static string OnPreProcessHtml(string valeurHtml)
        {
            if (valeurHtml is null)
            {
                // Null is treated as the empty-document HTML, so ValeursHtmlSontEgales(null,
                // htmlTexteParDefaut) returns true.
                valeurHtml = htmlTexteParDefaut;
            }
            return valeurHtml.Remplacer(MyKernel.RUI.IHM.Resources.Constantes.Outils.EspaceInsecableHtml, MyKernel.RUI.IHM.Resources.Constantes.Outils.EspaceNonInsecableHtml, StringComparison.Ordinal);
        }


        public static bool ValeursHtmlSontEgales(string valeurHtml1, string valeurHtml2)
        {
            // Both sides pass through the same Remplacer step before the ordinal comparison, so
            // strings that differ only in the EspaceInsecableHtml and EspaceNonInsecableHtml
            // constants can compare equal.
            return OnPreProcessHtml(valeurHtml1).Equals(OnPreProcessHtml(valeurHtml2), StringComparison.Ordinal);
        }


        private void OnPopupMenuShowing(object sender, PopupMenuShowingEventArgs e)
        {
            // Removing every item link leaves the editor's context menu with no entries.
            e.Menu.ItemLinks.Clear();
        }


        private void OnContentChanged(object sender, EventArgs e)
        {
            // Each edit is copied into the dependency property, and from there through the two-way
            // binding to its source.
            BindableHtmlText = HtmlEditor.HtmlText;
        }


        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // The background is applied here as well as in the change callback, so a colour set
            // before loading still reaches the view.
            HtmlEditor.ActiveView.BackColor = CouleursHelper.ToDrawingColor(CouleurFond.Color);
            // Blank or whitespace bound text does not overwrite the editor, so content already
            // loaded from the OngletVM stays.
            if (!string.IsNullOrWhiteSpace(BindableHtmlText))
            {
                HtmlEditor.HtmlText = BindableHtmlText;
            }
        }


        #endregion
    }
}
