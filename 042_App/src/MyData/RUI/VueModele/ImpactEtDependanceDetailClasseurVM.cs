/*
 * Read-only display row for one workbook that depends on an item: workbook name, full path, user,
 * use count and last use date. The values are copied once in the constructor, so later changes to
 * the source detail do not show up here.
 */
using System;
using GalroVik.RUI.VueModele;
using MyKernel.BI.BI.Classe;

namespace MyData.RUI.VueModele
{
	public class ImpactEtDependanceDetailClasseurVM : VueModeleBase
	{
		// Attributes
		private readonly string classeurNom;
		private readonly string classeurToolTip;
		private readonly string utilisateurNom;
		private readonly int nombreUtilisation;
		private readonly DateTime dateDerniereUtilisation ;
		
		// Constructeur
		public ImpactEtDependanceDetailClasseurVM(ImpactEtDependanceDetailClasseur detail)
		{
			classeurNom = detail.ClasseurNom;
			// The full path of the workbook is kept as the tooltip, while the name alone is
			// displayed.
			classeurToolTip = detail.ClasseurCheminComplet;
			// Only the user's display name is kept; the detail needs a non-null user here.
			utilisateurNom = detail.Utilisateur.NomPourAffichage;
			nombreUtilisation = detail.NombreUtilisation;
			dateDerniereUtilisation = detail.DateDerniereUtilisation;
		}

		
		/// <summary>
		/// Propriétés
		/// </summary>
		/// 
		public string ClasseurNom => classeurNom;
		public string ClasseurToolTip => classeurToolTip;
		public string UtilisateurNom => utilisateurNom;
		public int NombreUtilisation => nombreUtilisation;
		public DateTime DateDerniereUtilisation => dateDerniereUtilisation;
	}
}
