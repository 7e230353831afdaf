/*
 * Tracks the outcome of the last ETL run: two run dates, a data-update timestamp, and counts of
 * added, modified and deleted lines. AffecterChangementNbrLigne records new counts and stamps the
 * update time. Enregistrer and Charger persist and restore only the three counts through a
 * GroupePersistantDico, using the same keys, while the dates stay in memory. Copy transfers state
 * into an instance, such as one made by CreerInstance.
 */
#region Using Directives

using System;

using MyCore.FW.Classe;

using MyException.FW.Classe;

using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Interface;

using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;

#endregion

namespace MyKernel.BI.BI.Classe
{
	/// <summary>
	/// Class which represents information about the last etl
	/// </summary>
	[ClasseAutomatized(Cle = "DetailsDernierETL")]
	public sealed class DetailsDernierETL : ICopyable, IEnregistrable
	{
		#region members

		/// <summary>
		/// The three dates are nullable and stay null until something sets them, because neither
		/// the constructor nor Charger assigns them.
		/// </summary>
		private DateTime? dateDernierETL;

		private DateTime? dateDernierETLOk;

		private DateTime? dateDernierMiseAJourDonnees;

		private int nbLigneAjouted;

		private int nbLigneModified;

		private int nbLigneSupprimed;

		#endregion

		#region properties

		#region dateDernierETL

		/// <summary>
		/// Date where ETL was done
		/// </summary>
		[ProprieteAutomatized(
			Cle = "DateLastETL",
			IsPersistant = false,
			IsInitialiser = false)]
		public DateTime? DateDernierETL
		{
			get => dateDernierETL;
			set => dateDernierETL = value;
		}

		#endregion

		#region dateDernierETLOk

		/// <summary>
		/// Date where ETL was done correctly
		/// </summary>
		[ProprieteAutomatized(
			Cle = "DateLastETLOK",
			IsPersistant = false,
			IsInitialiser = false)]
		public DateTime? DateDernierETLOk
		{
			get => dateDernierETLOk;
			// This internal setter and the ones below let only code in this assembly change these
			// values; DateDernierETL alone has a public setter.
			internal set => dateDernierETLOk = value;
		}

		#endregion

		#region dateDernierMiseAJourDonnees

		/// <summary>
		/// Date where data was update
		/// </summary>
		[ProprieteAutomatized(
			Cle = "DateLastETLUpdate",
			IsPersistant = false,
			IsInitialiser = false)]
		public DateTime? DateDernierMiseAJourDonnees
		{
			get => dateDernierMiseAJourDonnees;
			internal set => dateDernierMiseAJourDonnees = value;
		}

		#endregion

		#region nbLigneAjouted

		/// <summary>
		/// Nb of line added during last ETL
		/// </summary>
		[ProprieteAutomatized(
			Cle = "NombrebLigneAjouted",
			IsPersistant = true,
			ValeurParDefaut = 0,
			IsInitialiser = true)]
		public int NbLigneAjouted
		{
			get => nbLigneAjouted;
			internal set => nbLigneAjouted = value;
		}

		#endregion

		#region nbLigneModified

		/// <summary>
		/// Nb of line modified during last ETL
		/// </summary>
		[ProprieteAutomatized(
			Cle = "NombreLigneModified",
			IsPersistant = true,
			ValeurParDefaut = 0,
			IsInitialiser = true)]
		public int NbLigneModified
		{
			get => nbLigneModified;
			internal set => nbLigneModified = value;
		}

		#endregion

		#region nbLigneSupprimed

		/// <summary>
		/// Nb of line supprimed during last ETL
		/// </summary>
		[ProprieteAutomatized(
			Cle = "NombreLigneSupprimed",
			IsPersistant = true,
			ValeurParDefaut = 0,
			IsInitialiser = true)]
		public int NbLigneSupprimed
		{
			get => nbLigneSupprimed;
			internal set => nbLigneSupprimed = value;
		}

		#endregion

		#region Interface IEnregistrable

		/// <summary>
		/// Cle de la classe
		/// </summary>
		public string Cle => "DetailsDernierETL";

		#endregion Interface IEnregistrable

		#endregion Properties

		#region constructor

		/// <summary>
		/// Calls Initialiser so that a fresh instance starts with all three counts at 0.
		/// </summary>
		public DetailsDernierETL() => Initialiser();

		#endregion

		/// <summary>
		/// Affecter les nbr ajouted modified supprimed
		/// </summary>
		public void AffecterChangementNbrLigne(int ajouted, int modified, int supprimed)
		{
			// Example: AffecterChangementNbrLigne(5, 2, 0) sets the counts to 5, 2 and 0 and sets
			// DateDernierMiseAJourDonnees to the local time of the call. The values are stored
			// without any range check.
			NbLigneAjouted = ajouted;
			NbLigneModified = modified;
			NbLigneSupprimed = supprimed;
			DateDernierMiseAJourDonnees = DateTime.Now;
		}

		#region Interface

		#region Interface ICopyable

		/// <summary>
		/// Méthode permettant de créer une nouvelle instance du type
		/// </summary>
		/// <returns></returns>
		public ICopyable CreerInstance() => new DetailsDernierETL();

		#endregion Interface ICopyable

		#region Interface IEnregistrable

		public RetourAvecListErreur Charger(
			GroupePersistantDico groupe,
			EnumEnregistrerArgs args,
			bool isChargerDepuisGray)
		{
			// Initialiser runs first, then each count is overwritten by the value read under the
			// key that Enregistrer writes, so a save followed by a load restores the three counts.
			// Nothing is added to retour here, and args and isChargerDepuisGray do not affect the
			// result.
			Initialiser();
			var retour = new RetourAvecListErreur();

			NbLigneAjouted =
				groupe.GetProprieteAndRemove<int>("NombreLigneAjouted");
			NbLigneModified =
				groupe.GetProprieteAndRemove<int>("NombreLigneModified");
			NbLigneSupprimed =
				groupe.GetProprieteAndRemove<int>("NombreLigneSupprimed");

			return retour;
		}

		public void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
		{
			// Only the counts are written, each with 0 as the third argument, the same value that
			// Initialiser and ValeurParDefaut use; the three dates are not persisted.
			groupe.AjouterValeur(NbLigneAjouted, "NombreLigneAjouted", 0);
			groupe.AjouterValeur(NbLigneModified, "NombreLigneModified", 0);
			groupe.AjouterValeur(NbLigneSupprimed, "NombreLigneSupprimed", 0);
		}

		#endregion Interface IEnregistrable

		#region Interface ICopyable

		public void Copy(ICopyable elementACopier, CopyArgs copyArgs)
		{
			// Any argument that is not a DetailsDernierETL raises InterneException naming both
			// types. A null argument also fails this test, and then elementACopier.GetType()
			// throws NullReferenceException while the message is built.
			if (elementACopier is DetailsDernierETL == false)
			{
				throw new InterneException(
					$"La methode Copy a reçu un {elementACopier.GetType()} mais s'attendait à un argument de type {GetType()}");
			}

			var detailsDernierETL = (DetailsDernierETL) elementACopier;

			// Copies the two ETL dates and the three counts; DateDernierMiseAJourDonnees keeps the
			// value it already had on this instance.
			DateDernierETL = detailsDernierETL.DateDernierETL;
			DateDernierETLOk = detailsDernierETL.DateDernierETLOk;
			NbLigneAjouted = detailsDernierETL.NbLigneAjouted;
			NbLigneModified = detailsDernierETL.NbLigneModified;
			NbLigneSupprimed = detailsDernierETL.NbLigneSupprimed;
		}

		private void Initialiser()
		{
			NbLigneAjouted = 0;
			NbLigneModified = 0;
			NbLigneSupprimed = 0;
		}

		#endregion Interface ICopyable

		#endregion Interface
	}
}
