/*
 * Carries a file's id, name and guid string, with no nested list, and moves them between
 * data-contract serialization, a GroupePersistantDico through Enregistrer and Charger, and another
 * instance through Copy. The name and guid keys are the same EnregistrerHelper constants that
 * FileDTO uses for FileName and FileGuid, while the id uses a different constant from FileDTO's
 * Id. Charger never adds to its error list, so it always returns an empty one.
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
    /// <summary>
    /// The ClasseAutomatized key is "FileDownload", and the Cle property returns a separate
    /// EnregistrerHelper constant.
    /// </summary>
    [ClasseAutomatized(Cle = "FileDownload")]
    [DataContract(Name = "FileDownloadDTO", Namespace = "TelbeZa.DataContract")]
    public sealed class FileDownloadDTO : ICopyable, IEnregistrable
    {
        /// <summary>
        /// In this class ProprieteAutomatized sits on the private fields rather than on the
        /// properties. Its keys (FileId, FileName, FileGuid) follow the DataMember names, not the
        /// property names Id, Nom and Guid.
        /// </summary>
        [DataMember(Name = "FileId")]
        [ProprieteAutomatized(Cle = "FileId", ValeurParDefaut = 0)]
        private Int32 m_Id;

        [DataMember(Name = "FileName")]
        [ProprieteAutomatized(Cle = "FileName")]
        private String m_Nom;

        [DataMember(Name = "FileGuid")]
        [ProprieteAutomatized(Cle = "FileGuid")]
        private String m_Guid;

        public FileDownloadDTO()
        {
            InitialiserProprietes();
        }

        /// <summary>
        /// Chains to the default constructor, so all three values are reset and then set from the
        /// arguments. A null name or guid is kept as null.
        /// </summary>
        public FileDownloadDTO(Int32 id, String nom, String guid)
            : this()
        {
            Id = id;
            Nom = nom;
            Guid = guid;
        }

        #region Properties
        /// <summary>
        /// Identifiant du fichier
        /// </summary>
        public Int32 Id
        {
            set { m_Id = value; }
            get { return m_Id; }
        }
        /// <summary>
        /// Nom du fichier
        /// </summary>
        public String Nom
        {
            set { m_Nom = value; }
            get { return m_Nom; }
        }
        /// <summary>
        /// Guid du fichier
        /// </summary>
        public String Guid
        {
            set { m_Guid = value; }
            get { return m_Guid; }
        }
        #endregion

        #region Implementation Interface ICopyable
        public ICopyable CreerInstance()
        {
            return new FileDownloadDTO();
        }

        /// <summary>
        /// Resets the three values, then reads and removes the id, name and guid under the keys
        /// Enregistrer writes. No list is loaded, so retour stays empty.
        /// </summary>
        public RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, Boolean isChargerDepuisGray)
        {
            InitialiserProprietes();
            RetourAvecListErreur retour = new RetourAvecListErreur();

            Id = groupe.GetProprieteAndRemove<Int32>(EnregistrerHelper.Global_SD_F_148550266);
            Nom = groupe.GetProprieteAndRemove(EnregistrerHelper.Global_SD_F_685138046);
            Guid = groupe.GetProprieteAndRemove(EnregistrerHelper.Global_SD_F_1427564210);

            return retour;
        }

        public void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
        {
            // The id is written under a different EnregistrerHelper constant from FileDTO's Id,
            // while the name and guid use the same constants as FileDTO's.
            groupe.AjouterValeur<Int32>(Id, EnregistrerHelper.Global_SD_F_148550266);
            groupe.AjouterValeur(Nom, EnregistrerHelper.Global_SD_F_685138046);
            groupe.AjouterValeur(Guid, EnregistrerHelper.Global_SD_F_1427564210);
        }

        /// <summary>
        /// An InterneException is raised unless the source is a FileDownloadDTO. Otherwise the
        /// three values are assigned directly.
        /// </summary>
        public void Copy(ICopyable elementACopier, CopyArgs copyArgs)
        {
            if (elementACopier as FileDownloadDTO == null)
            {
                throw new InterneException("Type inconnu a copier !" + elementACopier.GetType() + "ne peut pas etre affecte a " + GetType());
            }
            FileDownloadDTO element = elementACopier as FileDownloadDTO;
            Id = element.Id;
            Nom = element.Nom;
            Guid = element.Guid;
        }
        #endregion

        /// <summary>
        /// Initialise les propriétés internes
        /// </summary>
        private void InitialiserProprietes()
        {
            // 0 matches the id field's declared ValeurParDefaut. The name and guid declare no
            // default and become null.
            Id = 0;
            Nom = null;
            Guid = null;
        }
        /// <summary>
        /// Identifiant de la classe 
        /// </summary>
        public string Cle => EnregistrerHelper.Global_SD_F_3;
    }
}
