// Stand-in for ICSharpCode.AvalonEdit's document model (ICSharpCode.AvalonEdit.Document), which no
// registry serves: the text of an editor, with the segments that completion replaces.
using System;

namespace ICSharpCode.AvalonEdit.Document
{
    /// <summary>A run of text: where it starts and how long it is.</summary>
    public interface ISegment
    {
        int Offset { get; }

        int Length { get; }

        int EndOffset { get; }
    }

    public class TextSegment : ISegment
    {
        public int StartOffset { get; set; }

        public int EndOffset { get; set; }

        public int Length { get => EndOffset - StartOffset; set => EndOffset = StartOffset + value; }

        int ISegment.Offset => StartOffset;
    }

    /// <summary>The text of an editor.</summary>
    public class TextDocument
    {
        private string text = string.Empty;

        public TextDocument()
        {
        }

        public TextDocument(string initialText)
        {
            text = initialText ?? string.Empty;
        }

        public string Text
        {
            get => text;
            set
            {
                text = value ?? string.Empty;
                TextChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public int TextLength => text.Length;

        public event EventHandler TextChanged;

        public char GetCharAt(int offset) => text[offset];

        public void Replace(int offset, int length, string newText)
        {
            Text = text.Substring(0, offset) + newText + text.Substring(offset + length);
        }

        public void Replace(ISegment segment, string newText) => Replace(segment.Offset, segment.Length, newText);
    }
}
