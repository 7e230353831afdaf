/*
 * Paints delimiter characters inside an AvalonEdit text view. As an element generator it replaces
 * each matched character with a bold one-character element coloured from a five-brush palette. As
 * a background renderer it draws a filled box behind the one or two characters of tripletCourant.
 * The constructor registers the same instance in both roles on the view. StartGeneration runs
 * before each line is built and calls afi() while isMiseAJourNecessaire is set;
 * GetFirstInterestedOffset then walks offsetsInteressants to tell AvalonEdit where to call
 * ConstructElement. Draw and ConstructElement both read tripletCourant, so its characters end up
 * as a white glyph over a coloured box.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.TextFormatting;
using ICSharpCode.AvalonEdit.Document;
using MyKernel.RUI.VueModele;
using ICSharpCode.AvalonEdit.Rendering;

/// <summary>Classe <c>BracketHighlighter</c> Décorateur de fond et de couleur pour les délimiteurs de champs.</summary>
internal sealed partial class BracketHighlighter : ICSharpCode.AvalonEdit.Rendering.VisualLineElementGenerator, ICSharpCode.AvalonEdit.Rendering.IBackgroundRenderer
{
    private readonly ICSharpCode.AvalonEdit.Rendering.TextView textViewCible;

    private Triplet tripletCourant;

    private List<int> offsetsInteressants;

    private List<Triplet> triplets;

    /// <summary>
    /// Palette of five opaque brushes. Draw and ConstructElement pick one with ub() modulo the
    /// array length, so a ub() of 7 gives 7 % 5 = 2, the third brush.
    /// </summary>
    private readonly Brush[] couleurs = new System.Windows.Media.Brush[]
                                         {
                                             new SolidColorBrush(System.Windows.Media.Color.FromArgb((byte)255, (byte)40, (byte)42, (byte)46)),
                                             new SolidColorBrush(System.Windows.Media.Color.FromArgb((byte)255, (byte)139, (byte)107, (byte)213)),
                                             new SolidColorBrush(System.Windows.Media.Color.FromArgb((byte)255, (byte)19, (byte)173, (byte)225)),
                                             new SolidColorBrush(System.Windows.Media.Color.FromArgb((byte)255, (byte)102, (byte)211, (byte)93)),
                                             new SolidColorBrush(System.Windows.Media.Color.FromArgb((byte)255, (byte)255, (byte)162, (byte)0)),
                                         };

    /// <summary>
    /// Starts true, so the first StartGeneration calls afi().
    /// </summary>
    private bool isMiseAJourNecessaire = true;

    public BracketHighlighter(ICSharpCode.AvalonEdit.Rendering.TextView textView)
    {
        this.textViewCible = textView;
        // Registering in both collections lets one object produce the coloured glyphs and also
        // paint the box behind them.
        this.textViewCible.ElementGenerators.Add(this);
        this.textViewCible.BackgroundRenderers.Add(this);
    }

    public override void StartGeneration(ITextRunConstructionContext context)
    {
        // The base call sets CurrentContext, which ConstructElement reads afterwards.
        base.StartGeneration(context);
        if (this.isMiseAJourNecessaire)
        {
            this.afi();
        }
    }

    /// <summary>
    /// Painting on the selection layer puts the box under the text layer, so the glyph built by
    /// ConstructElement stays visible on top of it.
    /// </summary>
    public ICSharpCode.AvalonEdit.Rendering.KnownLayer Layer => KnownLayer.Selection;

    public void Draw(ICSharpCode.AvalonEdit.Rendering.TextView textView, DrawingContext drawingContext)
    {
        if (this.tripletCourant != null)
        {
            BackgroundGeometryBuilder geobuilder = new BackgroundGeometryBuilder
                                                    {
                                                        CornerRadius = 1,
                                                        AlignToWholePixels = true,
                                                    };
            // An offset of -1 means that side has no character, so no segment is added for it;
            // each added segment is one character long.
            if (this.tripletCourant.tz() != -1)
            {
                geobuilder.AddSegment(textView, new TextSegment
                                                     {
                                                         StartOffset = this.tripletCourant.tz(),
                                                         Length = 1,
                                                     });
                // Closing the figure keeps the first one-character box a separate shape from the
                // second one.
                geobuilder.CloseFigure();
            }

            if (this.tripletCourant.ua() != -1)
            {
                geobuilder.AddSegment(textView, new TextSegment
                                                     {
                                                         StartOffset = this.tripletCourant.ua(),
                                                         Length = 1,
                                                     });
            }

            Geometry geometry = geobuilder.CreateGeometry();
            // The null check skips drawing when the builder yields no geometry.
            if (geometry != null)
            {
                Brush brush;
                // A ub() of -1 gets plain red instead of a palette brush.
                if (this.tripletCourant.ub() == -1)
                {
                    brush = Brushes.Red;
                }
                else
                {
                    brush = this.couleurs[this.tripletCourant.ub() % this.couleurs.Length];
                }

                // The same brush fills the geometry and strokes its 1-pixel outline.
                drawingContext.DrawGeometry(brush, new System.Windows.Media.Pen(brush, 1), geometry);
            }
        }
    }

    public override int GetFirstInterestedOffset(int startOffset)
    {
        // The nearest offset at or after the start counts as interesting. Otherwise -1 means
        // there is nothing further on this line.
        if (this.offsetsInteressants.Any(_o => _o >= startOffset))
        {
            // Example: with offsets {4, 10, 17} and startOffset 8, the filter keeps 10 and 17 and
            // Min returns 10. The list is scanned twice, once by Any and once here.
            return this.offsetsInteressants.Where(_o => _o >= startOffset).Min();
        }

        return -1;
    }

    public override ICSharpCode.AvalonEdit.Rendering.VisualLineElement ConstructElement(int offset)
    {
        // A formatter is built on every call using the view's text formatting mode, so the glyph
        // follows the same mode as the surrounding text.
        TextFormatter formatter = System.Windows.Media.TextFormatting.TextFormatter.Create(System.Windows.Media.TextOptions.GetTextFormattingMode(base.CurrentContext.TextView));
        var properties = new ICSharpCode.AvalonEdit.Rendering.VisualLineElementTextRunProperties(base.CurrentContext.GlobalTextRunProperties);
        // Only the first triplet whose tz() or ua() equals this offset is used. With none, null is
        // returned at the end and AvalonEdit renders the character as usual.
        Triplet textSyntaxUtil = this.triplets.FirstOrDefault(syn => syn.tz() == offset || syn.ua() == offset);
        if (textSyntaxUtil != null)
        {
            int index = textSyntaxUtil.ub();
            // A negative ub() falls back to the first brush here, while Draw uses red for -1.
            if (index < 0)
            {
                index = 0;
            }

            if (this.tripletCourant != null)
            {
                // Characters of tripletCourant get white so they read against the box Draw paints
                // behind them; every other matched character gets its palette brush.
                if (this.tripletCourant.tz() == offset || this.tripletCourant.ua() == offset)
                {
                    properties.SetForegroundBrush(System.Windows.Media.Brushes.White);
                }
                else
                {
                    properties.SetForegroundBrush(this.couleurs[index % this.couleurs.Length]);
                }
            }
            else
            {
                properties.SetForegroundBrush(this.couleurs[index % this.couleurs.Length]);
            }

            // Keeps family, style and stretch and only raises the weight to UltraBlack.
            properties.SetTypeface(new Typeface(properties.Typeface.FontFamily, properties.Typeface.Style, System.Windows.FontWeights.UltraBlack, properties.Typeface.Stretch));
            string sSourceInThisCase = char.ToString(base.CurrentContext.Document.GetCharAt(offset));
            // The element stands for one document character, the one at offset, and draws that
            // same character with the new properties.
            return new ICSharpCode.AvalonEdit.Rendering.FormattedTextElement(ICSharpCode.AvalonEdit.Rendering.FormattedTextElement.PrepareText(formatter, sSourceInThisCase, properties), 1);
        }

        return null;
    }
}
