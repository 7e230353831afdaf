using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using MyCore.FW.Helper;
using GalroVik.RUI.Vue.Resources;

namespace GalroVik.RUI.Composant
{
	/// <summary>
	/// Un bouton plus, avec des propriétés pour choisir la disposition à deux endroits sur la fenêtre :
	/// En bas à droite ou en haut à gauche
	/// </summary>
	public class BoutonPlus : Button
	{
		/// <summary>
		/// The registered name must equal the property name so that XAML and bindings can find it.
		/// The default EnBas places the button at the bottom right.
		/// </summary>
		public static readonly DependencyProperty DispositionProperty = DependencyProperty.Register(ReflexionHelper<BoutonPlus>.GetNomMembreSansAjout<EnumPosition>(x => x.Disposition), typeof(EnumPosition), typeof(BoutonPlus), new UIPropertyMetadata(EnumPosition.EnBas));
		/// <summary>
		/// These brush defaults are single objects shared by every BoutonPlus that leaves them
		/// unset.
		/// </summary>
		public static readonly DependencyProperty CouleurBoutonPlusProperty = DependencyProperty.Register(ReflexionHelper<BoutonPlus>.GetNomMembreSansAjout<Brush>(x => x.CouleurBoutonPlus), typeof(Brush), typeof(BoutonPlus), new UIPropertyMetadata(CouleursProduit.SolidColorBrushProduit));
		public static readonly DependencyProperty CouleurBackgroundEnvironnantProperty = DependencyProperty.Register(ReflexionHelper<BoutonPlus>.GetNomMembreSansAjout<Brush>(x => x.CouleurBackgroundEnvironnant), typeof(Brush), typeof(BoutonPlus), new UIPropertyMetadata(Couleurs.BlancPur));
		/// <summary>
		/// The casts are needed because a default whose type differs from the registered type, such
		/// as an int for a double, makes Register throw. Sizes are in device-independent units, for
		/// example a pastille of 20 with a contour of 2.
		/// </summary>
		public static readonly DependencyProperty EpaisseurBandeauProperty = DependencyProperty.Register(ReflexionHelper<BoutonPlus>.GetNomMembreSansAjout<double>(x => x.EpaisseurBandeau), typeof(double), typeof(BoutonPlus), new UIPropertyMetadata((double)17));
		public static readonly DependencyProperty DiametrePastilleProperty = DependencyProperty.Register(ReflexionHelper<BoutonPlus>.GetNomMembreSansAjout<double>(x => x.DiametrePastille), typeof(double), typeof(BoutonPlus), new UIPropertyMetadata((double)20));
		public static readonly DependencyProperty EpaisseurContourPastilleProperty = DependencyProperty.Register(ReflexionHelper<BoutonPlus>.GetNomMembreSansAjout<double>(x => x.EpaisseurContourPastille), typeof(double), typeof(BoutonPlus), new UIPropertyMetadata((double)2));
		public static readonly DependencyProperty EpaisseurTraitsDuPlusProperty = DependencyProperty.Register(ReflexionHelper<BoutonPlus>.GetNomMembreSansAjout<double>(x => x.EpaisseurTraitsDuPlus), typeof(double), typeof(BoutonPlus), new UIPropertyMetadata((double)2));

		public BoutonPlus()
		{
		}

		static BoutonPlus()
		{
			// Makes WPF look up the style keyed by this type in the theme resources. Without it
			// the inherited Button style applies, and none of the properties above has any visual
			// effect, since this class draws nothing itself.
			FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(BoutonPlus), new FrameworkPropertyMetadata(typeof(BoutonPlus)));
		}

		/// <summary>
		/// Retourne/définit la disposition du bouton : A deux endroits sur la fenêtre :
		/// En bas à droite ou en haut à gauche
		/// </summary>
		public EnumPosition Disposition
		{
			get { return (EnumPosition)GetValue(DispositionProperty); }
			set { SetValue(DispositionProperty, value); }
		}

		/// <summary>
		/// Retourne/définit la couleur du bouton.
		/// </summary>
		public Brush CouleurBoutonPlus
		{
			get { return (Brush)GetValue(CouleurBoutonPlusProperty); }
			set { SetValue(CouleurBoutonPlusProperty, value); }
		}

		/// <summary>
		/// Retourne/définit la couleur de l'environnement du bouton dans lequel il s'inscrit (généralement la couleur de fond de la vue)
		/// </summary>
		public Brush CouleurBackgroundEnvironnant
		{
			get { return (Brush)GetValue(CouleurBackgroundEnvironnantProperty); }
			set { SetValue(CouleurBackgroundEnvironnantProperty, value); }
		}

		/// <summary>
		/// Retourne/définit l'épaisseur du bandeau affiché sur le bouton (lorsqu'il atteint l'extrémité de l'écran).
		/// Il s'étend vers la vue.
		/// </summary>
		public double EpaisseurBandeau
		{
			get { return (double)GetValue(EpaisseurBandeauProperty); }
			set { SetValue(EpaisseurBandeauProperty, value); }
		}

		/// <summary>
		/// Retourne/définit le diamètre de la pastille autour du +
		/// </summary>
		public double DiametrePastille
		{
			get { return (double)GetValue(DiametrePastilleProperty); }
			set { SetValue(DiametrePastilleProperty, value); }
		}

		/// <summary>
		/// Retourne/définit l'épaisseur du contour de la pastille du bouton
		/// </summary>
		public double EpaisseurContourPastille
		{
			get { return (double)GetValue(EpaisseurContourPastilleProperty); }
			set { SetValue(EpaisseurContourPastilleProperty, value); }
		}

		/// <summary>
		/// Retourne/définit l'épaisseur du + (cet épaississement dépend du diamètre de la pastille)
		/// </summary>
		public double EpaisseurTraitsDuPlus
		{
			get { return (double)GetValue(EpaisseurTraitsDuPlusProperty); }
			set { SetValue(EpaisseurTraitsDuPlusProperty, value); }
		}
	}
}
