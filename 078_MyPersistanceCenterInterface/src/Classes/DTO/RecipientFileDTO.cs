/*
 * Describes one recipient of a file: a record id, file id, user id, login and new flag, plus the
 * list of downloads recorded for that recipient. The scalar values are read, written and copied
 * one at a time. Downloads is handled as a nested list: Charger passes it to GetListAndRemove with
 * a factory for blank DownloadDTO items and collects that call's errors. Enregistrer writes the
 * list with AjouterFromList, and Copy hands it to Cloneur.CopyList. The constructors and
 * _Initialiser each leave Downloads as a new empty list.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

using MyKernel.BI.Attribut;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;

using MyException.FW.Classe;
using MyCore.FW.Classe;

using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;

namespace MyPersistanceCenter.Interface.Classes.DTO
{
    /// <summary>
    /// RecipientFile.
    /// </summary>
    [DataContract(Name = "RecipientFileDTO", Namespace = "TelbeZa.DataContract")]
    [ClasseAutomatized(Cle = "RecipientFile")]
    public sealed class RecipientFileDTO : ICopyable
    , IEnregistrable
    {
        #region Attributs



[DataMember (Name = "Id"   )] 
private int    _Id;

[DataMember (Name = "FileId"   )] 
private int    _FileId;

[DataMember (Name = "UserId"   )] 
private string _UserId;

[DataMember (Name = "Login"   )] 
private string _Login;

[DataMember (Name = "IsNew"   )] 
private bool   _IsNew;

/// <summary>
/// Charger and Copy pass this list object to framework helpers instead of assigning the property,
/// so each instance keeps its own list.
/// </summary>
[DataMember (Name = "Downloads"   )] 
private List<DownloadDTO> _Downloads;
        #endregion

        #region Constructeurs

        /// <summary>
        /// Initialise une nouvelle instance de la classe <see cref="RecipientFileDTO"/>.
        /// </summary>
        public RecipientFileDTO()
        {
            _Initialiser();

            Downloads = new List<DownloadDTO>();
        }

        /// <summary>
        /// Initialise une nouvelle instance de la classe <see cref="RecipientFileDTO"/>.
        /// </summary>
        /// <param name="id">Identifiant</param>
        /// <param name="fileId">Identifiant du fichier</param>
        /// <param name="userId">Identifiant d'utilisateur</param>
        /// <param name="login">Identifiant de connexion</param>
        /// <param name="isNew">Nouveau</param>
        public RecipientFileDTO(int id, int fileId, string userId, string login, bool isNew) : this()
        {
        // These assignments replace the defaults set through this(); Downloads starts empty.
        Id = id;
FileId = fileId;
UserId = userId;
Login = login;
IsNew = isNew;

Downloads = new List<DownloadDTO>();
        }
        #endregion

        #region Proprietes

        [ProprieteAutomatized (Cle = "Id" ,ValeurParDefaut = 0)]
        public int Id
        {
            get { return _Id; }
            set { _Id = value; }
        }

[ProprieteAutomatized (Cle = "FileId" ,ValeurParDefaut = 0)]
        public int FileId
        {
            get { return _FileId; }
            set { _FileId = value; }
        }

[ProprieteAutomatized (Cle = "UserId")]
        public string UserId
        {
            get { return _UserId; }
            set { _UserId = value; }
        }

[ProprieteAutomatized (Cle = "Login")]
        public string Login
        {
            get { return _Login; }
            set { _Login = value; }
        }

[ProprieteAutomatized (Cle = "IsNew" ,ValeurParDefaut = false)]
        public bool IsNew
        {
            get { return _IsNew; }
            set { _IsNew = value; }
        }

/// <summary>
/// ListeDObjet marks the property as a list of objects for automated copying; the default value
/// text names the same new DownloadDTO() factory that Charger passes to GetListAndRemove.
/// </summary>
[ProprieteAutomatized (Cle = "Downloads" ,TypeDeCopie = EnumCasDeCopie.ListeDObjet, ValeurParDefaut = "$_ => new DownloadDTO()$")]
        public List<DownloadDTO> Downloads
        {
            get { return _Downloads; }
            set { _Downloads = value; }
        }
        #endregion

        #region Methodes

        /// <summary>
        /// Cree une instance de la classe.
        /// </summary>
        public ICopyable CreerInstance()
        {
            return new RecipientFileDTO();
        }

        public RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
        {
            // Besides resetting the scalars, this hands GetListAndRemove a fresh empty list rather
            // than one still holding items from an earlier load.
            _Initialiser();

            var retour = new RetourAvecListErreur();

            Id = groupe.GetProprieteAndRemove<int> ("Id", null, 0);
FileId = groupe.GetProprieteAndRemove<int> ("FileId", null, 0);
UserId = groupe.GetProprieteAndRemove ("UserId");
Login = groupe.GetProprieteAndRemove ("Login");
IsNew = groupe.GetProprieteAndRemove<bool>("IsNew", null, false);
            // This is the only step whose errors reach the caller: whatever GetListAndRemove
            // returns is appended to retour. args and isChargerDepuisGray are passed through
            // unchanged, and the factory ignores its argument and always yields a blank
            // DownloadDTO.
            retour.AddRange(groupe.GetListAndRemove(Downloads, isChargerDepuisGray, args, "Downloads", null, (c) => new DownloadDTO()));
            return retour;
        }

        public void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
        {
            groupe.AjouterValeur<int> (Id, "Id", 0);
groupe.AjouterValeur<int> (FileId, "FileId", 0);
groupe.AjouterValeur (UserId, "UserId");
groupe.AjouterValeur (Login, "Login");
groupe.AjouterValeur<bool>(IsNew, "IsNew", false);
            // Writes the list under "Downloads", the key Charger reads it back from, passing args
            // through.
            groupe.AjouterFromList(args, Downloads, "Downloads");
        }

        public void Copy(ICopyable elementACopier, CopyArgs copyArgs)
        {
            // A source of another type casts to null and triggers the InterneException below.
            var element = elementACopier as RecipientFileDTO;
            if (element == null)
            {
                throw new InterneException("impossible de copier un élement de type " + elementACopier.GetType() + " dans un élément de type " + GetType());
            }

            Id = element.Id;
FileId = element.FileId;
UserId = element.UserId;
Login = element.Login;
IsNew = element.IsNew;
            // The list is copied through Cloneur.CopyList with copyArgs instead of being assigned,
            // so this instance does not take a reference to the source's list.
            Cloneur.CopyList(Downloads, element.Downloads, copyArgs);
        }

        private void _Initialiser()
        {

Id = 0;
FileId = 0;
UserId = null;
Login = null;
IsNew = false;
Downloads = new List<DownloadDTO>();
        }

        #endregion

        #region ClasseAutomatisee

        public string Cle
        {
            // Returns the same key as the ClasseAutomatized attribute on the class.
            get { return "RecipientFile"; }
        }
        #endregion

    }
}
