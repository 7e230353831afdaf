/*
 * Holds one record as a flat array of loosely typed values plus an optional list of child records,
 * and moves it into and out of a GroupePersistantDico and copies it through ICopyable. Enregistrer
 * writes the child records under "details" only when the list exists, then calls
 * EnregistrerCustom, which writes each value as its own "value" dico under "nom" inside a "values"
 * list. Charger resets Valeurs and hands the whole read to ChargerCustom, which rebuilds Details
 * and Valeurs from those same keys. Copy carries only Details, so Valeurs keep their current
 * content.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using MyException.FW.Classe;
using MyCore.FW.Classe;
using MyKernel.BI.Attribut;
using MyKernel.BI.BI.MyEnum;
using System.Runtime.Serialization;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyList;
using MyKernel.BI.BI.Helper;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using MyFile.Data.Classe;

namespace VelmeRex.BI.Classe.DTO
{
    [DataContract]
    [ClasseAutomatizedAttribute(Cle = "Record", HasPostEnregistrer = true, HasPostCharger = true)]
    public sealed class RecordDTO : ICopyable, IEnregistrable
	{
		#region Constructeur par défaut
	
		public RecordDTO()
		{
			AssignerValeurParDefautAuxProprietes();
		}
		#endregion

		#region Constructeur recopie
		
		/// <summary>
		/// Stores both references as given without applying the defaults of the parameterless
		/// constructor, so a null argument stays null.
		/// </summary>
		public RecordDTO(object[] valeurs, List<RecordDTO> details)
		{
			Valeurs = valeurs;
			Details = details;
		}
		#endregion

		#region Properties

		//Propriétés enregistrables

		/// <summary>
		/// Liste des valeurs du record
		/// </summary>
		[ProprieteAutomatizedAttribute(Cle="values", 
    					      ValeurParDefaut="$Array.Empty<object>()$", 
    					      TypeDeCopie = EnumCasDeCopie.ListeDeTypeDeBase, 
    					      IsPersistant = false, 
    					      IsCopyable = false)]
		[DataMember(Name="values")]
		public object[] Valeurs { get; set; }

		//Propriétés enregistrables apparentés à une classe
		
		/// <summary>
		/// (optionnel) liste des records qui découlent du record actuel
		/// </summary>
		[ProprieteAutomatizedAttribute(Cle="details",
    					      ValeurParDefaut="$_ => new RecordDTO()$",
    					      TypeDeCopie = EnumCasDeCopie.ListeDObjet,
    					      IsInitialiser = false,
    					      ConditionEnregistrer = "Details != null",
    					      ConditionCharger = "false")]
		[DataMember(Name="details")]
		public List<RecordDTO> Details { get; private set; }

		#endregion

		#region Méthode public

		/// <summary>
		/// For Valeurs {5, "x"} this adds a "values" list holding two "value" dicos, each carrying
		/// its value through AjouterValeurInconnue under "nom"; an empty array still adds an empty
		/// "values" list.
		/// </summary>
		private void EnregistrerCustom(GroupePersistantDico groupe, EnumEnregistrerArgs args)
		{
			var groupeValeur = new GroupePersistantList("values");
			foreach (var value in Valeurs)
			{
				var groupeitem = new GroupePersistantDico("value");
				groupeitem.AjouterValeurInconnue(value, "nom", "value");
				groupeValeur.Add(groupeitem);
			}
			groupe.Add(groupeValeur);
		}

		/// <summary>
		/// Details is created only when the group has a "details" entry; the reset in Charger does
		/// not touch Details, so a group without children leaves Details as it was before the call.
		/// </summary>
		private RetourAvecListErreur ChargerCustom(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool  isChargerDepuisGray)
		{
		    var retour = new RetourAvecListErreur();
		    if (groupe.Contains("details"))
		    {
		        Details = new List<RecordDTO>();
		        retour.AddRange(groupe.GetListAndRemove(Details, isChargerDepuisGray, args, "details", null, x => new RecordDTO()));

		    }

			if (groupe.Contains("values"))
			{
				var groupeValeur = groupe.GetGroupeListAndRemove("values");
				if (groupeValeur != null)
				{
					// The array is sized to the stored list, so an item that is not a dico with
					// "nom" leaves a null slot instead of being dropped: a stored list of 3 with
					// one such item gives a length-3 array with one null.
					Valeurs = new object[groupeValeur.Count];
					for (var i = 0; i < groupeValeur.Count; i++)
					{
		                  var groupeitem = groupeValeur[i] as GroupePersistantDico;
						if( groupeitem != null && groupeitem.Contains("nom"))
						    groupeitem.GetProprieteAndRemove("nom", null, EnumTypeRetour.CHARGER_VALEUR_INCONNU, null).ChargerValeurInconnueSelonTypeRetour(groupeitem, out Valeurs[i]);
					}
				}
			}
			return retour;
		}

		#endregion
		
        #region Implémentation de ICopyable

        public ICopyable CreerInstance()
        {
            return new RecordDTO();
        }

        #endregion
        
        #region Implémentation de IEnregistrable

        public string Cle => "Record";

		/// <summary>
		/// Rempli le RetourEnregistrable passé en parametre avec les propriété de l'instance courante qui ont IsEnregistrable à true
		/// </summary>
		public RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool  isChargerDepuisGray)
		{
		    // Reset first so that a group without "values" loads as an empty array instead of
		    // keeping earlier values.
		    AssignerValeurParDefautAuxProprietes();
		    var retour = new RetourAvecListErreur();
		    var retourPostFromCustom = ChargerCustom(groupe, args, isChargerDepuisGray);
		    // Errors from the custom read are merged only when it reports failure.
		    if (!retourPostFromCustom.IsOperationReussie)
		    {
		        retour.AddRange(retourPostFromCustom);
		    }
		    return retour;
		    
		}

		/// <summary>
		/// Rempli le GroupePersistance passé en parametre avec les propriété de l'instance courante qui ont IsEnregistrable à true
		/// </summary>
		public void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
		{
			// The null check lets a record without children be saved with no "details" entry.
			if (Details != null)
				groupe.AjouterFromList(args, Details, "details");
			EnregistrerCustom(groupe, args);
		}

		#endregion
        public void Copy(ICopyable elementACopier, CopyArgs copyArgs)
        {
            var dtoAAcopier = elementACopier as RecordDTO;
            if (dtoAAcopier == null)
            {
                throw new InterneException("La méthode Copy a été appelé pour une instance de type : " + elementACopier.GetType() + " alors qu'elle devrait être appelé pour une instance de type :" + GetType());
            }
		
            // A list is created only when the source has one; with a null source, Details keeps
            // its current value before CopyList runs.
            if (Details == null && dtoAAcopier.Details != null)
                Details = new List<RecordDTO>();
            Cloneur.CopyList(Details, dtoAAcopier.Details, copyArgs);
            			
        }

		private void AssignerValeurParDefautAuxProprietes()
		{
			Valeurs = System.Array.Empty<object>();
		}
    }
}
