/*
 * Describes one stored file of an execution (ids, a guid string, a name, a storage path, a version
 * and a description) together with the list of RecipientFileDTO entries attached to it. Instances
 * of this type fill ExecutionDTO's Files list. Like the execution record, it moves between
 * data-contract fields, a GroupePersistantDico written by Enregistrer and read back by Charger
 * under matching EnregistrerHelper keys, and Copy between instances. The recipients nest one level
 * further through the group's list helpers and Cloneur.CopyList, the same way ExecutionDTO handles
 * its files.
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
    /// The ClasseAutomatized key is "DistributionCenterFile" rather than the class name. The Cle
    /// property returns a separate EnregistrerHelper constant.
    /// </summary>
    [ClasseAutomatized(Cle = "DistributionCenterFile")]
    [DataContract(Name = "FileDTO", Namespace = "TelbeZa.DataContract")]
    public sealed class FileDTO : ICopyable, IEnregistrable
    {
        [DataMember(Name = "Id")]
        private int m_Id;

        [DataMember(Name = "ExecutionId")]
        private int m_ExecutionId;

        /// <summary>
        /// The guid is held as a string, not a Guid, so it is stored, loaded and copied as text and
        /// may be null.
        /// </summary>
        [DataMember(Name = "FileGuid")]
        private string m_FileGuid;

        [DataMember(Name = "FileName")]
        private string m_FileName;

        [DataMember(Name = "PathCenter")]
        private string m_PathCenter;

        [DataMember(Name = "Version")]
        private string m_Version;

        [DataMember(Name = "Description")]
        private string m_Description;

        /// <summary>
        /// Both constructors, InitialiserProprietes and Charger each assign a new list here, so
        /// after any of them it is an empty list until it is filled.
        /// </summary>
        [DataMember(Name = "RecipientFiles")]
        private List<RecipientFileDTO> m_RecipientFiles;

        /// <summary>
        /// Resets every property, RecipientFiles included, through InitialiserProprietes.
        /// </summary>
        public FileDTO()
        {
            InitialiserProprietes();

            RecipientFiles = new List<RecipientFileDTO>();
        }

        /// <summary>
        /// Does not call InitialiserProprietes. It sets each scalar from its argument as given,
        /// null strings included, and creates the empty recipient list itself.
        /// </summary>
        public FileDTO(Int32 id, Int32 executionId, String fileGuid, String fileName, String pathCenter, String description, string version)
        {
            Id = id;
            ExecutionId = executionId;
            FileGuid = fileGuid;
            FileName = fileName;
            PathCenter = pathCenter;
            Description = description;
            Version = version;

            RecipientFiles = new List<RecipientFileDTO>();
        }

        #region Properties

        /// <summary>Obtient ou définit l'identifiant du fichier.</summary>
        /// <value>Identifiant du fichier .</value>
        [ProprieteAutomatized(Cle = "Id", ValeurParDefaut = 0)]
        public int Id
        {
            get { return m_Id; }
            set { m_Id = value; }
        }

        /// <summary>Obtient ou définit l'identifiant de l'exécution.</summary>
        /// <value>Identifiant de l'exécution.</value>
        [ProprieteAutomatized(Cle = "ExecutionId", ValeurParDefaut = 0)]
        public int ExecutionId
        {
            get { return m_ExecutionId; }
            set { m_ExecutionId = value; }
        }

        /// <summary>Obtient ou définit le guid du fichier.</summary>
        /// <value>Guid du fichier.</value>
        [ProprieteAutomatized(Cle = "FileGuid")]
        public string FileGuid
        {
            get { return m_FileGuid; }
            set { m_FileGuid = value; }
        }

        /// <summary>Obtient ou définit le nom du fichier.</summary>
        /// <value>Nom du fichier.</value>
        [ProprieteAutomatized(Cle = "FileName")]
        public string FileName
        {
            get { return m_FileName; }
            set { m_FileName = value; }
        }

        /// <summary>Obtient ou définit le chemin de stockage du fichier.</summary>
        /// <value>Chemin de stockage du fichier.</value>
        [ProprieteAutomatized(Cle = "PathCenter")]
        public string PathCenter
        {
            get { return m_PathCenter; }
            set { m_PathCenter = value; }
        }

        /// <summary>Obtient ou définit version du fichier.</summary>
        /// <value>Version du fichier.</value>
        [ProprieteAutomatized(Cle = "Version")]
        public string Version
        {
            get { return m_Version; }
            set { m_Version = value; }
        }

        /// <summary>Obtient ou définit la description du fichier.</summary>
        /// <value>Description du fichier.</value>
        [ProprieteAutomatized(Cle = "Description")]
        public string Description
        {
            get { return m_Description; }
            set { m_Description = value; }
        }

        /// <summary>Obtient ou définit la liste des destinataires du fichier.</summary>
        /// <value>Liste des destinataires du fichier.</value>
        [ProprieteAutomatized(Cle = "RecipientFiles", TypeDeCopie = EnumCasDeCopie.ListeDObjet, ValeurParDefaut = "$_ => new RecipientFileDTO()$")]
        public List<RecipientFileDTO> RecipientFiles
        {
            get { return m_RecipientFiles; }
            set { m_RecipientFiles = value; }
        }

        #endregion

        #region Implementation Interface ICopyable

        /// <summary>
        /// Returns an empty FileDTO, matching the factory shape that ExecutionDTO passes to
        /// GetListAndRemove.
        /// </summary>
        public ICopyable CreerInstance()
        {
            return new FileDTO();
        }

        /// <summary>
        /// Resets every property first, then reads and removes the seven scalars in the same order
        /// and under the same keys Enregistrer writes them. A value absent from the group is
        /// therefore whatever GetProprieteAndRemove yields, never a leftover from this instance's
        /// earlier state.
        /// </summary>
        public RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, Boolean isChargerDepuisGray)
        {
            InitialiserProprietes();
            RetourAvecListErreur retour = new RetourAvecListErreur();

            // Id uses the same constant as ExecutionDTO.Id, and FileGuid and FileName use the same
            // constants as FileDownloadDTO's Guid and Nom.
            Id = groupe.GetProprieteAndRemove<Int32>(EnregistrerHelper.Global_SD_F_149194753);
            ExecutionId = groupe.GetProprieteAndRemove<Int32>(EnregistrerHelper.Global_SD_F_749529079);
            FileGuid = groupe.GetProprieteAndRemove(EnregistrerHelper.Global_SD_F_1427564210);
            FileName = groupe.GetProprieteAndRemove(EnregistrerHelper.Global_SD_F_685138046);
            PathCenter = groupe.GetProprieteAndRemove(EnregistrerHelper.Global_SD_F_1934236954);
            Version = groupe.GetProprieteAndRemove(EnregistrerHelper.Global_SD_F_2015084506);
            Description = groupe.GetProprieteAndRemove(EnregistrerHelper.Global_SD_F_209674763);

            // Fills the newly created RecipientFiles list, building each element with the factory.
            // Its errors are the only ones this method returns.
            retour.AddRange(groupe.GetListAndRemove<RecipientFileDTO>(RecipientFiles, isChargerDepuisGray, args, EnregistrerHelper.Global_SD_F_1131374881, null, _ => new RecipientFileDTO()));

            return retour;
        }

        /// <summary>
        /// Writes all seven scalars unconditionally, null strings included, whereas ExecutionDTO
        /// skips its null date. It then writes the recipient list through AjouterFromList with the
        /// caller's args.
        /// </summary>
        public void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
        {
            groupe.AjouterValeur<Int32>(Id, EnregistrerHelper.Global_SD_F_149194753);
            groupe.AjouterValeur<Int32>(ExecutionId, EnregistrerHelper.Global_SD_F_749529079);
            groupe.AjouterValeur(FileGuid, EnregistrerHelper.Global_SD_F_1427564210);
            groupe.AjouterValeur(FileName, EnregistrerHelper.Global_SD_F_685138046);
            groupe.AjouterValeur(PathCenter, EnregistrerHelper.Global_SD_F_1934236954);
            groupe.AjouterValeur(Version, EnregistrerHelper.Global_SD_F_2015084506);
            groupe.AjouterValeur(Description, EnregistrerHelper.Global_SD_F_209674763);

            groupe.AjouterFromList<RecipientFileDTO>(args, RecipientFiles, EnregistrerHelper.Global_SD_F_1131374881);
        }

        /// <summary>
        /// Any type other than FileDTO raises an InterneException. The strings and ids are assigned
        /// directly. The recipients are copied into this instance's existing list by
        /// Cloneur.CopyList, using copyArgs.
        /// </summary>
        public void Copy(ICopyable elementACopier, CopyArgs copyArgs)
        {
            if (elementACopier as FileDTO == null)
            {
                throw new InterneException("Type inconnu a copier !" + elementACopier.GetType() + "ne peut pas etre affecte a " + GetType());
            }
            FileDTO element = elementACopier as FileDTO;
            Id = element.Id;
            ExecutionId = element.ExecutionId;
            FileGuid = element.FileGuid;
            FileName = element.FileName;
            PathCenter = element.PathCenter;
            Version = element.Version;
            Description = element.Description;

            Cloneur.CopyList<RecipientFileDTO>(RecipientFiles, element.RecipientFiles, copyArgs);
        }
        #endregion

        /// <summary>
        /// Both ids get 0, matching their declared ValeurParDefaut. The strings, which declare no
        /// default, become null, and RecipientFiles gets a new empty list.
        /// </summary>
        private void InitialiserProprietes()
        {
            Id = 0;
            ExecutionId = 0;
            FileGuid = null;
            FileName = null;
            PathCenter = null;
            Version = null;
            Description = null;
            RecipientFiles = new List<RecipientFileDTO>();
        }
        /// <summary>
        /// Identifiant de la classe 
        /// </summary>
        public string Cle => EnregistrerHelper.Global_SD_F_1;
    }
}
