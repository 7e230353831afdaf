/*
 * Edit window for one glossary item: the view model given to the constructor is kept and becomes
 * the DataContext on the first activation where none is set yet.
 */
using GalroVik.RUI.Vue.Fenetres;
using GalroVik.RUI.Vue.Helpers;
using MyPage.RUI.VueModele;
using System;
using System.Windows;

namespace Dialogs
{
	internal sealed partial class EditerItemGlossaireWindow : MyWindow
	{
		private readonly ItemGlossaireVM monProjet;

		public override string NomUniquePourSizeForm { get { return "GlossaireMyForm"; } }

		public EditerItemGlossaireWindow(ItemGlossaireVM projet)
		{
			this.monProjet = projet;
			InitializeComponent();
		}

		protected override void OnActivated(EventArgs e)
		{
			base.OnActivated(e);
			// Assigned on activation rather than in the constructor; a DataContext already set
			// elsewhere is left in place.
			if (DataContext == null)
				DataContext = monProjet;
		}
	}
}
