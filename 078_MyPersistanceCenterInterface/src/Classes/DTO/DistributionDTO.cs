using GalroVik.FW.Diagnostics;
using GalroVik.FW.Helper;
using MyKernel.BI.Attribut;
using MyKernel.BI.BI;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyKernel.DataAccess;
using MyException.FW.Classe;
using System;
using System.Collections.Generic;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using System.Runtime.Serialization;

namespace MyPersistanceCenter.Interface.Classes.DTO
{
    /// <summary>
    /// The contract name and namespace are what exchanged data is matched on, so renaming the class
    /// or namespace must not change them. The data contract serializer does not run constructors,
    /// so a deserialized instance skips Initialiser and its lists can be null.
    /// </summary>
    [DataContract(Name = "DistributionDTO", Namespace = "TelbeZa.DataContract")]
    [ClasseAutomatized(Cle = "Distribution")]
    public sealed class DistributionDTO : ICopyable, IEnregistrable
    {
        /// <summary>
        /// Constructeur vide d'initialisaiton
        /// </summary>
        public DistributionDTO()
        {
            // The diagnostic spy is created before anything else, with tracking turned on only
            // when the persistent-object creation journal is active. Only this DTO registers one.
            _espionCG = EspionGC.Creer(this, EnumLogHelper.IsActived(EnumJournalDiagnostic.ObjetPersistantCreation));
            Initialiser();
            Executions = new List<ExecutionDTO>();
        }

        /// <summary>
        /// Contructeur avec chargement depuis groupe de persistance binaire
        /// </summary>
        /// <param name="groupe">Groupe persistant contenant les informations</param>
        public DistributionDTO(GroupePersistantBinaire groupe)
            : this()
        {
            // The binary group is converted to a dictionary group and loaded with default
            // arguments. The last argument says the values do not come from the Gray cache.
            Charger(groupe.ToGroupePersistantDico(), EnumEnregistrerArgs.Defaut, false);
        }

        /// <summary>
        /// Contructeur avec chargement depuis les éléments de distribution
        /// </summary>
        /// <param name="name">nom de la distribution</param>
        /// <param name="description">description de la distribution</param>
        /// <param name="distributionId">identifiant de la distribution</param>
        public DistributionDTO(string name, string description, string distributionId)
            : this()
        {
            Name = name;
            Description = description;
            DistributionId = distributionId;
            // The list is replaced by an empty one, so a distribution built from its name,
            // description and id always starts with no executions.
            Executions = new List<ExecutionDTO>();
        }

        /// <summary>
        /// Identifiant de la distribution
        /// </summary>
        [ProprieteAutomatized(Cle = "Id", ValeurParDefaut = 0)]
        public int Id
        {
            get { return _id; }
            set { _id = value; }
        }

        /// <summary>
        /// Identifiant de la distribution
        /// </summary>
        [ProprieteAutomatized(Cle = "DistributionId")]
        public string DistributionId
        {
            get { return _distributionId; }
            set { _distributionId = value; }
        }

        /// <summary>
        /// Nom de la distribution
        /// </summary>
        [ProprieteAutomatized(Cle = "Name")]
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        /// <summary>
        /// Description de la distribution
        /// </summary>
        [ProprieteAutomatized(Cle = "Description")]
        public string Description
        {
            get { return _description; }
            set { _description = value; }
        }

        /// <summary>
        /// Donne la liste des exécutions de la distribution
        /// </summary>
        [ProprieteAutomatized(Cle = "Executions", ValeurParDefaut = "$_ => new ExecutionDTO()$", TypeDeCopie = EnumCasDeCopie.ListeDObjet)]
        public List<ExecutionDTO> Executions
        {
            get => _executions;
            set => _executions = value;
        }

        /// <summary>
        /// Créer une nouvelle instance de la même class
        /// </summary>
        public ICopyable CreerInstance()
        {
            return new DistributionDTO();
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
            // Charger resets every field first, so a key missing from the group leaves the value
            // at its default (0 or null) and never keeps a previous value. Each key is read and
            // removed in the same order Enregistrer writes it.
            Id = groupe.GetProprieteAndRemove(DbAccess.Id, null, 0);
            DistributionId = groupe.GetProprieteAndRemove(DbAccess.DistributionId);
            Name = groupe.GetProprieteAndRemove(DbAccess.Name);
            Description = groupe.GetProprieteAndRemove(DbAccess.Description);
            // Executions are rebuilt into the freshly emptied list, one new ExecutionDTO per
            // entry. Their load errors are merged into the returned result instead of being
            // thrown.
            reponseChargement.AddRange(groupe.GetListAndRemove(Executions, isChargerDepuisGray, args, DbAccess.Executions, null, str => new ExecutionDTO()));
            return reponseChargement;
        }

        /// <summary>
        /// Enregistrer les propriétés dans un groupe persistant
        /// </summary>
        /// <param name="groupe">Groupe persistant alimenté avec les valeurs de l'objet.</param>
        public void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
        {
            // The default 0 passed here must match the one used in Charger, so that a saved and
            // reloaded Id comes back unchanged.
            groupe.AjouterValeur(Id, DbAccess.Id, 0);
            groupe.AjouterValeur(DistributionId, DbAccess.DistributionId);
            groupe.AjouterValeur(Name, DbAccess.Name);
            groupe.AjouterValeur(Description, DbAccess.Description);
            groupe.AjouterFromList(args, Executions, DbAccess.Executions);
        }

        /// <summary>
        /// Copie les propriétés de l'objet passé en paramètre
        /// </summary>
        /// <param name="elementACopier">Element à copier</param>
        public void Copy(ICopyable elementACopier, CopyArgs copyArgs)
        {
            // Copying from any other type throws. The message names both the source type and the
            // target type.
            if (!(elementACopier is DistributionDTO element))
                throw new MyCore.FW.Classe.InterneException(
                    DbAccess.CannotCopyClass + elementACopier.GetType() + DbAccess.ToType + GetType());
            Id = element.Id;
            DistributionId = element.DistributionId;
            Name = element.Name;
            Description = element.Description;
            // Executions are copied into this instance's own list rather than sharing the source
            // list reference, as the Object copy case on the property declares.
            Cloneur.CopyList(Executions, element.Executions, copyArgs: copyArgs);
        }

        /// <summary>
        /// Initialiser les attributs de la class
        /// </summary>
        private void Initialiser()
        {
            _id = 0;
            _distributionId = null;
            _name = null;
            _description = null;
            _executions = new List<ExecutionDTO>();
        }

        private readonly EspionGC _espionCG;

        /// <summary>
        /// The data contract serializes the private fields, not the properties. The member names
        /// are part of the exchange format and must stay in step with the keys in DbAccess.
        /// </summary>
        [DataMember(Name = "Id")]
        private int _id;

        [DataMember(Name = "DistributionId")]
        private string _distributionId;

        [DataMember(Name = "Name")]
        private string _name;

        [DataMember(Name = "Description")]
        private string _description;

        [DataMember(Name = "Executions")]
        private List<ExecutionDTO> _executions;

        /// <summary>
        /// This key identifies the persistence group for a distribution.
        /// </summary>
        public string Cle => DbAccess.DistributionDTOCle;
    }
}
