using MyCore.FW.Classe;
using MyException.FW.Classe;
using GalroVik.Translate.BI.Resource;
using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Interface;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using System.Runtime.Serialization;

namespace VelmeRex.BI.Classe.DTO
{
	/// <summary>
	/// Class <u>ResultNotFoundDTO</u> :<br />
	/// Définit un résultat indiquant ce qui n'a pas été trouvé
	/// </summary>
	[DataContract]
	[ClasseAutomatized(Cle = "ResultNotFound")]
	public sealed class ResultNotFoundDTO : ICopyable, IEnregistrable
	{
		#region Fields

		/// <summary>
		/// Bool pour savoir si le calcul n'a pas été trouvé
		/// </summary>
		private bool isCalculIdNotFound;
		/// <summary>
		/// Bool pour savoir si le rapport n'a pas été trouvé
		/// </summary>
		private bool isReportIdNotFound;
		#endregion

		#region DataMember

		/// <summary>
		/// Bool pour savoir si le calcul n'a pas été trouvé
		/// </summary>
		[DataMember(Name = "calculIdNotFound")]
		[ProprieteAutomatized(Cle = "calculIdNotFound", ValeurParDefaut = false)]
		public bool IsCalculIdNotFound
		{
			get { return isCalculIdNotFound; }
			private set { isCalculIdNotFound = value; }
		}

		/// <summary>
		/// Bool pour savoir si le rapport n'a pas été trouvé
		/// </summary>
		[DataMember(Name = "reportIdNotFound")]
		[ProprieteAutomatized(Cle = "reportIdNotFound", ValeurParDefaut = false)]
		public bool IsReportIdNotFound
		{
			get { return isReportIdNotFound; }
			private set { isReportIdNotFound = value; }
		}
		#endregion Properties

		#region Constructeurs

		/// <summary>
		/// Constructeur d'une nouvelle instance <see cref="ResultNotFoundDTO"/>
		/// </summary>
		public ResultNotFoundDTO()
		{ 
			// Both flags start false, meaning nothing was reported as not found.
			Initialiser();
		}

		/// <summary>
		/// Constructeur d'une nouvelle instance <see cref="ResultNotFoundDTO" />
		/// </summary>
		/// <param name="isCalculIdNotFound">Bool pour savoir si le calcul n'a pas été trouvé</param>
		/// <param name="isReportIdNotFound">Bool pour savoir si le rapport n'a pas été trouvé</param>
		public ResultNotFoundDTO(bool isCalculIdNotFound, bool isReportIdNotFound)
		{
			// Each flag is independent; both may be true at once.
			IsCalculIdNotFound = isCalculIdNotFound;
			IsReportIdNotFound = isReportIdNotFound;
		}
		#endregion Constructeurs

		#region Methodes Interface

		/// <summary> Méthode CreerInstance </summary>
		public ICopyable CreerInstance()
		{
			return new ResultNotFoundDTO();
		}

		/// <summary>
		/// Permet de charger l'object depuis un groupe persistant
		/// </summary>
		/// <param name="groupe">Groupe de données</param>
		/// <param name="args">Paramètre de chargement</param>
		/// <param name="isChargerDepuisGray">permet de changer la variable hors du groupe</param>
		/// <returns>Retoure un résultat s'il y à eu une erreur lors de la persistance</returns>
		public RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
		{
			// Resetting to false means a missing key reads as found.
			Initialiser();
			RetourAvecListErreur retour = new RetourAvecListErreur();

			// A key absent from the group gives false through the default passed here.
			IsCalculIdNotFound = groupe.GetProprieteAndRemove(TranslateKey.IsCalculIdNotFound.ToString(), null, false);
			IsReportIdNotFound = groupe.GetProprieteAndRemove(TranslateKey.IsReportIdNotFound.ToString(), null, false);

			return retour;
		}

		/// <summary>
		/// Permet d'enregistrer l'objet dans un groupe de données
		/// </summary>
		/// <param name="groupe"><see cref="GroupePersistantDico"/></param>
		/// <param name="args">Paramètre de persistance</param>
		public void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
		{
			// The keys must match those read in Charger for the flags to survive a save and
			// reload.
			groupe.AjouterValeur(IsCalculIdNotFound, TranslateKey.IsCalculIdNotFound.ToString(), false);
			groupe.AjouterValeur(IsReportIdNotFound, TranslateKey.IsReportIdNotFound.ToString(), false);
		}

		/// <summary>
		/// Copie l'élément donné dans l'instance courante
		/// </summary>
		/// <param name="elementACopier">L'élément à copier</param>
		/// <param name="copyArgs">Paramètre de copie</param>
		public void Copy(ICopyable elementACopier, CopyArgs copyArgs)
		{
			// Copying is allowed only from another ResultNotFoundDTO; any other type throws.
			ResultNotFoundDTO resultACopier = elementACopier as ResultNotFoundDTO;
			if (resultACopier is null)
			{
				throw new InterneException(TranslateKey.ErreurCopieTypeDifferent.AddString(elementACopier.GetType()).AddString(TranslateKey.En.AddString(GetType())));
			}
			// The flags are plain values, so copying them leaves nothing shared.
			IsCalculIdNotFound = resultACopier.IsCalculIdNotFound;
			IsReportIdNotFound = resultACopier.IsReportIdNotFound;
		}
		#endregion Methodes Interface

		/// <summary>
		/// Méthode d'initialisation
		/// </summary>
		private void Initialiser()
		{
			IsCalculIdNotFound = false;
			IsReportIdNotFound = false;
		}

		/// <summary>
		/// Clé de l'objet
		/// </summary>
		public string Cle { get; } = nameof(ResultNotFoundDTO);

	}
}
