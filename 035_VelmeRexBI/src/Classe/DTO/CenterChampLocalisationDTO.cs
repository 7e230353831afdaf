/*
 * Loads, saves and copies a statistics-center localisation field: a geolocation kind, a reference
 * country and an optional nested CenterChampDTO, each stored under its own key in a
 * GroupePersistantDico. Charger lets the base class read its own values first, then
 * LocalisationCACharger creates an empty nested field only when the group holds a "customLocation"
 * key, and only then is that nested field filled from the group. Enregistrer writes the same three
 * keys under the same names. Copy copies the two enums directly and hands the nested field to
 * LocalisationPostCopy, which builds a separate instance instead of sharing the source's.
 */
using System;
using System.Linq;
using MyCoreBI =  MyKernel.BI;
using MyFileData = MyFile.Data;
using MyExceptionFw =  MyException.FW;
using MyPersistanceFW =  MyPersistance.FW.Persistance;
using System.Runtime.Serialization;
using MyBuilderBI = MyBuilder.BI;
using MyCoreCore = MyCore.FW;
using MyCore.FW.Classe;
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("VelmeRex.BI.Test")]
namespace VelmeRex.BI.Classe.DTO
{
	/// <summary>
	/// DTO pour un champ localisation du centre de statistiques
	/// </summary>
	[DataContract]
	[MyCoreBI.Attribut.ClasseAutomatizedAttribute(Cle = "CenterChampLocalisation", HasPostCopy = true, HasPreCharger=true)]
	public sealed class CenterChampLocalisationDTO : CenterChampDTO, MyCoreBI.BI.Interface.ICopyable
	{
		#region Constructeur
		/// <summary>
		/// Constructeur par défaut
		/// </summary>
		public CenterChampLocalisationDTO()
			: base()
		{
			// Runs Initialiser so a new instance starts with the default geolocation kind, France
			// as country and no nested reference field.
			Initialiser();
		}
		#endregion

		#region Propriétés
		/// <summary>
		/// Récupère ou définit le type de localisation
		/// </summary>
		[DataMember(Name ="locationType")]
		[MyCoreBI.Attribut.ProprieteAutomatizedAttribute(Cle= "locationType", ValeurParDefaut = default(MyCoreBI.BI.MyEnum.EnumGeolocalisation))]
		public MyCoreBI.BI.MyEnum.EnumGeolocalisation ReferentielLocalisation { get; set; }
		/// <summary>
		/// Récupère ou définit le pays de référence
		/// </summary>
		[DataMember(Name ="countryLocation")]
		[MyCoreBI.Attribut.ProprieteAutomatizedAttribute(Cle ="countryLocation", ValeurParDefaut=MyCoreBI.BI.MyEnum.EnumPays.FR)]
		public MyCoreBI.BI.MyEnum.EnumPays PaysReferenceLocalisation { get; set; }
		/// <summary>
		/// Récupère ou définit le champ de référence
		/// </summary>
		[DataMember(Name ="customLocation")]
		[MyCoreBI.Attribut.ProprieteAutomatizedAttribute(Cle = "customLocation", 
			IsCopyable = false, 
			TypeDeCopie = MyCoreBI.Attribut.EnumCasDeCopie.TypeDObjet, 
			ValeurParDefaut = null, 
			ConditionCharger = "ChampReferenceLocalisation is not null")]
		public CenterChampDTO ChampReferenceLocalisation { get; set; }
		#endregion
		#region Propriétés héritées

		/// <summary>
		/// Valeur attendue par le DTO en valeur dans le dictionnaire.
		/// </summary>
		public override string Cle => "CenterChampLocalisation";
		#endregion

		#region Méthodes redéfinies
		/// <summary>
		/// Crée une instance de CenterChampLocalisationDTO avec les valeurs par défaut
		/// </summary>
		/// <returns>La nouvelle instance</returns>
		public override MyCoreBI.BI.Interface.ICopyable CreerInstance()
		{
			// The copy framework calls this to get a blank instance of the same concrete type
			// before copying into it.
			return new CenterChampLocalisationDTO();
		}
		/// <summary>
		/// Charger
		/// </summary>
		/// <param name="groupe"></param>
		/// <param name="args"></param>
		/// <param name="isChargerDepuisGray"></param>
		/// <returns></returns>
		public override MyExceptionFw.Classe.RetourAvecListErreur Charger(MyPersistanceFW.Classe.GroupePersistantDico groupe, MyPersistanceFW.Interface.EnumEnregistrerArgs args, bool isChargerDepuisGray)
		{
			var retour = new MyExceptionFw.Classe.RetourAvecListErreur();
			// Inherited values are read first; if that fails, the failure is returned as is and
			// none of this class's keys are read.
			var retourBase = base.Charger(groupe, args, isChargerDepuisGray);
			if (!retourBase.IsOperationReussie)
				return retourBase;

			// CACharger
			var CACharger = LocalisationCACharger(groupe, args, isChargerDepuisGray);
			// The pre-load step has to run before the reads below, because it decides whether
			// ChampReferenceLocalisation exists for the nested load to fill.
			if (!CACharger.IsOperationReussie)
			{
				retour.Add(CACharger);
				return retour;
			}

			// ReferentielLocalisation
			ReferentielLocalisation = groupe.GetProprieteAndRemove<MyCoreBI.BI.MyEnum.EnumGeolocalisation>("locationType");
			// PaysReferenceLocalisation
			PaysReferenceLocalisation = groupe.GetProprieteAndRemove<MyCoreBI.BI.MyEnum.EnumPays>("countryLocation");
			// ChampReferenceLocalisation
			if (ChampReferenceLocalisation != null)
				groupe.ChargerIEnregistrable(isChargerDepuisGray, args, ChampReferenceLocalisation, "customLocation");

			// ChampReferenceLocalisation stays null here when the group had no "customLocation"
			// key, so a caller must handle a missing reference field.
			return retour;
		}
		/// <summary>
		/// Enregistrer
		/// </summary>
		/// <param name="groupe"></param>
		/// <param name="args"></param>
		public override void Enregistrer(MyPersistanceFW.Classe.GroupePersistantDico groupe, MyPersistanceFW.Interface.EnumEnregistrerArgs args)
		{
			// Inherited values are written first; the three keys below must keep the names Charger
			// reads, or saved data will not load back.
			base.Enregistrer(groupe, args);

			// ReferentielLocalisation
			groupe.AjouterValeur<MyCoreBI.BI.MyEnum.EnumGeolocalisation>(ReferentielLocalisation, "locationType", default(MyCoreBI.BI.MyEnum.EnumGeolocalisation));
			// PaysReferenceLocalisation
			groupe.AjouterValeur<MyCoreBI.BI.MyEnum.EnumPays>(PaysReferenceLocalisation, "countryLocation", MyCoreBI.BI.MyEnum.EnumPays.FR);
			// ChampReferenceLocalisation
			groupe.AjouterIEnregistrable(args, ChampReferenceLocalisation, false, "customLocation");
		}
        /// <summary>
        /// PostCopy
        /// </summary>
        private void LocalisationPostCopy(CenterChampLocalisationDTO elementACopier, MyCoreBI.BI.Interface.CopyArgs copyArgs)
		{
			// When the source has no reference field, this instance keeps whatever reference field
			// it already had; the copy does not reset it to null.
			if (elementACopier.ChampReferenceLocalisation != null)
			{
				// A new object is built so source and target never share one nested instance; it
				// is always created as a plain CenterChampDTO.
				ChampReferenceLocalisation = new CenterChampDTO();
				ChampReferenceLocalisation.Copy(elementACopier.ChampReferenceLocalisation, copyArgs);
			}
		}
        /// <summary>
        /// CACharger
        /// </summary>
        private MyExceptionFw.Classe.RetourAvecErreur LocalisationCACharger(MyPersistanceFW.Classe.GroupePersistantDico groupe, MyPersistanceFW.Interface.EnumEnregistrerArgs args, bool isChargerDepuisGray)
		{
			// Only the key's presence is checked here; its content is read later by
			// ChargerIEnregistrable.
			if (groupe.Contains("customLocation"))
			{
				ChampReferenceLocalisation = new CenterChampDTO();
			}

			// As written, this step always reports success.
			return MyExceptionFw.Classe.RetourAvecErreur.OperationReussie;
		}

        /// <summary>
        /// Copy
        /// </summary>
        /// <param name="elementACopier"></param>
        /// <param name="copyArgs"></param>
        public override void Copy(MyCoreBI.BI.Interface.ICopyable elementACopier, MyCoreBI.BI.Interface.CopyArgs copyArgs)
		{
			// The base copy runs before the type check, so a source of the wrong type is partly
			// copied before the exception is thrown.
			base.Copy(elementACopier, copyArgs);
			var element = elementACopier as CenterChampLocalisationDTO;
			if (element == null)
				throw (new MyCore.FW.Classe.InterneException("L'élément à copier est de type " + elementACopier.GetType() + " au lieu de " + GetType()));

			ReferentielLocalisation = element.ReferentielLocalisation;
			PaysReferenceLocalisation = element.PaysReferenceLocalisation;
			// The nested field is copied last, through LocalisationPostCopy, and not by direct
			// assignment.
			LocalisationPostCopy(element, copyArgs);
		}
        /// <summary>
        /// Initialiser
        /// </summary>
        protected override void Initialiser()
        {
            base.Initialiser();

            ReferentielLocalisation = default(MyCoreBI.BI.MyEnum.EnumGeolocalisation);
            // France is the default here, in the attribute and in Enregistrer, so these three
            // places must change together.
            PaysReferenceLocalisation = MyCoreBI.BI.MyEnum.EnumPays.FR;
            // Null means there is no custom reference field; Charger creates one again only when
            // "customLocation" is present.
            ChampReferenceLocalisation = null;
        }


        #endregion
    }
}
