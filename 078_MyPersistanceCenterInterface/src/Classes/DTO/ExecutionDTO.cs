/*
 * Holds one execution record (ids, an optional date, a guid, a public flag, a creator id and a
 * list of FileDTO entries) and moves it between three forms: data-contract serialization through
 * the annotated private fields, a GroupePersistantDico written by Enregistrer and read back by
 * Charger, and another instance through Copy. Enregistrer and Charger use the same
 * EnregistrerHelper constant for each value, so every key must stay identical on both sides. The
 * nested files go through the group's list helpers on save and load, and through Cloneur.CopyList
 * on copy.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

using MyCore.FW.Classe;
using MyException.FW.Classe;
using GalroVik.FW.Diagnostics;
using GalroVik.FW.Helper;
using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;

namespace MyPersistanceCenter.Interface.Classes.DTO
{
    /// <summary>
    /// The ClasseAutomatized key is the literal "Execution", while the Cle property returns an
    /// EnregistrerHelper constant; the two are set independently of each other.
    /// </summary>
    [ClasseAutomatized(Cle = "Execution")]
    [DataContract(Name = "ExecutionDTO", Namespace = "TelbeZa.DataContract")]
    public sealed class ExecutionDTO : ICopyable, IEnregistrable
    {
        /// <summary>
        /// DataMember sits on the private fields, so the serialized names are fixed here. The
        /// public properties can be renamed without changing the contract, but these names cannot.
        /// </summary>
        [DataMember(Name = "Id")]
        private int m_Id;

        [DataMember(Name = "DistributionId")]
        private int m_DistributionId;

        [DataMember(Name = "DateExecution")]
        private DateTime? m_DateExecution;

        [DataMember(Name = "ExecutionGuid")]
        private Guid m_ExecutionGuid;

        [DataMember(Name = "IsPublic")]
        private bool m_IsPublic;

        /// <summary>
        /// Serialized as "CreatorId" while the property is named CreateurId. The contract name, the
        /// ProprieteAutomatized key and the group key used by Charger and Enregistrer are three
        /// separate settings.
        /// </summary>
        [DataMember(Name = "CreatorId")]
        private string m_CreatorId;

        /// <summary>
        /// Both constructors, InitialiserProprietes and Charger each assign a new list here.
        /// DataContractSerializer builds instances without running constructors, so a deserialized
        /// object holds only what the payload carries.
        /// </summary>
        [DataMember(Name = "Files")]
        private List<FileDTO> m_Files;

        /// <summary>
        /// Created once per instance in the default constructor and kept for the object's lifetime.
        /// The flag passed to Creer depends on whether EnumJournalDiagnostic.debugGC is active.
        /// </summary>
        private readonly EspionGC m_EspionGC;

        public ExecutionDTO()
        {
            m_EspionGC = EspionGC.Creer(this, EnumLogHelper.IsActived(EnumJournalDiagnostic.debugGC));

            InitialiserProprietes();

            Files = new List<FileDTO>();
        }

        /// <summary>
        /// ": this()" runs first, so the EspionGC is created and every property is reset before the
        /// arguments overwrite them. dateExecution is not nullable here, so an instance built this
        /// way always has a date.
        /// </summary>
        public ExecutionDTO(int id, int distributionId, DateTime dateExecution, Guid executionGuid, String createurId, Boolean isPublic)
            : this()
        {
            Id = id;
            DistributionId = distributionId;
            DateExecution = dateExecution;
            ExecutionGuid = executionGuid;
            IsPublic = isPublic;
            CreateurId = createurId;

            Files = new List<FileDTO>();
        }

        #region Properties

        /// <summary>Obtient ou définit l'identifiant.</summary>
        /// <value>Identifiant.</value>
        [ProprieteAutomatized(Cle = "Id", ValeurParDefaut = 0)]
        public int Id
        {
            get { return m_Id; }
            set { m_Id = value; }
        }

        /// <summary>Obtient ou définit l'identifiant de la distribution.</summary>
        /// <value>Identifiant de la distribution.</value>
        [ProprieteAutomatized(Cle = "DistributionId", ValeurParDefaut = 0)]
        public int DistributionId
        {
            get { return m_DistributionId; }
            set { m_DistributionId = value; }
        }

        /// <summary>Obtient ou définit la date de l'éxecution.</summary>
        /// <value>Date de l'éxecution.</value>
        [ProprieteAutomatized(Cle = "DateExecution", ValeurParDefaut = null)]
        public DateTime? DateExecution
        {
            get { return m_DateExecution; }
            set { m_DateExecution = value; }
        }

        /// <summary>Obtient ou définit le guid de l'exécution.</summary>
        /// <value>Guid de l'exécution.</value>
        [ProprieteAutomatized(Cle = "ExecutionGuid", ValeurParDefaut = "$Guid.Empty$")]
        public Guid ExecutionGuid
        {
            get { return m_ExecutionGuid; }
            set { m_ExecutionGuid = value; }
        }

        /// <summary>Obtient ou définit le boolean qui indique si l'exécution est public ou non.</summary>
        /// <value>Boolean qui indique si l'exécution est public ou non.</value>
        [ProprieteAutomatized(Cle = "IsPublic", ValeurParDefaut = false)]
        public Boolean IsPublic
        {
            get { return m_IsPublic; }
            set { m_IsPublic = value; }
        }

        /// <summary>Obtient ou définit l'identifiant du créateur de l'exécution.</summary>
        /// <value>Identifiant du créateur de l'exécution.</value>
        [ProprieteAutomatized(Cle = "CreatorId")]
        public String CreateurId
        {
            get { return m_CreatorId; }
            set { m_CreatorId = value; }
        }

        /// <summary>Obtient ou définit la liste des fichiers de l'exécution.</summary>
        /// <value>Liste des fichiers de l'exécution.</value>
        [ProprieteAutomatized(Cle = "Files", TypeDeCopie = EnumCasDeCopie.ListeDObjet, ValeurParDefaut = "$_ => new FileDTO()$")]
        public List<FileDTO> Files
        {
            get { return m_Files; }
            set { m_Files = value; }
        }

        #endregion

        #region Implementation Interface ICopyable
        /// <summary>
        /// Returns a default instance of the same type, which can then be filled through Copy or
        /// Charger.
        /// </summary>
        public ICopyable CreerInstance()
        {
            return new ExecutionDTO();
        }

        /// <summary>
        /// InitialiserProprietes first resets every property and creates a new empty Files list.
        /// Each scalar is then read and removed under the key Enregistrer writes it with. The error
        /// list starts empty and receives only what the Files load returns.
        /// </summary>
        public RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, Boolean isChargerDepuisGray)
        {
            InitialiserProprietes();
            RetourAvecListErreur retour = new RetourAvecListErreur();

            // This is the same constant that FileDTO uses for its own Id.
            Id = groupe.GetProprieteAndRemove<Int32>(EnregistrerHelper.Global_SD_F_149194753);
            DistributionId = groupe.GetProprieteAndRemove<Int32>(EnregistrerHelper.Global_SD_F_1253236916);
            // Enregistrer omits this key when the date is null, so the value is read through the
            // DateTime-specific getter into a nullable property.
            DateExecution = groupe.GetProprieteDateTimeAndRemove(EnregistrerHelper.Global_SD_F_2094371138);
            ExecutionGuid = groupe.GetProprieteAndRemove<Guid>(EnregistrerHelper.Global_SD_F_2342124146);
            IsPublic = groupe.GetProprieteAndRemove<Boolean>(EnregistrerHelper.Global_SD_F_AB);
            CreateurId = groupe.GetProprieteAndRemove(EnregistrerHelper.Global_SD_F_2433363304);

            // Passes the freshly reset Files list as the target, together with the gray-load flag,
            // args and a factory that creates an empty FileDTO for each element. The errors this
            // call returns are the only ones the method reports.
            retour.AddRange(groupe.GetListAndRemove<FileDTO>(Files, isChargerDepuisGray, args, EnregistrerHelper.Global_SD_F_1916461006, null, _ => new FileDTO()));

            return retour;
        }

        /// <summary>
        /// Mirrors Charger, writing each scalar under the same key and then the Files list. Nothing
        /// here removes entries the group already holds.
        /// </summary>
        public void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
        {
            groupe.AjouterValeur<Int32>(Id, EnregistrerHelper.Global_SD_F_149194753);
            groupe.AjouterValeur<Int32>(DistributionId, EnregistrerHelper.Global_SD_F_1253236916);
            // A null DateExecution writes no entry at all. A default instance, for example, stores
            // 0, 0, Guid.Empty, false and a null CreateurId, but no date.
            if (DateExecution.HasValue)
                groupe.AjouterValeur<DateTime>(DateExecution.Value, EnregistrerHelper.Global_SD_F_2094371138);
            groupe.AjouterValeur<Guid>(ExecutionGuid, EnregistrerHelper.Global_SD_F_2342124146);
            groupe.AjouterValeur<Boolean>(IsPublic, EnregistrerHelper.Global_SD_F_AB);
            groupe.AjouterValeur(CreateurId, EnregistrerHelper.Global_SD_F_2433363304);

            groupe.AjouterFromList<FileDTO>(args, Files, EnregistrerHelper.Global_SD_F_1916461006);
        }

        /// <summary>
        /// Any argument that is not an ExecutionDTO raises an InterneException naming both types.
        /// Otherwise each scalar, including the nullable date, is assigned directly. Files goes
        /// through Cloneur.CopyList with this instance's own list as the target, so the Files
        /// reference itself is not replaced.
        /// </summary>
        public void Copy(ICopyable elementACopier, CopyArgs copyArgs)
        {
            if (elementACopier as ExecutionDTO == null)
            {
                throw new InterneException("Type inconnu a copier !" + elementACopier.GetType() + "ne peut pas etre affecte a " + GetType());
            }
            ExecutionDTO element = elementACopier as ExecutionDTO;
            Id = element.Id;
            DistributionId = element.DistributionId;
            DateExecution = element.DateExecution;
            ExecutionGuid = element.ExecutionGuid;
            IsPublic = element.IsPublic;
            CreateurId = element.CreateurId;

            Cloneur.CopyList<FileDTO>(Files, element.Files, copyArgs);
        }
        #endregion

        /// <summary>
        /// Called by the default constructor (and so by the other one through this()) and by
        /// Charger. Where a property declares a ValeurParDefaut, the value set here matches it.
        /// Files gets a new empty list, which drops the old reference.
        /// </summary>
        private void InitialiserProprietes()
        {
            Id = 0;
            DistributionId = 0;
            DateExecution = default(DateTime?);
            ExecutionGuid = Guid.Empty;
            IsPublic = false;
            CreateurId = null;
            Files = new List<FileDTO>();
        }
        /// <summary>
        /// Identifiant de la classe 
        /// </summary>
        public string Cle => EnregistrerHelper.Global_SD_F_3;
    }
}
