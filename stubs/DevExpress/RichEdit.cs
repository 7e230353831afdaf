// Stand-in for the DevExpress rich text editor (DevExpress.Xpf.RichEdit, DevExpress.XtraRichEdit),
// which no registry serves: a plain WPF control that holds the HTML text it is given, raises
// HtmlTextChanged when it changes, and keeps the document defaults and export options set on it.
// It neither lays out nor edits rich text.
using System;
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Bars;
using DevExpress.XtraRichEdit;
using DevExpress.XtraRichEdit.API.Native;
using DevExpress.XtraRichEdit.Export.Html;

namespace DevExpress.Xpf.RichEdit
{
    public class RichEditControl : Control
    {
        public static readonly DependencyProperty HtmlTextProperty = DependencyProperty.Register(nameof(HtmlText), typeof(string), typeof(RichEditControl),
            new FrameworkPropertyMetadata(string.Empty, (d, e) => ((RichEditControl)d).OnHtmlTextChanged()));

        /// <summary>The document, as HTML.</summary>
        public string HtmlText { get => (string)GetValue(HtmlTextProperty); set => SetValue(HtmlTextProperty, value); }

        public Document Document { get; } = new Document();

        public static readonly DependencyProperty BarManagerProperty = DependencyProperty.Register(nameof(BarManager), typeof(BarManager), typeof(RichEditControl));

        /// <summary>The bar manager whose bars act on this editor.</summary>
        public BarManager BarManager { get => (BarManager)GetValue(BarManagerProperty); set => SetValue(BarManagerProperty, value); }

        /// <summary>The view that shows the document.</summary>
        public RichEditView ActiveView { get; } = new RichEditView();

        public RichEditControlOptions Options { get; } = new RichEditControlOptions();

        public event EventHandler HtmlTextChanged;

        /// <summary>Raised, as HtmlTextChanged, whenever the document's content changes.</summary>
        public event EventHandler ContentChanged;

        private void OnHtmlTextChanged()
        {
            HtmlTextChanged?.Invoke(this, EventArgs.Empty);
            ContentChanged?.Invoke(this, EventArgs.Empty);
        }

        public event PopupMenuShowingEventHandler PopupMenuShowing;

        /// <summary>Shows the context menu: the handlers first choose its entries.</summary>
        protected override void OnContextMenuOpening(ContextMenuEventArgs e)
        {
            PopupMenuShowing?.Invoke(this, new PopupMenuShowingEventArgs(new PopupMenu()));
            base.OnContextMenuOpening(e);
        }
    }

    public class RichEditView
    {
        public System.Drawing.Color BackColor { get; set; }
    }

    public delegate void PopupMenuShowingEventHandler(object sender, PopupMenuShowingEventArgs e);

    public class PopupMenuShowingEventArgs : EventArgs
    {
        public PopupMenuShowingEventArgs(PopupMenu menu)
        {
            Menu = menu;
        }

        public PopupMenu Menu { get; }
    }

    public class RichEditControlOptions
    {
        public RichEditBehaviorOptions Behavior { get; } = new RichEditBehaviorOptions();

        public RichEditExportOptions Export { get; } = new RichEditExportOptions();
    }

    public class RichEditBehaviorOptions
    {
        public DocumentCapability Printing { get; set; }
    }

    public class RichEditExportOptions
    {
        public HtmlDocumentExporterOptions Html { get; } = new HtmlDocumentExporterOptions();
    }
}

namespace DevExpress.XtraRichEdit
{
    public enum DocumentCapability
    {
        Default,
        Disabled,
        Enabled,
        Hidden
    }
}

namespace DevExpress.XtraRichEdit.API.Native
{
    public class Document
    {
        public CharacterProperties DefaultCharacterProperties { get; } = new CharacterProperties();

        public CharacterStyleCollection CharacterStyles { get; } = new CharacterStyleCollection();
    }

    /// <summary>The document's character styles by name; a name not yet used gets a new style.</summary>
    public class CharacterStyleCollection
    {
        private readonly System.Collections.Generic.Dictionary<string, CharacterStyle> _styles = new();

        public CharacterStyle this[string name] => _styles.TryGetValue(name, out CharacterStyle style) ? style : _styles[name] = new CharacterStyle { Name = name };
    }

    public class CharacterStyle : CharacterProperties
    {
        public string Name { get; set; }
    }

    /// <summary>Character defaults of a document.</summary>
    public class CharacterProperties
    {
        public System.Drawing.Color? ForeColor { get; set; }

        public string FontName { get; set; }

        public float? FontSize { get; set; }
    }
}

namespace DevExpress.XtraRichEdit.Export.Html
{
    public enum CssPropertiesExportType
    {
        Style,
        Link,
        Inline
    }

    public enum ExportRootTag
    {
        Html,
        Body
    }

    public enum HtmlFontUnit
    {
        Point,
        Pixel
    }

    public class HtmlDocumentExporterOptions
    {
        public CssPropertiesExportType CssPropertiesExportType { get; set; }

        public bool DefaultCharacterPropertiesExportToCss { get; set; } = true;

        public bool ExportListItemStyle { get; set; } = true;

        public ExportRootTag ExportRootTag { get; set; }

        public HtmlFontUnit FontUnit { get; set; }
    }
}
