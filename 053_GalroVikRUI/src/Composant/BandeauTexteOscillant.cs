using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using MyCore.FW.Helper;
using MyCore.FW;
using System.Windows.Documents;
using GalroVik.RUI.Vue.Resources;

namespace GalroVik.RUI.Composant
{
	/// <summary>
	/// Affiche un bandeau avec du texte oscillant, optionnellement recadré avec des boutons action.
	/// </summary>
	public sealed class BandeauTexteOscillant : ContentControl
	{
		/// <summary>
		/// The default list is created once, in the metadata, and is the same instance for every
		/// banner that does not assign its own. Adding buttons to it changes them all.
		/// </summary>
		public static readonly DependencyProperty BoutonsActionsProperty = DependencyProperty.Register(ReflexionHelper<BandeauTexteOscillant>.GetNomMembreSansAjout<List<FrameworkElement>>(x => x.BoutonsActions), typeof(List<FrameworkElement>), typeof(BandeauTexteOscillant), new FrameworkPropertyMetadata(new List<FrameworkElement>()));
		/// <summary>
		/// Retourne les boutons d'action associés au bandeau
		/// </summary>
		public List<FrameworkElement> BoutonsActions
		{
			get { return (List<FrameworkElement>)GetValue(BoutonsActionsProperty); }
			set { SetValue(BoutonsActionsProperty, value); }
		}

		/// <summary>
		/// Initialise le bandeau avec sa propre liste de boutons d'action.
		/// </summary>
		public BandeauTexteOscillant()
		{
			SetValue(BoutonsActionsProperty, new List<FrameworkElement>());
		}
	}
}
