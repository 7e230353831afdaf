/*
 * Wraps a request identifier and a list of chart data blocks for persistence and copying.
 * Enregistrer writes "requestId" as a plain value and the entries of Data through AjouterFromList
 * under "datas". Charger resets both properties, reads the identifier back and passes the fresh
 * Data list to GetListAndRemove with a factory that builds each entry as a new
 * ResultEngineChartDataDTO. Copy assigns the identifier and hands the list to Cloneur.CopyList.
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
    [ClasseAutomatizedAttribute(Cle = "ResultEngineChart")]
    public sealed class ResultEngineChartDTO : ICopyable, IEnregistrable
	{
		#region Constructeur par défaut
	
		public ResultEngineChartDTO()
		{
			AssignerValeurParDefautAuxProprietes();
		}
		#endregion

		#region Constructeur recopie
		
		/// <summary>
		/// Keeps the given list reference and identifier without creating defaults, so Data is
		/// whatever the caller passes.
		/// </summary>
		public ResultEngineChartDTO(List<ResultEngineChartDataDTO>  data, string requestId)
		{
			Data = data;
			RequestId = requestId;
		}
		#endregion

		#region Properties

		//Propriétés enregistrables

		/// <summary>
		/// Request id
		/// </summary>
		[ProprieteAutomatizedAttribute(Cle="requestId", 
    					      ValeurParDefaut="")]
		[DataMember(Name="requestId")]
		public string RequestId { get; set; }

		//Propriétés enregistrables apparentés à une classe
		
		/// <summary>
		/// Résultats
		/// </summary>
		[ProprieteAutomatizedAttribute(Cle="datas",
    					      ValeurParDefaut="$_ => new ResultEngineChartDataDTO()$",
    					      TypeDeCopie = EnumCasDeCopie.ListeDObjet)]
		[DataMember(Name="datas")]
		public List<ResultEngineChartDataDTO> Data { get; set; }

		#endregion
		
        #region Implémentation de ICopyable

        public ICopyable CreerInstance()
        {
            return new ResultEngineChartDTO();
        }

        #endregion
        
        #region Implémentation de IEnregistrable

        public string Cle => "ResultEngineChart";

		/// <summary>
		/// Rempli le RetourEnregistrable passé en parametre avec les propriété de l'instance courante qui ont IsEnregistrable à true
		/// </summary>
		public RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool  isChargerDepuisGray)
		{
			// Resets first so RequestId falls back to string.Empty and Data is a new empty list
			// before it is handed to GetListAndRemove.
			AssignerValeurParDefautAuxProprietes();
			var retour = new RetourAvecListErreur();
			RequestId = groupe.GetProprieteAndRemove("requestId", null, string.Empty);

			// Errors raised while loading the list entries are merged into the result returned to
			// the caller.
			retour.AddRange(groupe.GetListAndRemove(Data, isChargerDepuisGray, args, "datas", null, x => new ResultEngineChartDataDTO()));
			return retour;
		}

		/// <summary>
		/// Rempli le GroupePersistance passé en parametre avec les propriété de l'instance courante qui ont IsEnregistrable à true
		/// </summary>
		public void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
		{
			groupe.AjouterValeur(RequestId, "requestId", string.Empty);
			groupe.AjouterFromList(args, Data, "datas");
		}

		#endregion
        public void Copy(ICopyable elementACopier, CopyArgs copyArgs)
        {
            var dtoAAcopier = elementACopier as ResultEngineChartDTO;
            if (dtoAAcopier == null)
            {
                throw new InterneException("La méthode Copy a été appelé pour une instance de type : " + elementACopier.GetType() + " alors qu'elle devrait être appelé pour une instance de type :" + GetType());
            }
			RequestId = dtoAAcopier.RequestId;
            // Unlike RequestId, the list is not reassigned: CopyList receives the existing Data
            // instance as its target and the source list as its origin.
            Cloneur.CopyList(Data, dtoAAcopier.Data, copyArgs);
            			
        }

		private void AssignerValeurParDefautAuxProprietes()
		{
			RequestId = string.Empty;
			Data = new List<ResultEngineChartDataDTO>();
		}
    }
}
