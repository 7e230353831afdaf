/*
 * Describes the values found for one field in answer to a request: the field, the values
 * themselves, whether there were too many, and how many remain. Enregistrer writes "requestId",
 * "tooManyValues", the nested field under "field" and "countRemainingValues", then
 * EnregistrerCustom adds Valeurs as a "values" list of one-value dicos under "nom". Charger resets
 * every property, reads the plain values back, loads the field into the Champ created by the
 * reset, and lets ChargerCustom rebuild Valeurs. Copy assigns the scalars and copies the field
 * into the existing Champ, and leaves Valeurs unchanged.
 */
using System.Runtime.Serialization;
using MyException.FW.Classe;
using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyPersistance.FW.Persistance.Classe;
using MyCore.FW.Classe;
using MyKernel.BI.BI.Helper;
using MyPersistance.FW.Persistance.Interface;

namespace VelmeRex.BI.Classe.DTO
{
    [DataContract]
    [ClasseAutomatizedAttribute(Cle = "ResultEngineCondition", HasPostEnregistrer = true, HasPostCharger = true)]
    public sealed class ResultEngineConditionDTO : ICopyable, IEnregistrable
	{
		#region Constructeur par défaut
	
		public ResultEngineConditionDTO()
		{
			AssignerValeurParDefautAuxProprietes();
		}
		#endregion

		#region Constructeur recopie
		
		/// <summary>
		/// Assigns every argument as given, so Champ is the caller's reference rather than a new
		/// instance.
		/// </summary>
		public ResultEngineConditionDTO(ResultEngineChampDTO  champ, object[]  valeurs, string  requestId, bool  tropDeValeurs, int  nombreValeursRestantes)
		{
			Valeurs = valeurs;
			Champ = champ;
			RequestId = requestId;
			TropDeValeurs = tropDeValeurs;
			NombreValeursRestantes = nombreValeursRestantes;
		}
		#endregion

		#region Properties

		//Propriétés enregistrables

		/// <summary>
		/// Request id
		/// </summary>
		[ProprieteAutomatizedAttribute(Cle = "requestId", 
    					      ValeurParDefaut = "")]
		[DataMember(Name="requestId")]
		public string RequestId { get; set; }
		/// <summary>
		/// Indique si trop de valeurs existent
		/// </summary>
		[ProprieteAutomatizedAttribute(Cle = "tooManyValues", 
    					      ValeurParDefaut = false)]
		[DataMember(Name="tooManyValues")]
		public bool TropDeValeurs { get; set; }
		/// <summary>
		/// Valeurs
		/// </summary>
		[ProprieteAutomatizedAttribute(Cle = "values", 
    					      ValeurParDefaut = "$Array.Empty<object[]>()$", 
    					      IsPersistant = false, 
    					      IsCopyable = false)]
		[DataMember(Name="values")]
		public object[] Valeurs { get; set; }
		/// <summary>
		/// Nombre de valeurs restantes
		/// </summary>
		[ProprieteAutomatizedAttribute(Cle = "countRemainingValues", 
    					      ValeurParDefaut = 0)]
		[DataMember(Name="countRemainingValues")]
		public int NombreValeursRestantes { get; set; }


		//Propriétés enregistrables apparentés à une classe
		
		/// <summary>
		/// Champ
		/// </summary>
		[ProprieteAutomatizedAttribute(Cle="field",
    					      ValeurParDefaut="$new ResultEngineChampDTO()$",
    					      TypeDeCopie = EnumCasDeCopie.TypeDObjet)]
		[DataMember(Name="field")]
		public ResultEngineChampDTO Champ { get; set; }

		#endregion

		#region Méthode public

		/// <summary>
		/// For Valeurs {"a", 3} this adds a "values" list of two "value" dicos, each holding its
		/// value through AjouterValeurInconnue under "nom"; an empty array still adds an empty
		/// list.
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

		private RetourAvecListErreur ChargerCustom(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool  isChargerDepuisGray)
		{
		    var retour = new RetourAvecListErreur();
		   

			if (groupe.Contains("values"))
			{
				var groupeValeur = groupe.GetGroupeListAndRemove("values");
				if (groupeValeur != null)
				{
					// Sized to the stored list; an item that is not a dico with "nom" leaves its
					// slot null instead of shortening the array.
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
            return new ResultEngineConditionDTO();
        }

        #endregion
        
        #region Implémentation de IEnregistrable

        public string Cle => "ResultEngineCondition";

		/// <summary>
		/// Rempli le RetourEnregistrable passé en parametre avec les propriété de l'instance courante qui ont IsEnregistrable à true
		/// </summary>
		public RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool  isChargerDepuisGray)
		{
		    // The reset gives Champ a new instance, which ChargerIEnregistrable then receives as
		    // the target for the "field" entry; missing plain values fall back to string.Empty,
		    // false and 0.
		    AssignerValeurParDefautAuxProprietes();
		    var retour = new RetourAvecListErreur();
		    RequestId = groupe.GetProprieteAndRemove("requestId", null, string.Empty);
		    TropDeValeurs = groupe.GetProprieteAndRemove("tooManyValues", null, false);
		    groupe.ChargerIEnregistrable(isChargerDepuisGray, args, Champ, "field");
		    NombreValeursRestantes = groupe.GetProprieteAndRemove("countRemainingValues", null, 0);
		    // ChargerCustom runs last, and its errors are merged only if it reports failure.
		    var retourPostFromCustom = ChargerCustom(groupe, args, isChargerDepuisGray);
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
			groupe.AjouterValeur(RequestId, "requestId", string.Empty);
			groupe.AjouterValeur(TropDeValeurs, "tooManyValues", false);
			groupe.AjouterIEnregistrable(args, Champ, false, "field");
			// The defaults passed here match the fallbacks used in Charger, so values equal to
			// their defaults load back unchanged.
			groupe.AjouterValeur(NombreValeursRestantes, "countRemainingValues", 0);
			EnregistrerCustom(groupe, args);
		}

		#endregion
        public void Copy(ICopyable elementACopier, CopyArgs copyArgs)
        {
            var dtoAAcopier = elementACopier as ResultEngineConditionDTO;
            if (dtoAAcopier == null)
            {
                throw new InterneException("La méthode Copy a été appelé pour une instance de type : " + elementACopier.GetType() + " alors qu'elle devrait être appelé pour une instance de type :" + GetType());
            }
		
											
			RequestId = dtoAAcopier.RequestId;
			TropDeValeurs = dtoAAcopier.TropDeValeurs;
			// Champ is copied into the instance already held rather than replaced, which requires
			// Champ to be non-null, as the parameterless constructor and Charger ensure.
			Champ.Copy(dtoAAcopier.Champ, copyArgs);
			NombreValeursRestantes = dtoAAcopier.NombreValeursRestantes;
        }

		private void AssignerValeurParDefautAuxProprietes()
		{
			RequestId = string.Empty;
			TropDeValeurs = false;
			// Resetting to a new instance keeps Champ non-null, which both Charger and Copy depend
			// on.
			Champ = new ResultEngineChampDTO();
			// Valeurs starts as an empty object[] with length 0.
			Valeurs = System.Array.Empty<object>();
			NombreValeursRestantes = 0;
		}
    }
}
