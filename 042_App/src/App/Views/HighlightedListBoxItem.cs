/*
 * Paints a list item's text directly, with one span in bold and grey, instead of letting the
 * item's content show it. The item registers with its NotifyingListBox, so every change there
 * invalidates it. OnRender then reads the display text from the DataContext, derives the span from
 * the list's IsCompact, ColumnCount and RowCount, and draws it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using MyKernel.BI.Execution.Formule;
using System.Windows.Media;
using GalroVik.RUI.Vue.Resources;
using GalroVik.FW.Helper;

namespace App.Views
{
    internal sealed class HighlightedListBoxItem : ListBoxItem
    {
        /// <summary>
        /// The owning list. It triggers repaints and supplies the display member path and the
        /// counts that place the highlighted span.
        /// </summary>
        private readonly NotifyingListBox _mListAutocompletion;

        public HighlightedListBoxItem(NotifyingListBox pListAutocompletion)
        {
            _mListAutocompletion = pListAutocompletion;
            _mListAutocompletion.AddChangedHandler(HandleRepaintContexte);
        }

        private void HandleRepaintContexte(object sender, System.EventArgs e)
        {
            InvalidateVisual();
        }

        protected override void OnRender(DrawingContext pDrawingContext)
        {
            var lFormattedText = GetFormattedText();
            // Start index of the span. In compact mode it is ColumnCount; otherwise it counts back
            // from the end, so a length of 10 with ColumnCount 3 and RowCount 4 gives 10 - 3 - 4 +
            // 2 = 5.
            var lIndexDebutTexte = _mListAutocompletion.IsCompact
                ? _mListAutocompletion.ColumnCount
                : lFormattedText.Text.Length - _mListAutocompletion.ColumnCount - _mListAutocompletion.RowCount + 2;
            var (lIndexDebut, lIndexFin) = Formule3Parametre.TrouverBorneMid(lFormattedText.Text.Length, lIndexDebutTexte, _mListAutocompletion.RowCount);

            lFormattedText.SetFontWeight(FontWeights.Bold, lIndexDebut, lIndexFin);
            lFormattedText.SetForegroundBrush(Couleurs.Gris32Foreground, lIndexDebut, lIndexFin);
            pDrawingContext.DrawText(lFormattedText, new Point(Padding.Left + BorderThickness.Left, Padding.Top + BorderThickness.Top));
            // Content is cleared after drawing, so the content presenter has nothing to show on
            // top of the text drawn here.
            Content = null;
        }

        private FormattedText GetFormattedText()
        {
            // Reads the property named by DisplayMemberPath through reflection; it must exist and
            // hold a string, or GetValue or the cast throws.
            var lValueProperty = (string)DataContext
                                    .GetType()
                                    .GetProperty(_mListAutocompletion.DisplayMemberPath)
                                    .GetValue(DataContext);
            var lFormattedText = new FormattedText(lValueProperty, System.Globalization.CultureInfo.CurrentCulture, FlowDirection.LeftToRight,
                new Typeface(FontFamily, FontStyle, FontWeights.Normal, FontStretch), FontSize, Foreground)
            {
                Trimming = TextTrimming.CharacterEllipsis
            };
            return lFormattedText;
        }
    }
}
