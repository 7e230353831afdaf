using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using MyCore.FW.Helper;
using GalroVik.RUI.Vue.Resources;

namespace GalroVik.RUI.Composant
{
	/// <summary>
	/// Composant affichant une IHM CheckBox sous la forme d'un oeil, pour avoir les mots de passes masqués ou visibles en clair.
	/// </summary>
	public sealed class CheckBoxOeil : CheckBox
	{
		/// <summary>
		/// NaN is WPF's value for an unset Width or Height, so when bound to the eye it lets the
		/// eye size itself to its content until a value is given.
		/// </summary>
		public static readonly DependencyProperty WidthOeilProperty = DependencyProperty.Register(ReflexionHelper<CheckBoxOeil>.GetNomMembreSansAjout<double>(x => x.WidthOeil), typeof(double), typeof(CheckBoxOeil), new UIPropertyMetadata(double.NaN));
		/// <summary>
		/// Retourne ou définit la largeur de l'oeil de la checkbox.
		/// </summary>
		public double WidthOeil
		{
			get { return (double)GetValue(WidthOeilProperty); }
			set { SetValue(WidthOeilProperty, value); }
		}
		
		public static readonly DependencyProperty HeightOeilProperty = DependencyProperty.Register(ReflexionHelper<CheckBoxOeil>.GetNomMembreSansAjout<double>(x => x.HeightOeil), typeof(double), typeof(CheckBoxOeil), new UIPropertyMetadata(double.NaN));
		/// <summary>
		/// Retourne ou définit la hauteur de l'oeil de la checkbox.
		/// </summary>
		public double HeightOeil
		{
			get { return (double)GetValue(HeightOeilProperty); }
			set { SetValue(HeightOeilProperty, value); }
		}
		
		public static readonly DependencyProperty CouleurUncheckedProperty = DependencyProperty.Register(ReflexionHelper<CheckBoxOeil>.GetNomMembreSansAjout<Brush>(x => x.CouleurUnchecked), typeof(Brush), typeof(CheckBoxOeil), new UIPropertyMetadata(Couleurs.Gris32Foreground));
		/// <summary>
		/// Retourne ou définit la couleur de l'oeil lorsque la ckeckbox est décochée.
		/// </summary>
		public Brush CouleurUnchecked
		{
			get { return (Brush)GetValue(CouleurUncheckedProperty); }
			set { SetValue(CouleurUncheckedProperty, value); }
		}
		
		static CheckBoxOeil()
		{
			// Points WPF to the style keyed by this type. The eye shape and CouleurUnchecked take
			// effect only through that style, as this class draws nothing itself.
			DefaultStyleKeyProperty.OverrideMetadata(typeof(CheckBoxOeil), new FrameworkPropertyMetadata(typeof(CheckBoxOeil)));
		}
	}
}
