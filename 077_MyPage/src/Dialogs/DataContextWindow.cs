/*
 * Dialog window for an ObsolescenceSettingsVM. The view model is kept from construction and
 * assigned as DataContext on the first activation that finds none, so a DataContext set earlier is
 * kept.
 */
using System;
using GalroVik.RUI.Vue.Fenetres;

namespace Dialogs
{
	internal sealed partial class DataContextWindow : MyWindow
	{
		private readonly ObsolescenceSettingsVM modele;
		
		public DataContextWindow(ObsolescenceSettingsVM vueModele)
		{
			modele = vueModele;
			InitializeComponent();
		}
		
		public override string NomUniquePourSizeForm => ConfigStore.zt(1897956396);
		
		protected override void OnActivated(EventArgs e)
		{
			base.OnActivated(e);
			if (DataContext == null)
			{
				DataContext = modele;
			}
		}
	}
}
