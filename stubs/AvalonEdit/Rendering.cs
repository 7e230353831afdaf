// Stand-in for ICSharpCode.AvalonEdit's rendering layer (ICSharpCode.AvalonEdit.Rendering), which no
// registry serves: the view of a text area; the TextBox draws the text itself.
using ICSharpCode.AvalonEdit.Editing;

namespace ICSharpCode.AvalonEdit.Rendering
{
    public class TextView
    {
        internal TextView(TextArea textArea)
        {
            TextArea = textArea;
        }

        public TextArea TextArea { get; }
    }
}
