/*
 * AvalonEdit completion entry whose text, content and description are all the given string, with a
 * fixed priority of 1. On completion it replaces the segment with the result of Function, then
 * looks ahead for a ')' and may move the caret past it.
 */
using ICSharpCode.AvalonEdit.CodeCompletion;
using ICSharpCode.AvalonEdit.Editing;

internal sealed partial class SnippetCompletionData(string pText) : ICompletionData
{
    public System.Windows.Media.ImageSource Image { get; } = null!;
    public string Text { get; } = pText;
    public object Content { get; } = pText;
    public object Description { get; } = pText;
    public double Priority { get; } = 1d;
    public void Complete(TextArea textArea, ICSharpCode.AvalonEdit.Document.ISegment completionSegment, EventArgs pEventArgs)
    {
        textArea.Document.Replace(completionSegment, Function(completionSegment, textArea.Document.Text));
        int longueurParentheseOuvrante = 0;
        // The scan starts at the segment end. Reaching ';' stops without moving the caret, and
        // reaching ')' advances the caret column by the distance plus one. Example: "ab)"
        // following the segment gives a count of 2 at the ')', so the caret moves 3 columns.
        while (textArea.Document.Text.Length > completionSegment.EndOffset + longueurParentheseOuvrante)
        {
            switch (textArea.Document.Text[completionSegment.EndOffset + longueurParentheseOuvrante])
            {
                case ';':
                    return;
                case ')':
                    textArea.Caret.Column += longueurParentheseOuvrante + 1;
                    return;
                default:
                    longueurParentheseOuvrante++;
                    break;
            }
        }
    }
}
