/*
 * Read-only display row for one distribution that depends on an item: its name, sender, recipient,
 * send count and last use date. Every value is copied in the constructor, so the row is a snapshot
 * of the detail it was built from.
 */
using System;
using GalroVik.RUI.VueModele;
using MyKernel.BI.BI.Classe;

namespace MyData.RUI.VueModele
{
	public class ImpactEtDependanceDetailDiffusionVM : VueModeleBase
	{
		// Attributes
		private readonly string diffusionNom;
		private readonly string expediteurNom;
		private readonly string destinataireNom;
		private readonly int nombreExpedition;
		private readonly DateTime dateDerniereUtilisation ;
		
		// Constructeur
		public ImpactEtDependanceDetailDiffusionVM(ImpactEtDependanceDetailDiffusion detail)
		{
			diffusionNom = detail.DiffusionNom;
			// Only display names are kept for both users, and both must be set on the detail.
			expediteurNom = detail.UtilisateurExpediteur.NomPourAffichage;
			destinataireNom = detail.UtilisateurDestinataire.NomPourAffichage;
			nombreExpedition = detail.NombreExpedition;
			dateDerniereUtilisation = detail.DateDerniereUtilisation;
		}

		
		/// <summary>
		/// Propriétés
		/// </summary>
		/// 
		public string DiffusionNom => diffusionNom;
		public string ExpediteurNom => expediteurNom;
		public string DestinataireNom => destinataireNom;
		public int NombreExpedition => nombreExpedition;
		public DateTime DateDerniereUtilisation => dateDerniereUtilisation;
	}
}
