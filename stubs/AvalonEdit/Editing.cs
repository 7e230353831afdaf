// Stand-in for ICSharpCode.AvalonEdit's text area and caret (ICSharpCode.AvalonEdit.Editing), which
// no registry serves: a WPF TextBox that shows and edits a TextDocument.
using System;
using System.Windows.Controls;
using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Rendering;

namespace ICSharpCode.AvalonEdit.Editing
{
    public class TextArea : TextBox
    {
        private TextDocument document;

        public TextArea()
        {
            Caret = new Caret(this);
            TextView = new TextView(this);
            Document = new TextDocument();
            TextChanged += (s, e) =>
            {
                if (document != null && document.Text != Text)
                    document.Text = Text;
            };
            SelectionChanged += (s, e) => Caret.OnPositionChanged();
        }

        public Caret Caret { get; }

        public TextView TextView { get; }

        public TextDocument Document
        {
            get => document;
            set
            {
                if (document != null)
                    document.TextChanged -= OnDocumentTextChanged;
                document = value;
                if (document != null)
                {
                    document.TextChanged += OnDocumentTextChanged;
                    OnDocumentTextChanged(document, EventArgs.Empty);
                }
            }
        }

        private void OnDocumentTextChanged(object sender, EventArgs e)
        {
            if (Text != document.Text)
            {
                var caret = CaretIndex;
                Text = document.Text;
                CaretIndex = Math.Min(caret, Text.Length);
            }
        }
    }

    /// <summary>The insertion point of a text area: its offset, and its column (from 1) in its line.</summary>
    public class Caret
    {
        private readonly TextArea textArea;

        internal Caret(TextArea textArea)
        {
            this.textArea = textArea;
        }

        public event EventHandler PositionChanged;

        public int Offset
        {
            get => textArea.CaretIndex;
            set => textArea.CaretIndex = Math.Max(0, Math.Min(value, textArea.Text.Length));
        }

        public int Column
        {
            get => Offset - DebutLigne() + 1;
            set => Offset = DebutLigne() + value - 1;
        }

        private int DebutLigne()
        {
            var offset = Math.Min(Offset, textArea.Text.Length);
            return offset == 0 ? 0 : textArea.Text.LastIndexOf('\n', offset - 1) + 1;
        }

        internal void OnPositionChanged() => PositionChanged?.Invoke(this, EventArgs.Empty);
    }
}
