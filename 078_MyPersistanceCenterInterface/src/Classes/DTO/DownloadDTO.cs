using System;
using GalroVik.FW.Helper;
using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Interface;
using MyKernel.DataAccess;
using MyKernel.BI.BI.Helper;

using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using MyException.FW.Classe;
using System.Runtime.Serialization;

namespace MyPersistanceCenter.Interface.Classes.DTO
{
    /// <summary>
    /// The contract name and namespace must stay stable for exchange. Deserialization bypasses
    /// Initialiser, so the defaults below only apply to constructed instances.
    /// </summary>
    [DataContract(Name = "DownloadDTO", Namespace = "TelbeZa.DataContract")]
    [ClasseAutomatized(Cle = "Download")]
    public sealed class DownloadDTO : ICopyable, IEnregistrable
    {
        /// <summary>
        /// Constructeur vide d'initialisaiton
        /// </summary>
        public DownloadDTO()
        {
            // DateTime.MinValue marks a download with no date. It is the same default used by the
            // attribute, Charger and Enregistrer.
            Initialiser();
            DateDownload = DateTime.MinValue;
        }

        /// <summary>
        /// Contructeur avec chargement depuis les éléments de téléchargement
        /// </summary>
        public DownloadDTO(int id, int recipientFileId, DateTime dateDownload) : this()
        {
            // An id of 0 is the "not set" value, and it is also the default used when saving and
            // loading.
            Id = id;
            RecipientFileId = recipientFileId;
            DateDownload = dateDownload;
        }

        /// <summary>
        /// Identifiant du téléchargement
        /// </summary>
        [ProprieteAutomatized(Cle = "Id", ValeurParDefaut = 0)]
        public int Id
        {
            get { return _id; }
            set { _id = value; }
        }

        /// <summary>
        /// Identifiant du fichier destinataire
        /// </summary>
        [ProprieteAutomatized(Cle = "RecipientFileId", ValeurParDefaut = 0)]
        public int RecipientFileId
        {
            get { return _recipientFileId; }
            set { _recipientFileId = value; }
        }

        /// <summary>
        /// Date du téléchargement
        /// </summary>
        [ProprieteAutomatized(Cle = "DateDownload", ValeurParDefaut = "$DateTime.MinValue$")]
        public DateTime DateDownload
        {
            get { return _dateDownload; }
            set { _dateDownload = value; }
        }

        /// <summary>
        /// Créer une nouvelle instance de la même class
        /// </summary>
        public ICopyable CreerInstance()
        {
            return new DownloadDTO();
        }

        /// <summary>
        /// Charger les propriétés à partir des groupes persistants
        /// </summary>
        /// <param name="groupe">Groupe contenant les valeurs à charger</param>
        /// <param name="isChargerDepuisGray">Indique si le chargement provient du Gray Cache</param>
        public RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
        {
            Initialiser();
            RetourAvecListErreur reponseChargement = new RetourAvecListErreur();
            // Initialiser runs first, so missing keys give 0, 0 and DateTime.MinValue. The date
            // uses its own DateTime reader with the same MinValue default.
            Id = groupe.GetProprieteAndRemove(DbAccess.Id, null, 0);
            RecipientFileId = groupe.GetProprieteAndRemove(DbAccess.RecipientFileId, null, 0);
            DateDownload = groupe.GetProprieteDateTimeAndRemove(DbAccess.DateDownload, null, DateTime.MinValue);
            return reponseChargement;
        }

        /// <summary>
        /// Enregistrer les propriétés dans un groupe persistant
        /// </summary>
        /// <param name="groupe">Groupe persistant alimenté avec les valeurs de l'objet.</param>
        public void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
        {
            // The defaults 0, 0 and DateTime.MinValue must equal those in Charger. For example, a
            // record with no date saved with MinValue must reload as MinValue.
            groupe.AjouterValeur(Id, DbAccess.Id, 0);
            groupe.AjouterValeur(RecipientFileId, DbAccess.RecipientFileId, 0);
            groupe.AjouterValeur(DateDownload, DbAccess.DateDownload, DateTime.MinValue);
        }

        /// <summary>
        /// Copie les propriétés de l'objet passé en paramètre
        /// </summary>
        /// <param name="elementACopier">Element à copier</param>
        public void Copy(ICopyable elementACopier, CopyArgs copyArgs)
        {
            // Copying from any other type throws, and the message names both types.
            if (!(elementACopier is DownloadDTO element))
                throw new MyCore.FW.Classe.InterneException(DbAccess.CannotCopyClass + elementACopier.GetType() + DbAccess.ToType + GetType());
            Id = element.Id;
            RecipientFileId= element.RecipientFileId;
            DateDownload = element.DateDownload;

        }

        /// <summary>
        /// Initialiser les attributs de la class
        /// </summary>
        private void Initialiser()
        {
            Id = 0;
            RecipientFileId = 0;
            DateDownload = DateTime.MinValue;
        }

        /// <summary>
        /// Private fields carry the data contract. Their member names must match the DbAccess keys
        /// so exchange and persistence stay aligned.
        /// </summary>
        [DataMember(Name = "Id")]
        private int _id;

        [DataMember(Name = "RecipientFileId")]
        private int _recipientFileId;

        [DataMember(Name = "DateDownload")]
        private DateTime _dateDownload;
        /// <summary>
        /// This key identifies the persistence group for a download record.
        /// </summary>
        public string Cle => DbAccess.DownloadDTOCle;
    }
}
