/*
 * An AvalonEdit editor that keeps its Text in step with the BoundText dependency property and
 * highlights brackets as the caret moves. Setting BoundText pushes the value into Text. Once the
 * editor is loaded, each edit writes Text back into BoundText. Unloading detaches that write-back.
 * When IsHighlightEnabled is set, a single marker covers the whole text.
 */
#region using

using System;
using System.Windows;
using ICSharpCode.AvalonEdit;
using MyKernel.RUI.Vue.Composants.CouleurSyntaxique;

#endregion

namespace App.Views
{
	internal sealed class SyntaxHighlightEditor : TextEditor
	{
		private readonly TextMarkerRenderer _markerRenderer;
		private readonly BracketHighlighter _bracketHighlighter;

		public static readonly DependencyProperty IsHighlightEnabledProperty;
		public static readonly DependencyProperty BoundTextProperty;

		public SyntaxHighlightEditor()
		{
			_markerRenderer = new TextMarkerRenderer(this);
			_bracketHighlighter = new BracketHighlighter(TextArea.TextView);
			TextArea.Caret.PositionChanged += OnCaretPositionChanged;
			Loaded += OnLoaded;
			Unloaded += OnUnloaded;
		}

		private void OnTextChanged(object sender, EventArgs e)
		{
			// This goes through the BoundText setter. Its value != Text test is false here, so it
			// does not assign Text again and cannot loop.
			BoundText = Text;
		}

		private void OnCaretPositionChanged(object sender, EventArgs e)
		{
			// On every caret move, the brackets are looked up from the whole document text and the
			// caret offset, and the result goes to the highlighter.
			Triplet brackets = ClosureHolder.goj(Document.Text, TextArea.Caret.Offset);
			_bracketHighlighter.afi(brackets);
		}

		public bool IsHighlightEnabled
		{
			get
			{
				return (bool)GetValue(IsHighlightEnabledProperty);
			}
			set
			{
				SetValue(IsHighlightEnabledProperty, value);
			}
		}

		private static void OnIsHighlightEnabledChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			((SyntaxHighlightEditor)d).UpdateHighlight();
		}

		private void UpdateHighlight()
		{
			// Clearing first means that turning the flag off removes the marker and turning it on
			// never stacks a second one.
			_markerRenderer.Clear();
			if (IsHighlightEnabled)
			{
				// The marker spans from offset 0 for the full length. For a 12-character text that
				// is 0 to 12.
				_markerRenderer.Create(0, Text.Length, string.Empty);
			}
		}

		public string BoundText
		{
			get
			{
				return (string)GetValue(BoundTextProperty);
			}
			set
			{
				SetValue(BoundTextProperty, value);
				// Assigning Text only when it differs avoids replacing the document with identical
				// content.
				if (value != Text)
				{
					Text = value;
				}
			}
		}

		private void OnLoaded(object sender, RoutedEventArgs e)
		{
			// A null or whitespace-only BoundText leaves any existing text in place.
			if (!string.IsNullOrWhiteSpace(BoundText))
			{
				Text = BoundText;
			}
			// Subscribing after the assignment above keeps the initial load from being echoed back
			// into BoundText. The matching unsubscribe in OnUnloaded keeps repeated load and
			// unload cycles from adding handlers.
			TextChanged += OnTextChanged;
		}

		private void OnUnloaded(object sender, RoutedEventArgs e)
		{
			TextChanged -= OnTextChanged;
		}
	}
}
