/*
 * Carries an execution guid and an optional date, and moves them between data-contract
 * serialization, a GroupePersistantDico and another instance. Enregistrer and Charger use the same
 * two EnregistrerHelper keys, and Copy transfers both values. The class has no nested list.
 */
using System;
using MyCore.FW.Classe;
using MyException.FW.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.Attribut;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using System.Runtime.Serialization;

namespace MyPersistanceCenter.Interface.Classes.DTO
{
    [ClasseAutomatized(Cle = "ExecutionsHistoryCenter")]
    [DataContract(Name = "ExecutionsHistoryCenterDTO", Namespace = "TelbeZa.DataContract")]
    public sealed class ExecutionsHistoryCenterDTO : ICopyable, IEnregistrable
    {
        [DataMember(Name = "Guid")]
        private Guid m_Guid;

        [DataMember(Name = "Date")]
        private DateTime? m_Date;

        public ExecutionsHistoryCenterDTO()
        {
            InitialiserProprietes();
        }

        /// <summary>
        /// Chains to the default constructor, so both values are reset before being set. The date
        /// parameter is not nullable, so this path always produces a date.
        /// </summary>
        public ExecutionsHistoryCenterDTO(Guid guid, DateTime date)
            : this()
        {
            Guid = guid;
            Date = date;
        }

        #region Properties

        /// <summary>
        /// Guid de l'execution
        /// </summary>
        [ProprieteAutomatized(Cle = "Guid", ValeurParDefaut = "$Guid.Empty$")]
        public Guid Guid
        {
            get { return m_Guid; }
            set { m_Guid = value; }
        }
        /// <summary>
        /// Date de l'execution
        /// </summary>
        [ProprieteAutomatized(Cle = "Date", ValeurParDefaut = null)]
        public DateTime? Date
        {
            get { return m_Date; }
            set { m_Date = value; }
        }
        #endregion

        #region Implementation Interface ICopyable
        public ICopyable CreerInstance()
        {
            return new ExecutionsHistoryCenterDTO();
        }

        /// <summary>
        /// Resets both properties, then reads and removes the guid and the date under the keys
        /// Enregistrer writes. Nothing is ever added to retour, so callers always receive an empty
        /// error list.
        /// </summary>
        public RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, Boolean isChargerDepuisGray)
        {
            InitialiserProprietes();
            RetourAvecListErreur retour = new RetourAvecListErreur();

            Guid = groupe.GetProprieteAndRemove<Guid>(EnregistrerHelper.Global_SD_F_521567865);
            Date = groupe.GetProprieteDateTimeAndRemove(EnregistrerHelper.Global_SD_F_1662750134);

            return retour;
        }

        public void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
        {
            groupe.AjouterValeur<Guid>(Guid, EnregistrerHelper.Global_SD_F_521567865);
            // A null Date writes no key. Charger then reads the date through the DateTime-specific
            // getter into the nullable property.
            if (Date.HasValue)
                groupe.AjouterValeur<DateTime>(Date.Value, EnregistrerHelper.Global_SD_F_1662750134);
        }

        /// <summary>
        /// Any other ICopyable type raises an InterneException. Otherwise the guid and the nullable
        /// date are copied by value.
        /// </summary>
        public void Copy(ICopyable elementACopier, CopyArgs copyArgs)
        {
            if (elementACopier as ExecutionsHistoryCenterDTO == null)
            {
                throw new InterneException("Type inconnu a copier !" + elementACopier.GetType() + "ne peut pas etre affecte a " + GetType());
            }
            ExecutionsHistoryCenterDTO element = elementACopier as ExecutionsHistoryCenterDTO;
            Guid = element.Guid;
            Date = element.Date;
        }
        #endregion

        /// <summary>
        /// Guid.Empty and null match the ValeurParDefaut values declared on the two properties.
        /// </summary>
        private void InitialiserProprietes()
        {
            Guid = Guid.Empty;
            Date = default(DateTime?);
        }
        /// <summary>
        /// Identifiant de la classe 
        /// </summary>
        public string Cle => EnregistrerHelper.Global_SD_F_8;
    }
}
