// Stand-in for ICSharpCode.AvalonEdit's code completion (ICSharpCode.AvalonEdit.CodeCompletion),
// which no registry serves: the entries that a completion list offers, and the window that shows
// a function's parameters over the text area.
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Editing;

namespace ICSharpCode.AvalonEdit.CodeCompletion
{
    /// <summary>An entry of a completion list; Complete writes it into the text area.</summary>
    public interface ICompletionData
    {
        ImageSource Image { get; }

        string Text { get; }

        object Content { get; }

        object Description { get; }

        double Priority { get; }

        void Complete(TextArea textArea, ISegment completionSegment, EventArgs insertionRequestEventArgs);
    }

    /// <summary>The overloads that an insight window pages through.</summary>
    public interface IOverloadProvider : INotifyPropertyChanged
    {
        int SelectedIndex { get; set; }

        int Count { get; }

        object CurrentHeader { get; }

        object CurrentContent { get; }
    }

    /// <summary>A borderless window over the text area that shows the provider's current overload.</summary>
    public class OverloadInsightWindow : Window
    {
        private IOverloadProvider provider;

        public OverloadInsightWindow(TextArea textArea)
        {
            TextArea = textArea;
            Owner = Window.GetWindow(textArea);
            WindowStyle = WindowStyle.None;
            ShowActivated = false;
            SizeToContent = SizeToContent.WidthAndHeight;
            if (textArea.IsLoaded)
            {
                var position = textArea.PointToScreen(textArea.GetRectFromCharacterIndex(textArea.CaretIndex).BottomLeft);
                Left = position.X;
                Top = position.Y;
            }
        }

        public TextArea TextArea { get; }

        public IOverloadProvider Provider
        {
            get => provider;
            set
            {
                if (provider != null)
                    provider.PropertyChanged -= OnProviderChanged;
                provider = value;
                if (provider != null)
                    provider.PropertyChanged += OnProviderChanged;
                Content = provider?.CurrentContent;
            }
        }

        private void OnProviderChanged(object sender, PropertyChangedEventArgs e) => Content = provider.CurrentContent;
    }
}
