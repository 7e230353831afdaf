using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace GalroVik.RUI.Composant
{
	/// <summary>
	/// Représente un bouton avec un pictogramme à gauche du texte du bouton. Le pictogramme est un template contrairement au composant xaml Picto.
	/// Date : 14/09/2015
	/// </summary>
	public class ButtonPicto : Button
	{
		/// <summary>
		/// nameof keeps the registered name equal to the property name after a rename, and the
		/// interpolation adds nothing to it. The null default gives no picto template unless a
		/// style supplies one.
		/// </summary>
		public static readonly DependencyProperty PictoTemplateProperty = DependencyProperty.Register($"{nameof(PictoTemplate)}", typeof(ControlTemplate), typeof(ButtonPicto), new PropertyMetadata(null));
		/// <summary>
		/// Template d'un bouton savoir-faire avec pictogramme à gauche du texte. Défaut Style SavoirFaire basique. Défini directement dans le composant pour éviter d'itérer le DataTrigger.
		/// </summary>
		public ControlTemplate PictoTemplate
		{
			get { return (ControlTemplate)GetValue(PictoTemplateProperty); }
			set { SetValue(PictoTemplateProperty, value); }
		}

		public static readonly DependencyProperty PictoForegroundProperty = DependencyProperty.Register($"{nameof(PictoForeground)}", typeof(Brush), typeof(ButtonPicto), new PropertyMetadata(null));
		/// <summary>
		/// Foreground du pictogramme
		/// </summary>
		public Brush PictoForeground
		{
			get { return (Brush)GetValue(PictoForegroundProperty); }
			set { SetValue(PictoForegroundProperty, value); }
		}

		/// <summary>
		/// Defaults to an empty string rather than null, so readers of Text get a string when it is
		/// never set.
		/// </summary>
		public static readonly DependencyProperty TextProperty = DependencyProperty.Register($"{nameof(Text)}", typeof(string), typeof(ButtonPicto), new PropertyMetadata(string.Empty));
		/// <summary>
		/// Le texte du bouton
		/// </summary>
		public string Text
		{
			get { return (string)GetValue(TextProperty); }
			set { SetValue(TextProperty, value); }
		}
		
		public static readonly DependencyProperty OrientationProperty = DependencyProperty.Register($"{nameof(Orientation)}", typeof(Orientation), typeof(ButtonPicto), new PropertyMetadata(Orientation.Horizontal));
		/// <summary>
		/// Orientation du ressort
		/// </summary>
		public Orientation Orientation
		{
			get { return (Orientation)GetValue(OrientationProperty); }
			set { SetValue(OrientationProperty, value); }
		}
		
		/// <summary>
		/// Where the template binds these, Collapsed frees the space in the layout and Hidden keeps
		/// it. By default both text and icon are shown.
		/// </summary>
		public static readonly DependencyProperty TextVisibilityProperty = DependencyProperty.Register($"{nameof(TextVisibility)}", typeof(Visibility), typeof(ButtonPicto), new PropertyMetadata(Visibility.Visible));
		/// <summary>
		/// Visibilité du texte
		/// </summary>
		public Visibility TextVisibility
		{
			get { return (Visibility)GetValue(TextVisibilityProperty); }
			set { SetValue(TextVisibilityProperty, value); }
		}
		
		public static readonly DependencyProperty IconVisibilityProperty = DependencyProperty.Register($"{nameof(IconVisibility)}", typeof(Visibility), typeof(ButtonPicto), new PropertyMetadata(Visibility.Visible));
		/// <summary>
		/// Visibilité de l'icône
		/// </summary>
		public Visibility IconVisibility
		{
			get { return (Visibility)GetValue(IconVisibilityProperty); }
			set { SetValue(IconVisibilityProperty, value); }
		}
		
		/// <summary>
		/// Initialise ce composant avec le style par défaut.
		/// </summary>
		static ButtonPicto()
		{
			// Without this key the inherited Button style applies and none of the properties above
			// is used.
			DefaultStyleKeyProperty.OverrideMetadata(typeof(ButtonPicto), new FrameworkPropertyMetadata(typeof(ButtonPicto)));
		}
	}
}
