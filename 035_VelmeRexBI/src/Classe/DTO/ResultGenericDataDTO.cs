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
	/// Class <u>ResultGenericDataDTO</u> :<br />
	/// Définit un résultat d'une tâche des données d'un résultat
	/// </summary>
	[DataContract]
	[ClasseAutomatized(Cle = "ResultGenericData")]
	public sealed class ResultGenericDataDTO : ICopyable, IEnregistrable
	{
		#region DataMember

		/// <summary>
		/// Retourne la liste des champs
		/// </summary>
		[DataMember(Name = "fields")]
		[ProprieteAutomatized(Cle = "fields", ValeurParDefaut = "$_ => new ResultEngineChampDTO()$", TypeDeCopie = EnumCasDeCopie.ListeDObjet)]
		public List<ResultEngineChampDTO> Champs
		{
			get { return champs; }
			private set { champs = value; }
		}

		/// <summary>
		/// Retourne une liste de valeur en fonction des champ
		/// </summary>
		[DataMember(Name = "values")]
		[ProprieteAutomatized(Cle = "values", ValeurParDefaut = "$_ => new RecordDTO()$", TypeDeCopie = EnumCasDeCopie.ListeDObjet)]
		public List<RecordDTO> Valeurs
		{
			get { return valeurs; }
			private set { valeurs = value; }
		}

		private List<ResultEngineChampDTO> champs;

		private List<RecordDTO> valeurs;
		#endregion Properties

		#region Constructeurs

		/// <summary>
		/// Constructeur d'une nouvelle instance <see cref="ResultGenericDataDTO"/>
		/// </summary>
		public ResultGenericDataDTO()
		{ 
			// Leaves both lists empty and never null for Charger and Copy.
			Initialiser();
		}

		/// <summary>
		/// Constructeur d'une nouvelle instance <see cref="ResultGenericDataDTO" />
		/// </summary>
		/// <param name="champs">Liste des colonnes de la tâche</param>
		/// <param name="valeurs">Liste des valeurs en fonction des colonnes</param>
		public ResultGenericDataDTO(List<ResultEngineChampDTO> champs, List<RecordDTO> valeurs)
		{
			// Both lists are kept by reference and may be null when a caller passes null.
			Champs = champs;
			Valeurs = valeurs;
		}
		#endregion Constructeurs

		#region Methodes Interface

		/// <summary> Méthode CreerInstance </summary>
		public ICopyable CreerInstance()
		{
			return new ResultGenericDataDTO();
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
			// Resetting to empty lists means keys absent from the group give empty lists, not
			// leftovers from a previous load.
			Initialiser();
			RetourAvecListErreur retour = new RetourAvecListErreur();
			// Champs and Valeurs use their own keys; Enregistrer must write the same two keys for
			// a saved item to reload.
			retour.AddRange(groupe.GetListAndRemove(Champs, isChargerDepuisGray, args, TranslateKey.VarFields.ToString(), null, x => new ResultEngineChampDTO()));
			retour.AddRange(groupe.GetListAndRemove(Valeurs, isChargerDepuisGray, args, TranslateKey.Values.ToString(), null, x => new RecordDTO()));
			return retour;
		}

		/// <summary>
		/// Permet d'enregistrer l'objet dans un groupe de données
		/// </summary>
		/// <param name="groupe"><see cref="GroupePersistantDico"/></param>
		/// <param name="args">Paramètre de persistance</param>
		public void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
		{
			// Write order mirrors the load order, fields before values.
			groupe.AjouterFromList(args, Champs, TranslateKey.VarFields.ToString());
			groupe.AjouterFromList(args, Valeurs, TranslateKey.Values.ToString());
		}

		/// <summary>
		/// Copie l'élément donné dans l'instance courante
		/// </summary>
		/// <param name="elementACopier">L'élément à copier</param>
		/// <param name="copyArgs">Paramètre de copie</param>
		public void Copy(ICopyable elementACopier, CopyArgs copyArgs)
		{
			// Any other ICopyable type is refused with an exception, so a copy only happens
			// between objects of this exact type.
			ResultGenericDataDTO resultACopier = elementACopier as ResultGenericDataDTO;
			if (resultACopier is null)
			{
				throw new InterneException(TranslateKey.ErreurCopieTypeDifferent.AddString(elementACopier.GetType()).AddString(TranslateKey.En.AddString(GetType())));
			}
			// Fields and records are copied item by item into this instance's lists, keeping the
			// two objects independent.
			Cloneur.CopyList(Champs, resultACopier.Champs, copyArgs);
			Cloneur.CopyList(Valeurs, resultACopier.Valeurs, copyArgs);
		}
		#endregion Methodes Interface

		/// <summary>
		/// Méthode d'initialisation
		/// </summary>
		private void Initialiser()
		{
			Champs = new List<ResultEngineChampDTO>();
			Valeurs = new List<RecordDTO>();
		}

		/// <summary>
		/// Clé de l'objet
		/// </summary>
		public string Cle { get; } = nameof(ResultGenericDataDTO);

	}
}
