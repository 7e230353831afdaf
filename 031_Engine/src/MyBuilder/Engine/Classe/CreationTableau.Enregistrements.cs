using System.Collections.Generic;
using System.Linq;
using MyBuilder.BI.BI.Classe;
using MyBuilder.BI.BI.Classe.EnteteTableau;
using MyBuilder.BI.Metier;
using MyBuilder.BI.Metier.Assistant;
using MyBuilder.BI.Metier.Compte;
using MyBuilder.BI.Metier.Croisement;
using MyBuilder.BI.Metier.CroisementTableau;
using MyBuilder.BI.Metier.Element;
using MyBuilder.BI.Metier.Formule;
using MyBuilder.BI.Metier.Indicateur;
using MyBuilder.BI.Metier.Projet;
using MyBuilder.BI.Metier.Rapport;
using MyBuilder.BI.Metier.RapportDict;
using MyBuilder.BI.Metier.Rubrique;
using MyBuilder.BI.Metier.Syntaxe;
using MyBuilder.Engine.Interface;
using MyBuilder.Engine.Moteur;
using MyKernel.Engine.Moteur.Helper;
using MyKernel.BI.Engine.Interface.SourceReport;
using MyKernel.BI.Engine.Interface.Rapport;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Classe.Interface;
using MyKernel.BI.Classe;
using MyKernel.BI.Execution.Classe;
using MyKernel.BI.Execution.Distribution;
using MyKernel.BI.Execution.Distribution.Interface;
using MyKernel.BI.Execution.Enumeration;
using MyKernel.BI.Execution.Formule;
using MyKernel.BI.Execution.Processus.Alerte;
using MyKernel.BI.Execution.Processus.Alerte.Classe;
using MyKernel.Engine.Moteur.Analyse;
using MyKernel.Engine.Moteur.AnalyseRequete;
using MyKernel.Engine.Moteur.Classe;
using MyKernel.BI.Moteur.Classe;
using MyKernel.Engine.Moteur.Contexte;
using MyKernel.Engine.Moteur;
using GalroVik.FW.Biblio;
using GalroVik.FW;
using MyTableur.FW.FW.Classe;
using MyTableur.FW.FW.MyEnum;
using GalroVik.FW.Biblio.Helper.RegressionLineaire.Biblio;
using MyKernel.BI.Execution.Table;
using MyKernel.BI.Execution.Processus;
using MyKernel.BI.MetaDonnee.Classe;
using MyKernel.BI.MetaDonnee.Enumeration;
using MyKernel.Engine.Metier.Moteur.Classe;
using GalroVik.FW.Struct;
using MyKernel.Engine.Helper;
using MyException.FW;
using MyKernel.BI.Classe.ClassAvecIdUpdatable;
using MyKernel.Engine.Metier.Interface;

namespace MyBuilder.Engine.Classe
{
	/// <summary>
	/// Classe de calcul du tableau
	/// </summary>
	public sealed partial class CreationTableau
	{
		/// <summary>
		/// Classe enregistrement zoom
		/// </summary>
		private sealed class EnregistrementZoom : IEnregistrementZoom
		{
			/// <summary>
			/// Contructeur
			/// </summary>
			/// <param name="enregistrement">Enregistrement</param>
			public EnregistrementZoom(Enregistrement enregistrement)
			{
				// Only wraps the record and does no copying, so changes to the record show through
				// the zoom entry.
				this.Enregistrement = enregistrement;
			}

			#region IReadOnlyEnregistrementZoom Membres

			/// <summary>
			/// Enregistrement
			/// </summary>
			public Enregistrement Enregistrement { get; }

			#endregion
		}

		/// <summary>
		/// Classe des enregistrements pour tous les totaux
		/// </summary>
		private sealed class TotalEnregistrements : ITotalEnregistrements
		{
			/// <summary>
			/// Constructeur
			/// </summary>
			/// <param name="isSparadrapProfondeurTableauCroisePrendTotal">Indique si on prend le total en cours</param>
			/// <param name="celluleTotale">Celulle total</param>
			/// <param name="valeurRupture">Valeur de rupture</param>
			/// <param name="degreRupture">Degr de rupture</param>
			public TotalEnregistrements(bool isSparadrapProfondeurTableauCroisePrendTotal, Cellule? celluleTotale, ValeurRupture valeurRupture, int degreRupture)
			{
				// All values are fixed at construction; the degree of rupture is stored as given,
				// with no range check.
				this.IsSparadrapProfondeurTableauCroisePrendTotal = isSparadrapProfondeurTableauCroisePrendTotal;
				this.CelluleTotale = celluleTotale;
				this.ValeurRupture = valeurRupture;
				this.DegreRupture = degreRupture;
			}

			#region Membres

			/// <summary>
			/// Indique si on prend le total en cours
			/// </summary>
			public bool IsSparadrapProfondeurTableauCroisePrendTotal { get; }
			/// <summary>
			/// Celulle total
			/// </summary>
			public Cellule? CelluleTotale { get; }
			/// <summary>
			/// Valeur de rupture
			/// </summary>
			public ValeurRupture ValeurRupture { get; }
			/// <summary>
			/// Degr de rupture
			/// </summary>
			public int DegreRupture { get; }

			/// <summary>
			/// Retourne tous les enregistrements
			/// </summary>
			/// <returns>Tous les enregistrements</returns>
			public IEnumerable<Enregistrement> GetTousLesEnregistrements()
			{
				// A null total cell means no total exists at this level; returning an empty
				// sequence lets callers enumerate without a null check.
				if (this.CelluleTotale is null)
				{
					return Enumerable.Empty<Enregistrement>();
				}

				// Returns the cell's own collection directly, so it reflects any later changes
				// made to the cell.
				return this.CelluleTotale.Enregistrements;
			}
			#endregion
		}

		/// <summary>
		/// Classe view total enregistrements
		/// </summary>
		private sealed class ViewTotalEnregistrements : ITotalEnregistrementsReadOnly
		{
			/// <summary>
			/// Constructeur
			/// </summary>
			/// <param name="isSparadrapProfondeurTableauCroisePrendTotal">Indique si on prend le total en cours</param>
			/// <param name="celluleTotale">Celulle total</param>
			/// <param name="valeurRupture">Valeur de rupture</param>
			/// <param name="degreRupture">Degr de rupture</param>
			public ViewTotalEnregistrements(bool isSparadrapProfondeurTableauCroisePrendTotal, CelluleReadOnly? celluleTotale, ValeurRupture valeurRupture, int degreRupture)
			{
				// Read-only counterpart of TotalEnregistrements over a CelluleReadOnly, with the
				// same null and degree rules.
				this.IsSparadrapProfondeurTableauCroisePrendTotal = isSparadrapProfondeurTableauCroisePrendTotal;
				this.CelluleTotale = celluleTotale;
				this.ValeurRupture = valeurRupture;
				this.DegreRupture = degreRupture;
			}

			#region Membres

			/// <summary>
			/// Indique si on prend le total en cours
			/// </summary>
			public bool IsSparadrapProfondeurTableauCroisePrendTotal { get; }
			/// <summary>
			/// Celulle total
			/// </summary>
			public CelluleReadOnly? CelluleTotale { get; }
			/// <summary>
			/// Valeur de rupture
			/// </summary>
			public ValeurRupture ValeurRupture { get; }
			/// <summary>
			/// Degr de rupture
			/// </summary>
			public int DegreRupture { get; }

			/// <summary>
			/// Retourne tous les enregistrements
			/// </summary>
			/// <returns>Tous les enregistrements</returns>
			public IEnumerable<Enregistrement> GetTousLesEnregistrements()
			{
				// Same empty-sequence rule as TotalEnregistrements when there is no total cell.
				if (this.CelluleTotale is null)
				{
					return Enumerable.Empty<Enregistrement>();
				}

				return this.CelluleTotale.Enregistrements;
			}
			#endregion
		}
	}
}
