/*
 * Describes one result field by an identifier and an EnumChamp type, with matching save, load and
 * copy. Charger resets both properties and reads "id" and "type" back, each with the same default
 * that Enregistrer passes to AjouterValeur. A field saved with default values therefore loads back
 * with those same defaults. Copy assigns both properties directly from the source.
 */
using System.Runtime.Serialization;
using MyException.FW.Classe;
using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyPersistance.FW.Persistance.Classe;
using MyCore.FW.Classe;
using MyPersistance.FW.Persistance.Interface;

namespace VelmeRex.BI.Classe.DTO
{
    [DataContract]
    [ClasseAutomatizedAttribute(Cle = "ResultEngineChamp")]
    public sealed class ResultEngineChampDTO : ICopyable, IEnregistrable
	{
		#region Constructeur par défaut
	
		public ResultEngineChampDTO()
		{
			AssignerValeurParDefautAuxProprietes();
		}
		#endregion

		#region Constructeur recopie
		
		/// <summary>
		/// Assigns the arguments as given; unlike the parameterless constructor it applies no
		/// defaults first.
		/// </summary>
		public ResultEngineChampDTO(string  identifiant, EnumChamp  type)
		{
			Identifiant = identifiant;
			Type = type;
		}
		#endregion

		#region Properties

		//Propriétés enregistrables

		/// <summary>
		/// Id du champ
		/// </summary>
		[ProprieteAutomatizedAttribute(Cle="id", 
    					      ValeurParDefaut="")]
		[DataMember(Name="id")]
		public string Identifiant { get; set; }
		/// <summary>
		/// Type du champ
		/// </summary>
		[ProprieteAutomatizedAttribute(Cle="type", 
    					      ValeurParDefaut=default(EnumChamp))]
		[DataMember(Name="type")]
		public EnumChamp Type { get; set; }

		#endregion
		
        #region Implémentation de ICopyable

        public ICopyable CreerInstance()
        {
            return new ResultEngineChampDTO();
        }

        #endregion
        
        #region Implémentation de IEnregistrable

        public string Cle => "ResultEngineChamp";

		/// <summary>
		/// Rempli le RetourEnregistrable passé en parametre avec les propriété de l'instance courante qui ont IsEnregistrable à true
		/// </summary>
		public RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool  isChargerDepuisGray)
		{
			// Reset before reading so that properties missing from the group take string.Empty and
			// default(EnumChamp) rather than earlier values. Neither read adds to retour, so the
			// returned error list is empty.
			AssignerValeurParDefautAuxProprietes();
			var retour = new RetourAvecListErreur();
			Identifiant = groupe.GetProprieteAndRemove("id", null, string.Empty);
			Type = groupe.GetProprieteAndRemove<EnumChamp>("type", null, default(EnumChamp));
			return retour;
		}

		/// <summary>
		/// Rempli le GroupePersistance passé en parametre avec les propriété de l'instance courante qui ont IsEnregistrable à true
		/// </summary>
		public void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
		{
			// Each default passed here matches the fallback used in Charger, which keeps save and
			// load in step.
			groupe.AjouterValeur(Identifiant, "id", string.Empty);
			groupe.AjouterValeur(Type, "type", default(EnumChamp));
		}

		#endregion
        public void Copy(ICopyable elementACopier, CopyArgs copyArgs)
        {
            // When the source is not a ResultEngineChampDTO, the cast gives null and an
            // InterneException naming both types is thrown.
            var dtoAAcopier = elementACopier as ResultEngineChampDTO;
            if (dtoAAcopier == null)
            {
                throw new InterneException("La méthode Copy a été appelé pour une instance de type : " + elementACopier.GetType() + " alors qu'elle devrait être appelé pour une instance de type :" + GetType());
            }
		
											
			Identifiant = dtoAAcopier.Identifiant;
			Type = dtoAAcopier.Type;
        }

		private void AssignerValeurParDefautAuxProprietes()
		{
			Identifiant = string.Empty;
			Type = default(EnumChamp);
		}
    }
}
