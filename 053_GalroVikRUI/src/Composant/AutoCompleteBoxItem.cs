using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using MyCore.FW.Helper;

namespace GalroVik.RUI.Composant
{
	/// <summary>
	/// Item d'autocomplete
	/// </summary>
	public sealed class AutoCompleteBoxItem : ComboBoxItem
	{
		private readonly AutoCompleteBox _acBox; // Parent autocompletebox

		/// <summary>
		/// Item d'autocomplete
		/// </summary>
		public AutoCompleteBoxItem(AutoCompleteBox parent)
		{
			_acBox = parent;
		}

		static AutoCompleteBoxItem()
		{
			FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(AutoCompleteBoxItem), new FrameworkPropertyMetadata(typeof(AutoCompleteBoxItem)));
		}

		protected override void OnMouseDown(MouseButtonEventArgs e)
		{
			_acBox.Validate(true);
			base.OnMouseDown(e);
		}
		protected override void OnRender(DrawingContext drawingContext)
		{
			//Ici on met en gras les occurences de la recherche de l'autocomplete dans le texte de l'item
			FormattedText formattedText = new(
						(string)(DataContext.GetType().GetProperty(_acBox.DisplayMemberPath).GetValue(DataContext)),
						System.Globalization.CultureInfo.CurrentCulture,
						FlowDirection.LeftToRight,
						new Typeface(FontFamily, FontStyle, FontWeights.Normal, FontStretch),
						FontSize,
						Foreground)
			{ Trimming = TextTrimming.CharacterEllipsis };

			//recup liste des choses à mettre en gras
			string text = StringHelper.RemplaceAccents(formattedText.Text);
			// Each space-separated word of the search is bolded on its own, at every place it
			// occurs, and runs of spaces give no empty word. Accents are removed from both texts
			// so that a plain letter matches its accented form.
			foreach (string textRecherche in StringHelper.RemplaceAccents(_acBox.TexteRecherche).Split([' '], StringSplitOptions.RemoveEmptyEntries))
			{
				foreach (int index in text.IndexesOf(textRecherche))
				{
					formattedText.SetFontWeight(FontWeights.Bold, (int)index, (int)textRecherche.Length);
				}
			}
			drawingContext.DrawText(formattedText, new Point(Padding.Left + BorderThickness.Left, Padding.Top + BorderThickness.Top));
			// The text is drawn directly above, so Content is cleared to keep the item from
			// showing it a second time; the minimum size keeps the item as large as that text.
			Content = null;
			MinWidth = formattedText.Width + Padding.Left + Padding.Right + BorderThickness.Left + BorderThickness.Right;
			MinHeight = formattedText.Height + Padding.Top + Padding.Bottom + BorderThickness.Top + BorderThickness.Bottom;
		}
	}
}
