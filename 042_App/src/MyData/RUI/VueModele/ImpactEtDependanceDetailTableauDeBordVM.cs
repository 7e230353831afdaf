/*
 * Read-only display row for one dashboard that depends on an item: its name, user, owners, refresh
 * count and last use date. All values are taken once from the detail in the constructor.
 */
using System;
using System.Linq;
using GalroVik.RUI.VueModele;
using MyKernel.BI.BI.Classe;

namespace MyData.RUI.VueModele
{
	public class ImpactEtDependanceDetailTableauDeBordVM : VueModeleBase
	{
		// Attributes
		private readonly string tableauDeBordNom;
		private readonly string utilisateurNom;
		private readonly string proprietairesNoms;
		private readonly int nombreDeRafraichissement;
		private readonly DateTime dateDerniereUtilisation ;
		
		// Constructeur
		public ImpactEtDependanceDetailTableauDeBordVM(ImpactEtDependanceDetailTableauDeBord detail)
		{
			tableauDeBordNom = detail.TableauDeBordNom;
			utilisateurNom = detail.Utilisateur.NomPourAffichage;
			// Owners are flattened into a single string joined by " - ", for example owners A and
			// B give "A - B", and no owners give an empty string.
			proprietairesNoms = detail.Proprietaires.Count == 0 ? string.Empty : string.Join(" - ", detail.Proprietaires.Select(x => x.NomPourAffichage));
			// The refresh count is copied as is; it is not recomputed.
			nombreDeRafraichissement = detail.NombreDeRafraichissement;
			dateDerniereUtilisation = detail.DateDerniereUtilisation;
		}

		
		/// <summary>
		/// Propriétés
		/// </summary>
		/// 
		public string TableauDeBordNom => tableauDeBordNom;
		public string UtilisateurNom => utilisateurNom;
		public string ProprietairesNoms => proprietairesNoms;
		public int NombreDeRafraichissement => nombreDeRafraichissement;
		public DateTime DateDerniereUtilisation => dateDerniereUtilisation;
	}
}
