using GalroVik.FW.Helper;
using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Interface;
using MyKernel.DataAccess;
using MyException.FW.Classe;
using System;
using System.Collections.Generic;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Classe;
using System.Runtime.Serialization;

namespace MyPersistanceCenter.Interface.Classes.DTO
{
    /// <summary>
    /// The contract name and namespace must stay stable for data exchange. Deserialization bypasses
    /// Initialiser, so the lists may arrive as null.
    /// </summary>
    [DataContract(Name = "DistributionExecutionDTO", Namespace = "TelbeZa.DataContract")]
    [ClasseAutomatized(Cle = "DistributionExecution")]
    public sealed class DistributionExecutionDTO : ICopyable, IEnregistrable
    {
        /// <summary>
        /// Constructeur vide d'initialisaiton
        /// </summary>

        public DistributionExecutionDTO()
        {
            Initialiser();
        }

        /// <summary>
        /// Contructeur avec chargement depuis groupe de persistance binaire
        /// </summary>
        /// <param name="groupe">Grouep persistant contenant les informations</param>
        public DistributionExecutionDTO(GroupePersistantBinaire groupe)
            : this()
        {
            // The binary group is loaded with default arguments and marked as not coming from the
            // Gray cache.
            Charger(groupe.ToGroupePersistantDico(), EnumEnregistrerArgs.Defaut, false);
        }

        /// <summary>
        /// Contructeur avec chargement depuis les éléments de distribution
        /// </summary>
        public DistributionExecutionDTO(string id, string nom, string description, string pathCenter, bool isPublic) : this()
        { 
            Id= id;
            Nom= nom;
            Description= description;
            PathCenter= pathCenter;
            IsPublic= isPublic;
            // A run built from its fields always starts with an empty file list. Authors stay as
            // the empty list set by Initialiser.
            FileExecutionsDTO = new List<FileExecutionDTO>();
        }

        /// <summary>
        /// Identifiant de l'exécution
        /// </summary>
        [ProprieteAutomatized(Cle = "Id")]
        public string Id
        {
            get { return _id; }
            set { _id = value; }
        }

        /// <summary>
        /// Name de l'exécution
        /// </summary>
        [ProprieteAutomatized(Cle = "Name")]
        public string Nom
        {
            get { return _nom; }
            set { _nom = value; }
        }

        /// <summary>
        /// Description de l'exécution
        /// </summary>
        [ProprieteAutomatized(Cle = "Description")]
        public string Description
        {
            get { return _description; }
            set { _description = value; }
        }

        /// <summary>
        /// Chemin d'accès du fichier de rapport sur le center
        /// </summary>
        [ProprieteAutomatized(Cle = "PathCenter")]
        public string PathCenter
        {
            get { return _pathCenter; }
            set { _pathCenter = value; }
        }

        /// <summary>
        /// Indique si l'exécution est publique
        /// </summary>
        [ProprieteAutomatized(Cle = "IsPublic", ValeurParDefaut = false)]
        public bool IsPublic
        {
            get { return _isPublic; }
            set { _isPublic = value; }
        }

        /// <summary>
        /// Liste des fichiers d'un rapport
        /// </summary>
        [ProprieteAutomatized(Cle = "FileExecutions", ValeurParDefaut = "$_ => new FileExecutionDTO()$", TypeDeCopie = EnumCasDeCopie.ListeDObjet)]
        public List<FileExecutionDTO> FileExecutionsDTO
        {
            get { return _fileExecutionsDTO; }
            set => _fileExecutionsDTO = value;
        }

        /// <summary>
        /// Liste des auteurs d'un rapport
        /// </summary>
        [ProprieteAutomatized(Cle = "Authors", ValeurParDefaut = "$new List<string>()$", TypeDeCopie = EnumCasDeCopie.ListeDeTypeDeBase)]
        public List<string> Createurs
        {
            get { return _createurs; }
            set { _createurs = value; }
        }


        /// <summary>
        /// Indique si la distribution est mise en favoris par l'utilisateur
        /// </summary>
        [DataMember(Name = "IsFavori")]
        [ProprieteAutomatized(Cle = "IsFavori", ValeurParDefaut = false)]
        public bool IsFavori
        {
            get => _isFavori;
            set => _isFavori = value;
        }

        /// <summary>
        /// Créer une nouvelle instance de la même class
        /// </summary>
        public ICopyable CreerInstance()
        {
            return new DistributionExecutionDTO();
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
            // Initialiser runs first, so absent keys give null strings, false flags and empty
            // lists. Keys are read and removed in the same order Enregistrer writes them.
            Id = groupe.GetProprieteAndRemove(DbAccess.Id);
            Nom = groupe.GetProprieteAndRemove(DbAccess.Name);
            Description = groupe.GetProprieteAndRemove(DbAccess.Description);
            PathCenter = groupe.GetProprieteAndRemove(DbAccess.PathCenter);
            // The default false must equal the one in Enregistrer so a saved and reloaded flag
            // does not change.
            IsPublic = groupe.GetProprieteAndRemove(DbAccess.IsPublic, null, false);
            // File load errors are collected into the result, one new FileExecutionDTO per entry.
            reponseChargement.AddRange(groupe.GetListAndRemove(FileExecutionsDTO, isChargerDepuisGray, args, DbAccess.FileExecutions, null, str => new FileExecutionDTO()));
            // Authors are filled into the list Initialiser just created, not into a list left from
            // an earlier load.
            groupe.FillIListAndRemove(Createurs, DbAccess.Authors);
            // IsFavori is read last, matching its position in Enregistrer.
            IsFavori = groupe.GetProprieteAndRemove(DbAccess.IsFavori, null, false);

            return reponseChargement;
        }

        /// <summary>
        /// Enregistrer les propriétés dans un groupe persistant
        /// </summary>
        /// <param name="groupe">Groupe persistant alimenté avec les valeurs de l'objet.</param>
        public void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
        {
            groupe.AjouterValeur(Id, DbAccess.Id);
            groupe.AjouterValeur(Nom, DbAccess.Name);
            groupe.AjouterValeur(Description, DbAccess.Description);
            groupe.AjouterValeur(PathCenter, DbAccess.PathCenter);
            // The default false here must match the default used in Charger.
            groupe.AjouterValeur(IsPublic, DbAccess.IsPublic, false);
            groupe.AjouterFromList(args, FileExecutionsDTO, DbAccess.FileExecutions);
            // Authors are saved under the "Authors" key even though the property is named
            // Createurs.
            groupe.AjouterFromIList(Createurs, DbAccess.Authors);
            groupe.AjouterValeur(IsFavori, DbAccess.IsFavori, false);
        }

        /// <summary>
        /// Copie les propriétés de l'objet passé en paramètre
        /// </summary>
        /// <param name="elementACopier">Element à copier</param>
        public void Copy(ICopyable elementACopier, CopyArgs copyArgs)
        {
            if (!(elementACopier is DistributionExecutionDTO element))
                throw new MyCore.FW.Classe.InterneException(DbAccess.CannotCopyClass + elementACopier.GetType() + DbAccess.ToType + GetType());
            Id = element.Id;
            Nom = element.Nom;
            Description = element.Description;
            PathCenter = element.PathCenter;
            IsPublic = element.IsPublic;
            // Files are copied into this instance's own list, following the Object copy case.
            Cloneur.CopyList(FileExecutionsDTO, element.FileExecutionsDTO, copyArgs: copyArgs);
            // Authors get a new list, so the copy and the source never share the same author list.
            // A null source list gives an empty author list.
            Createurs = element.Createurs == null ? new List<string>() : new List<string>(element.Createurs);
            IsFavori = element.IsFavori;
        }

        /// <summary>
        /// Initialiser les attributs de la class
        /// </summary>
        private void Initialiser()
        {
            // The properties are set rather than the fields. These values are the defaults every
            // load starts from.
            Id = null;
            Nom = null;
            Description = null;
            PathCenter = null;
            IsPublic = false;
            FileExecutionsDTO = new List<FileExecutionDTO>();
            Createurs = new List<string>();
            IsFavori = false;
        }

        [DataMember(Name = "Id")]
        private string _id;
        [DataMember(Name = "Name")]
        private string _nom;
        [DataMember(Name = "Description")]
        private string _description;
        [DataMember(Name = "PathCenter")]
        private string _pathCenter;
        [DataMember(Name = "IsPublic")]
        private bool _isPublic;

        [DataMember(Name = "FileExecutions")]
        private List<FileExecutionDTO> _fileExecutionsDTO;

        /// <summary>
        /// The authors field has no DataMember, so authors are not part of the exchanged data
        /// contract.
        /// </summary>
        private List<string> _createurs;

        /// <summary>
        /// The field is not a data member; IsFavori is exchanged through the DataMember on its
        /// property instead.
        /// </summary>
        private bool _isFavori;

        /// <summary>
        /// This key identifies the persistence group for a run.
        /// </summary>
        public string Cle => DbAccess.DistributionExecutionDTOCle;
    }
}
