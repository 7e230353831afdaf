/*
 * Holds a table of chart results: a list of field descriptions and a jagged array of rows of
 * loosely typed values. Champs goes through the generic list helpers under the persistence key
 * "datas", while its DataContract name is "fields". Valeurs is written by hand in
 * EnregistrerCustom as a "values" list of row lists, each cell in its own "value" dico under
 * "nom", and ChargerCustom reads that nesting back into arrays. Charger resets both properties,
 * loads Champs, then runs ChargerCustom; Copy carries only Champs.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using MyException.FW.Classe;
using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyPersistance.FW.Persistance.Classe;
using MyCore.FW.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.MyList;
using MyPersistance.FW.Persistance.Interface;

namespace VelmeRex.BI.Classe.DTO
{
    [DataContract]
    [ClasseAutomatizedAttribute(Cle = "ResultEngineChartData", HasPostEnregistrer = true, HasPostCharger = true)]
    public sealed class ResultEngineChartDataDTO : ICopyable, IEnregistrable
	{
		#region Constructeur par défaut
	
		public ResultEngineChartDataDTO()
		{
			AssignerValeurParDefautAuxProprietes();
		}
		#endregion

		#region Constructeur recopie
		
		/// <summary>
		/// Keeps both references as given, without the defaults of the parameterless constructor.
		/// </summary>
		public ResultEngineChartDataDTO(List<ResultEngineChampDTO>  champs, object[][] valeurs)
		{
			Champs = champs;
			Valeurs = valeurs;
		}
		#endregion

		#region Properties

		//Propriétés enregistrables

		/// <summary>
		/// Valeurs
		/// </summary>
		[ProprieteAutomatizedAttribute(Cle="values", 
    					      ValeurParDefaut="$Array.Empty<object[]>()$", 
    					      TypeDeCopie = EnumCasDeCopie.ListeDObjet, 
    					      IsPersistant = false, 
    					      IsCopyable = false)]
		[DataMember(Name="values")]
		public object[][] Valeurs { get; set; }

		//Propriétés enregistrables apparentés à une classe
		
		/// <summary>
		/// Champs
		/// </summary>
		[ProprieteAutomatizedAttribute(Cle="datas",
    					      ValeurParDefaut="$_ => new ResultEngineChampDTO()$",
    					      TypeDeCopie = EnumCasDeCopie.ListeDObjet)]
		[DataMember(Name="fields")]
		public List<ResultEngineChampDTO> Champs { get; set; }

		#endregion

		#region Méthode public

		/// <summary>
		/// For Valeurs {{1, 2}, {3}} this writes a "values" list holding two "value" lists of two
		/// and one dicos; an empty row still produces an empty inner list.
		/// </summary>
		private void EnregistrerCustom(GroupePersistantDico groupe, EnumEnregistrerArgs args)
		{
			var groupeValeur1 = new GroupePersistantList("values");
			foreach(var valeurs in Valeurs)
			{
				var groupeValeur2 = new GroupePersistantList("value");
				foreach (var valeur in valeurs)
				{
				    var groupeItemVal = new GroupePersistantDico("value");
				    groupeItemVal.AjouterValeurInconnue(valeur, "nom", "value");
					groupeValeur2.Add(groupeItemVal);
				}
				groupeValeur1.Add(groupeValeur2);
			}
			groupe.Add(groupeValeur1);
		}

		private RetourAvecListErreur ChargerCustom(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool  isChargerDepuisGray)
		{
		    var retour = new RetourAvecListErreur();
		    

			if (groupe.Contains("values"))
			{
				var groupeValeur1 = groupe.GetGroupeListAndRemove("values");
				if (groupeValeur1 != null)
				{
					// The outer array is sized to the stored row count; a stored entry that is not
					// a list leaves its row null.
					Valeurs = new object[groupeValeur1.Count][];
					for (var i = 0; i < groupeValeur1.Count; i++)
					{
					    var groupeValeur2 = groupeValeur1[i] as GroupePersistantList;
						if (groupeValeur2 != null)
						{
						    // Each row is sized to its own stored list, so rows of different
						    // lengths come back with the lengths they were saved with; a cell
						    // whose item lacks "nom" stays null.
						    Valeurs[i] = new object[groupeValeur2.Count];
							for (int j = 0; j < groupeValeur2.Count; j++)
							{
							    var groupeitem = groupeValeur2[j] as GroupePersistantDico;
							    
								if( groupeitem != null && groupeitem.Contains("nom"))
								    groupeitem.GetProprieteAndRemove("nom", null, EnumTypeRetour.CHARGER_VALEUR_INCONNU, null).ChargerValeurInconnueSelonTypeRetour(groupeitem, out Valeurs[i][j]);
							}
						}
					}
				}
			}
			return retour;
		}

		#endregion
		
        #region Implémentation de ICopyable

        public ICopyable CreerInstance()
        {
            return new ResultEngineChartDataDTO();
        }

        #endregion
        
        #region Implémentation de IEnregistrable

        public string Cle => "ResultEngineChartData";

		/// <summary>
		/// Rempli le RetourEnregistrable passé en parametre avec les propriété de l'instance courante qui ont IsEnregistrable à true
		/// </summary>
		public RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool  isChargerDepuisGray)
		{
		    // Reset first so Champs is a new list and Valeurs an empty array when the group holds
		    // no "values".
		    AssignerValeurParDefautAuxProprietes();
		    var retour = new RetourAvecListErreur();
		    
		    retour.AddRange(groupe.GetListAndRemove(Champs, isChargerDepuisGray, args, "datas", null, x => new ResultEngineChampDTO()));
		    
		    var retourPostFromCustom = ChargerCustom(groupe, args, isChargerDepuisGray);
		    // Custom errors are merged only on failure; ChargerCustom as shown adds no errors of
		    // its own.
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
			// Champs is written first, then the values, the same order in which Charger reads
			// them.
			groupe.AjouterFromList(args, Champs, "datas");
			EnregistrerCustom(groupe, args);
		}

		#endregion
        public void Copy(ICopyable elementACopier, CopyArgs copyArgs)
        {
            var dtoAAcopier = elementACopier as ResultEngineChartDataDTO;
            if (dtoAAcopier == null)
            {
                throw new InterneException("La méthode Copy a été appelé pour une instance de type : " + elementACopier.GetType() + " alors qu'elle devrait être appelé pour une instance de type :" + GetType());
            }
		
            // Only Champs is copied; Valeurs of the target keep their current content.
            Cloneur.CopyList(Champs, dtoAAcopier.Champs, copyArgs);
            			
        }

		private void AssignerValeurParDefautAuxProprietes()
		{
			Champs = new List<ResultEngineChampDTO>();
			Valeurs = System.Array.Empty<object[]>();
		}
    }
}
