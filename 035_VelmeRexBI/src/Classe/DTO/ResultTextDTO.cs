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
	/// Class <u>ResultTextDTO</u> :<br />
	/// Définit un résultat d'un analyseArrivée ou d'une tâche
	/// </summary>
	[DataContract]
	[ClasseAutomatized(Cle = "ResultText")]
	public sealed class ResultTextDTO : ICopyable, IEnregistrable
	{
		#region Fields

		/// <summary>
		/// RequestId du résultat
		/// </summary>
		private string requestId;

		/// <summary>
		/// Titre du résultat
		/// </summary>
		private string titre;

		/// <summary>
		/// Contenu du résultat
		/// </summary>
		private string contenu;
		#endregion

		#region DataMember

		/// <summary>
		/// RequestId du résultat
		/// </summary>
		[DataMember(Name = "requestId")]
		[ProprieteAutomatized(Cle = "requestId", ValeurParDefaut = "")]
		public string RequestId
		{
			get { return requestId; }
			private set { requestId = value; }
		}

		/// <summary>
		/// Titre du résultat
		/// </summary>
		[DataMember(Name = "title")]
		[ProprieteAutomatized(Cle = "title", ValeurParDefaut = "")]
		public string Titre
		{
			get { return titre; }
			private set { titre = value; }
		}

		/// <summary>
		/// Contenu du résultat
		/// </summary>
		[DataMember(Name = "html")]
		[ProprieteAutomatized(Cle = "html", ValeurParDefaut = "")]
		public string Contenu
		{
			get { return contenu; }
			private set { contenu = value; }
		}
		#endregion Properties

		#region Constructeurs

		/// <summary>
		/// Constructeur d'une nouvelle instance <see cref="ResultTextDTO"/>
		/// </summary>
		public ResultTextDTO()
		{ 
			// Sets all three strings to empty so none is null after construction.
			Initialiser();
		}

		/// <summary>
		/// Constructeur d'une nouvelle instance <see cref="ResultTextDTO" />
		/// </summary>
		/// <param name="titre">Titre du résultat</param>
		/// <param name="contenu">Contenu du résultat</param>
		/// <param name="requestId">RequestId du résultat</param>
		public ResultTextDTO(string titre, string contenu, string requestId)
		{
			// Values are stored as given; a null passed here stays null.
			RequestId = requestId;
			Titre = titre;
			Contenu = contenu;
		}
		#endregion Constructeurs

		#region Methodes Interface

		/// <summary> Méthode CreerInstance </summary>
		public ICopyable CreerInstance()
		{
			return new ResultTextDTO();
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
			// Resets all strings so absent keys give empty strings, not earlier content.
			Initialiser();
			RetourAvecListErreur retour = new RetourAvecListErreur();

			RequestId = groupe.GetProprieteAndRemove(TranslateKey.ResultId.ToString(), null, string.Empty);
			Titre = groupe.GetProprieteAndRemove(TranslateKey.Titre.ToString(), null, string.Empty);
			// Contenu is saved and read under its own key, separate from the title.
			Contenu = groupe.GetProprieteAndRemove(TranslateKey.Html.ToString(), null, string.Empty);

			return retour;
		}

		/// <summary>
		/// Permet d'enregistrer l'objet dans un groupe de données
		/// </summary>
		/// <param name="groupe"><see cref="GroupePersistantDico"/></param>
		/// <param name="args">Paramètre de persistance</param>
		public void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
		{
			// Keys match those read in Charger so id, title and text reload as saved.
			groupe.AjouterValeur(RequestId, TranslateKey.ResultId.ToString(), string.Empty);
			groupe.AjouterValeur(Titre, TranslateKey.Titre.ToString(), string.Empty);
			groupe.AjouterValeur(Contenu, TranslateKey.Html.ToString(), string.Empty);
		}

		/// <summary>
		/// Copie l'élément donné dans l'instance courante
		/// </summary>
		/// <param name="elementACopier">L'élément à copier</param>
		/// <param name="copyArgs">Paramètre de copie</param>
		public void Copy(ICopyable elementACopier, CopyArgs copyArgs)
		{
			// Any type other than ResultTextDTO is refused with an exception.
			ResultTextDTO resultACopier = elementACopier as ResultTextDTO;
			if (resultACopier is null)
			{
				throw new InterneException(TranslateKey.ErreurCopieTypeDifferent.AddString(elementACopier.GetType()).AddString(TranslateKey.En.AddString(GetType())));
			}
			RequestId = resultACopier.RequestId;
			Titre = resultACopier.Titre;
			Contenu = resultACopier.Contenu;
		}
		#endregion Methodes Interface

		/// <summary>
		/// Méthode d'initialisation
		/// </summary>
		private void Initialiser()
		{
			RequestId = string.Empty;
			Titre = string.Empty;
			Contenu = string.Empty;
		}

		/// <summary>
		/// Clé de l'objet
		/// </summary>
		public string Cle { get; } = nameof(ResultTextDTO);

	}
}
