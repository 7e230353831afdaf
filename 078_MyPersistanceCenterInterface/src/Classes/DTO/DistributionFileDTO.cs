using GalroVik.FW.Helper;
using MyKernel.BI.Attribut;
using MyKernel.BI.BI;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyKernel.DataAccess;
using MyException.FW.Classe;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using System.Runtime.Serialization;

namespace MyPersistanceCenter.Interface.Classes.DTO
{
    /// <summary>
    /// The contract name and namespace must stay stable for exchange. Deserialization skips the
    /// constructor, so Initialiser does not run.
    /// </summary>
    [DataContract(Name = "DistributionFileDTO", Namespace = "TelbeZa.DataContract")]
    [ClasseAutomatized(Cle = "DistributionFile")]
    public sealed class DistributionFileDTO : ICopyable, IEnregistrable
    {
        /// <summary>
        /// Constructeur vide d'initialisaiton
        /// </summary>
        public DistributionFileDTO()
        {
            // All three strings start as null; no empty-string default is applied.
            Initialiser();
        }

        /// <summary>
        /// Contructeur avec chargement depuis dossier
        /// </summary>
        public DistributionFileDTO(string nom, string extension, string chemin) : this()
        {
            // Extension is assigned before the path, but the three values are independent of each
            // other.
            Nom = nom;
            Extension= extension;
            Chemin = chemin;
        }

        /// <summary>
        /// Name d'un fichier
        /// </summary>
        public string Nom
        {
            get { return _nom; }
            set { _nom = value; }
        }

        /// <summary>
        /// Chemin d'accès d'un dossier/fichier
        /// </summary>
        public string Chemin
        {
            get { return _chemin; }
            set { _chemin = value; }
        }

        /// <summary>
        /// Extension du fichier
        /// </summary>
        public string Extension
        {
            get { return _extension; }
            set { _extension = value; }
        }

        /// <summary>
        /// Créer une nouvelle instance de la même class
        /// </summary>
        public ICopyable CreerInstance()
        {
            return new DistributionFileDTO();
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
            // The group keys are FileName, FilePath and FileExtension, not the property names.
            // Initialiser runs first, so a missing key leaves null. Loading never adds an error,
            // so the result is always empty.
            Nom = groupe.GetProprieteAndRemove(DbAccess.FileName);
            Chemin = groupe.GetProprieteAndRemove(DbAccess.FilePath);
            Extension = groupe.GetProprieteAndRemove(DbAccess.FileExtension);
            return reponseChargement;
        }

        /// <summary>
        /// Enregistrer les propriétés dans un groupe persistant
        /// </summary>
        /// <param name="groupe">Groupe persistant alimenté avec les valeurs de l'objet.</param>
        public void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
        {
            // The write order mirrors Charger, and the keys must stay identical on both sides.
            groupe.AjouterValeur(Nom, DbAccess.FileName);
            groupe.AjouterValeur(Chemin, DbAccess.FilePath);
            groupe.AjouterValeur(Extension, DbAccess.FileExtension);
        }

        /// <summary>
        /// Copie les propriétés de l'objet passé en paramètre
        /// </summary>
        /// <param name="elementACopier">Element à copier</param>
        public void Copy(ICopyable elementACopier, CopyArgs copyArgs)
        {
            if (!(elementACopier is DistributionFileDTO element))
                throw new MyCore.FW.Classe.InterneException(DbAccess.CannotCopyClass + elementACopier.GetType() + DbAccess.ToType + GetType());
            // This copy is plain value assignment, since the class holds only strings.
            Nom = element.Nom;
            Chemin = element.Chemin;
            Extension = element.Extension;
        }

        /// <summary>
        /// Initialiser les attributs de la class
        /// </summary>
        private void Initialiser()
        {
            Nom = null;
            Chemin = null;
            Extension = null;
        }

        /// <summary>
        /// Here the automation attributes sit on the fields, not the properties. Their keys must
        /// match both the DataMember names and the DbAccess keys used in Charger and Enregistrer.
        /// </summary>
        [DataMember(Name = "FileName")]
        [ProprieteAutomatized(Cle = "FileName")]
        private string _nom;

        [DataMember(Name = "FilePath")]
        [ProprieteAutomatized(Cle = "FilePath")]
        private string _chemin;

        [DataMember(Name = "FileExtension")]
        [ProprieteAutomatized(Cle = "FileExtension")]
        private string _extension;

        /// <summary>
        /// This key identifies the persistence group for a distributed file.
        /// </summary>
        public string Cle => DbAccess.DistributionFileDTOCle;
    }
}
