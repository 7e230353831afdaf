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
	/// Class <u>ResultGenericDTO</u> :<br />
	/// Définit un résultat d'un analyseArrivée ou d'une tâche
	/// </summary>
	[DataContract]
	[ClasseAutomatized(Cle = "ResultGeneric")]
	public sealed class ResultGenericDTO : ICopyable, IEnregistrable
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
		/// Retourne les données du résultat
		/// </summary>
		[DataMember(Name = "datas")]
		[ProprieteAutomatized(Cle = "datas", ValeurParDefaut = "$_ => new ResultGenericDataDTO()$", TypeDeCopie = EnumCasDeCopie.ListeDObjet)]
		public List<ResultGenericDataDTO> Donnees
		{
			get { return donnees; }
			private set { donnees = value; }
		}

		private List<ResultGenericDataDTO> donnees;
		#endregion Properties

		#region Constructeurs

		/// <summary>
		/// Constructeur d'une nouvelle instance <see cref="ResultGenericDTO"/>
		/// </summary>
		public ResultGenericDTO()
		{ 
			// The parameterless path guarantees non-null strings and an empty list, which Charger
			// and Copy rely on before filling them.
			Initialiser();
		}

		/// <summary>
		/// Constructeur d'une nouvelle instance <see cref="ResultGenericDTO" />
		/// </summary>
		/// <param name="donnees">Liste des données à afficher dans le résultat</param>
		/// <param name="titre">Titre du résultat</param>
		/// <param name="requestId">RequestId du résultat</param>
		public ResultGenericDTO(List<ResultGenericDataDTO> donnees, string titre, string requestId)
		{
			// The list is stored as given, not copied, so a null here reaches Enregistrer and Copy
			// unchanged; callers keep shared ownership of it.
			Donnees = donnees;
			Titre = titre;
			RequestId = requestId;
		}
		#endregion Constructeurs

		#region Methodes Interface

		/// <summary> Méthode CreerInstance </summary>
		public ICopyable CreerInstance()
		{
			// Gives the copy machinery a blank instance that Copy then fills, so a deep copy
			// starts from empty values rather than from the source.
			return new ResultGenericDTO();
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
			// Resetting first means a group missing a key leaves the default value instead of data
			// from an earlier load.
			Initialiser();
			RetourAvecListErreur retour = new RetourAvecListErreur();

			// Each read removes its key from the group, so loading the same group twice finds
			// nothing on the second pass and yields defaults.
			RequestId = groupe.GetProprieteAndRemove(TranslateKey.ResultId.ToString(), null, string.Empty);
			Titre = groupe.GetProprieteAndRemove(TranslateKey.Titre.ToString(), null, string.Empty);
			// Errors from the list load are collected rather than thrown, so a partly readable
			// group still returns what it could load.
			retour.AddRange(groupe.GetListAndRemove(Donnees, isChargerDepuisGray, args, TranslateKey.ResultDatas.ToString(), null, x => new ResultGenericDataDTO()));

			return retour;
		}

		/// <summary>
		/// Permet d'enregistrer l'objet dans un groupe de données
		/// </summary>
		/// <param name="groupe"><see cref="GroupePersistantDico"/></param>
		/// <param name="args">Paramètre de persistance</param>
		public void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
		{
			// The keys written here must match those read in Charger; renaming one makes saved
			// results reload with defaults.
			groupe.AjouterValeur(RequestId, TranslateKey.ResultId.ToString(), string.Empty);
			groupe.AjouterValeur(Titre, TranslateKey.Titre.ToString(), string.Empty);
			groupe.AjouterFromList(args, Donnees, TranslateKey.ResultDatas.ToString());
		}

		/// <summary>
		/// Copie l'élément donné dans l'instance courante
		/// </summary>
		/// <param name="elementACopier">L'élément à copier</param>
		/// <param name="copyArgs">Paramètre de copie</param>
		public void Copy(ICopyable elementACopier, CopyArgs copyArgs)
		{
			// A wrong type or null source fails the cast and throws below; a null source would
			// throw on GetType in the message itself.
			ResultGenericDTO resultACopier = elementACopier as ResultGenericDTO;
			if (resultACopier is null)
			{
				throw new InterneException(TranslateKey.ErreurCopieTypeDifferent.AddString(elementACopier.GetType()).AddString(TranslateKey.En.AddString(GetType())));
			}
			RequestId = resultACopier.RequestId;
			Titre = resultACopier.Titre;
			// Items are copied into this instance's own list, so the copy does not share the
			// source's list object.
			Cloneur.CopyList(Donnees, resultACopier.Donnees, copyArgs);
		}
		#endregion Methodes Interface

		/// <summary>
		/// Méthode d'initialisation
		/// </summary>
		private void Initialiser()
		{
			RequestId = string.Empty;
			Titre = string.Empty;
			Donnees = new List<ResultGenericDataDTO>();
		}

		/// <summary>
		/// Clé de l'objet
		/// </summary>
		public string Cle { get; } = nameof(ResultGenericDTO);

	}
}
