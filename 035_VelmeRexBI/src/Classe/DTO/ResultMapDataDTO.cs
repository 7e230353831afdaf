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
	/// Class <u>ResultMapDataDTO</u> :<br />
	/// Définit le résultat d'un analyseArrivée de la vue carte qui correspond au données du résultat
	/// </summary>
	[DataContract]
	[ClasseAutomatized(Cle = "ResultMapData", HasPreCharger = true, HasPostCopy = true)]
	public sealed class ResultMapDataDTO : ICopyable, IEnregistrable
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
		/// Retourne la liste des valeurs en fonction des champs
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

		/// <summary>
		/// Retourne le regroupemnt personalisé
		/// </summary>
		[DataMember(Name = "customGrouping")]
		[ProprieteAutomatized(Cle = "customGrouping", IsCopyable = false, TypeDeCopie = EnumCasDeCopie.TypeDObjet, ValeurParDefaut = null, ConditionCharger = "Regroupement is not null")]
		public ResultGenericDataDTO Regroupement
		{
			get { return regroupement; }
			private set { regroupement = value; }
		}

		private ResultGenericDataDTO regroupement;
		/// <summary>
		/// Builds a new grouping rather than sharing the source's; when the source has none, the
		/// current grouping is left as it is.
		/// </summary>
		private void CopyRegroupement(ResultMapDataDTO itemACopier, CopyArgs copyArgs)
		{
			if (itemACopier.Regroupement != null)
			{
				Regroupement = new ResultGenericDataDTO();
				Regroupement.Copy(itemACopier.Regroupement, copyArgs);
			}
		}
		#endregion Properties

		#region Constructeurs

		/// <summary>
		/// Constructeur d'une nouvelle instance <see cref="ResultMapDataDTO"/>
		/// </summary>
		public ResultMapDataDTO()
		{ 
			// Regroupement starts null; only the two lists are created.
			Initialiser();
		}

		/// <summary>
		/// Constructeur d'une nouvelle instance <see cref="ResultMapDataDTO" />
		/// </summary>
		/// <param name="champs">Liste des colonnes</param>
		/// <param name="valeurs">Liste des valeurs</param>
		/// <param name="regroupement">Regroupement précis</param>
		public ResultMapDataDTO(List<ResultEngineChampDTO> champs, List<RecordDTO> valeurs, ResultGenericDataDTO regroupement)
		{
			Champs = champs;
			Valeurs = valeurs;
			// The grouping is optional and kept by reference; null means no custom grouping.
			Regroupement = regroupement;
		}
		#endregion Constructeurs

		#region Methodes Interface

		/// <summary> Méthode CreerInstance </summary>
		public ICopyable CreerInstance()
		{
			return new ResultMapDataDTO();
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
			// Clears Regroupement to null so only a group that holds the grouping key brings one
			// back.
			Initialiser();
			RetourAvecListErreur retour = new RetourAvecListErreur();
			// PreCharger must run before the lists so Regroupement exists when its key is present;
			// it always reports success as shown.
			RetourAvecErreur retourPreChargerEnregistrable = PreCharger(groupe, args, isChargerDepuisGray);
			if (!retourPreChargerEnregistrable.IsOperationReussie) { retour.Add(retourPreChargerEnregistrable); return retour; }
			retour.AddRange(groupe.GetListAndRemove(Champs, isChargerDepuisGray, args, TranslateKey.VarFields.ToString(), null, x => new ResultEngineChampDTO()));
			retour.AddRange(groupe.GetListAndRemove(Valeurs, isChargerDepuisGray, args, TranslateKey.Values.ToString(), null, x => new RecordDTO()));
			// The grouping is loaded only when PreCharger found its key; otherwise it stays null.
			if (Regroupement != null) { groupe.ChargerIEnregistrable(isChargerDepuisGray, args, Regroupement, TranslateKey.Regroupement.ToString()); }
			return retour;
		}

		/// <summary>
		/// Permet d'enregistrer l'objet dans un groupe de données
		/// </summary>
		/// <param name="groupe"><see cref="GroupePersistantDico"/></param>
		/// <param name="args">Paramètre de persistance</param>
		public void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
		{
			groupe.AjouterFromList(args, Champs, TranslateKey.VarFields.ToString());
			groupe.AjouterFromList(args, Valeurs, TranslateKey.Values.ToString());
			// A null grouping is passed as is, and on reload the missing key keeps Regroupement
			// null.
			groupe.AjouterIEnregistrable(args, Regroupement, false, TranslateKey.Regroupement.ToString());
		}

		/// <summary>
		/// Copie l'élément donné dans l'instance courante
		/// </summary>
		/// <param name="elementACopier">L'élément à copier</param>
		/// <param name="copyArgs">Paramètre de copie</param>
		public void Copy(ICopyable elementACopier, CopyArgs copyArgs)
		{
			ResultMapDataDTO resultACopier = elementACopier as ResultMapDataDTO;
			if (resultACopier is null)
			{
				throw new InterneException(TranslateKey.ErreurCopieTypeDifferent.AddString(elementACopier.GetType()).AddString(TranslateKey.En.AddString(GetType())));
			}
			Cloneur.CopyList(Champs, resultACopier.Champs, copyArgs);
			Cloneur.CopyList(Valeurs, resultACopier.Valeurs, copyArgs);
			// Runs after the lists; it only replaces Regroupement when the source has one.
			CopyRegroupement(resultACopier, copyArgs);
		}
		#endregion Methodes Interface

		/// <summary>
		/// Méthode d'initialisation
		/// </summary>
		private void Initialiser()
		{
			Champs = new List<ResultEngineChampDTO>();
			Valeurs = new List<RecordDTO>();
			// Null, not an empty object, marks the absence of a custom grouping.
			Regroupement = null;
		}

		/// <summary>
		/// Clé de l'objet
		/// </summary>
		public string Cle { get; } = nameof(ResultMapDataDTO);

		/// <summary> Méthode PreCharger </summary> 
		private MyException.FW.Classe.RetourAvecErreur PreCharger(MyPersistance.FW.Persistance.Classe.GroupePersistantDico groupe, MyPersistance.FW.Persistance.Interface.EnumEnregistrerArgs args, bool isChargerDepuisGray)
		{ if (groupe.Contains(TranslateKey.Regroupement.ToString())) { Regroupement = new ResultGenericDataDTO(); } return MyException.FW.Classe.RetourAvecErreur.OperationReussie; }

	}
}
