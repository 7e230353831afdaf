using MyCore.FW.Classe;
using MyException.FW.Classe;
using GalroVik.Translate.BI.Resource;
using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace VelmeRex.BI.Classe.DTO
{
	/// <summary>
	/// Class <u>ResultMapDTO</u> :<br />
	/// Définit le résultat d'un analyseArrivée de la vue carte
	/// </summary>
	[DataContract]
	[ClasseAutomatized(Cle = "ResultMap")]
	public sealed class ResultMapDTO : ICopyable, IEnregistrable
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
		/// Retourne les données du résultat
		/// </summary>
		[DataMember(Name = "datas")]
		[ProprieteAutomatized(Cle = "datas", ValeurParDefaut = "$_ => new ResultMapDataDTO()$", TypeDeCopie = EnumCasDeCopie.ListeDObjet)]
		public List<ResultMapDataDTO> Donnees
		{
			get { return donnees; }
			private set { donnees = value; }
		}

		private List<ResultMapDataDTO> donnees;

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
		#endregion Properties

		#region Constructeurs

		/// <summary>
		/// Constructeur d'une nouvelle instance <see cref="ResultMapDTO"/>
		/// </summary>
		public ResultMapDTO()
		{ 
			// Starts with empty strings and an empty list so loading and copying always have
			// targets.
			Initialiser();
		}

		/// <summary>
		/// Constructeur d'une nouvelle instance <see cref="ResultMapDTO" />
		/// </summary>
		/// <param name="donnees">Liste des données à afficher</param>
		/// <param name="titre">Titre du résultat</param>
		/// <param name="requestId">RequestId du résultat</param>
		public ResultMapDTO(List<ResultMapDataDTO> donnees, string titre, string requestId)
		{
			// The list is kept by reference; a null list stays null.
			Donnees = donnees;
			RequestId = requestId;
			Titre = titre;
		}
		#endregion Constructeurs

		#region Methodes Interface

		/// <summary> Méthode CreerInstance </summary>
		public ICopyable CreerInstance()
		{
			return new ResultMapDTO();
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
			Initialiser();
			RetourAvecListErreur retour = new RetourAvecListErreur();
			// Keys are read and removed in the order they were written: id, data list, then title.
			RequestId = groupe.GetProprieteAndRemove(TranslateKey.ResultId.ToString(), null, string.Empty);
			// List load errors are gathered in the result rather than stopping the load, so the
			// title is still read.
			retour.AddRange(groupe.GetListAndRemove(Donnees, isChargerDepuisGray, args, TranslateKey.ResultDatas.ToString(), null, x => new ResultMapDataDTO()));
			Titre = groupe.GetProprieteAndRemove(TranslateKey.Titre.ToString(), null, string.Empty);

			return retour;
		}

		/// <summary>
		/// Permet d'enregistrer l'objet dans un groupe de données
		/// </summary>
		/// <param name="groupe"><see cref="GroupePersistantDico"/></param>
		/// <param name="args">Paramètre de persistance</param>
		public void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
		{
			// Same keys as Charger; Titre is written last here, matching its position in the load.
			groupe.AjouterValeur(RequestId, TranslateKey.ResultId.ToString(), string.Empty);
			groupe.AjouterFromList(args, Donnees, TranslateKey.ResultDatas.ToString());
			groupe.AjouterValeur(Titre, TranslateKey.Titre.ToString(), string.Empty);
		}

		/// <summary>
		/// Copie l'élément donné dans l'instance courante
		/// </summary>
		/// <param name="elementACopier">L'élément à copier</param>
		/// <param name="copyArgs">Paramètre de copie</param>
		public void Copy(ICopyable elementACopier, CopyArgs copyArgs)
		{
			// Only another ResultMapDTO is accepted; anything else throws.
			ResultMapDTO resultACopier = elementACopier as ResultMapDTO;
			if (resultACopier is null)
			{
				throw new InterneException(TranslateKey.ErreurCopieTypeDifferent.AddString(elementACopier.GetType()).AddString(TranslateKey.En.AddString(GetType())));
			}
			RequestId = resultACopier.RequestId;
			// Data items are copied into this list so the copy owns its own items.
			Cloneur.CopyList(Donnees, resultACopier.Donnees, copyArgs);
			Titre = resultACopier.Titre;
		}
		#endregion Methodes Interface

		/// <summary>
		/// Méthode d'initialisation
		/// </summary>
		private void Initialiser()
		{
			// Resets every member so a reused instance carries nothing over.
			RequestId = string.Empty;
			Donnees = new List<ResultMapDataDTO>();
			Titre = string.Empty;
		}

		/// <summary>
		/// Clé de l'objet
		/// </summary>
		public string Cle { get; } = nameof(ResultMapDTO);

	}
}
