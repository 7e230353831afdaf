// Stand-in for ICSharpCode.AvalonEdit's TextEditor, which no registry serves: a control that hosts
// a text area (a WPF TextBox) and its document.
using System.Windows.Controls;
using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Editing;

namespace ICSharpCode.AvalonEdit
{
    public class TextEditor : ContentControl
    {
        public TextEditor()
        {
            TextArea = new TextArea();
            Content = TextArea;
        }

        public TextArea TextArea { get; }

        public TextDocument Document { get => TextArea.Document; set => TextArea.Document = value; }

        public string Text { get => TextArea.Document.Text; set => TextArea.Document.Text = value; }
    }
}
