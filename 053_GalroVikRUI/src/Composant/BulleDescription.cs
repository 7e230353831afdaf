using System.Windows;
using System.Windows.Controls;
using MyCore.FW.Helper;

namespace GalroVik.RUI.Composant
{
	/// <summary>
	/// Représente une bulle de description de champ de saisie
	/// </summary>
	public sealed class BulleDescription : Control
	{
		/// <summary>
		/// Both default to null, so a bubble with neither set has no text to show.
		/// </summary>
		public static readonly DependencyProperty DescriptionProperty = DependencyProperty.Register(ReflexionHelper<BulleDescription>.GetNomMembreSansAjout<string>(x => x.Description), typeof(string), typeof(BulleDescription), new UIPropertyMetadata(null));
		public static readonly DependencyProperty LibelleAucuneDescriptionProperty = DependencyProperty.Register(ReflexionHelper<BulleDescription>.GetNomMembreSansAjout<string>(x => x.LibelleAucuneDescription), typeof(string), typeof(BulleDescription), new UIPropertyMetadata(null));

		public BulleDescription()
		{
		}
		static BulleDescription()
		{
			// Control has no template of its own, so without this key pointing to the style for
			// this type the bubble renders nothing.
			FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(BulleDescription), new FrameworkPropertyMetadata(typeof(BulleDescription)));
		}
		/// <summary>
		/// Retourne ou définit la description qui apparaîtra dans la bulle
		/// </summary>
		public string Description
		{
			get { return (string)GetValue(DescriptionProperty); }
			set { SetValue(DescriptionProperty, value); }
		}
		
		/// <summary>
		/// Retourne ou définit le libellé affiché lorsqu'il n'y a pas de description. A son absence, le libellé est vide.
		/// </summary>
		public string LibelleAucuneDescription
		{
			get { return (string)GetValue(LibelleAucuneDescriptionProperty); }
			set { SetValue(LibelleAucuneDescriptionProperty, value); }
		}
	}
}
