using ICSharpCode.AvalonEdit.Document;

internal sealed partial class SnippetCompletionData
{
    /// <summary>
    /// The text that replaces the completion segment: the snippet itself.
    /// </summary>
    private string Function(ISegment completionSegment, string texteDocument) => Text;
}
