/*
 * Carries one file execution record between data-contract serialization and the framework's
 * dictionary-based persistence. The record holds a name, version, description, optional execution
 * date, execution id, creator id and creator name. Charger resets every field through _Initialiser
 * and then reads each value from a GroupePersistantDico. Enregistrer writes the values back under
 * the same keys Charger reads, and Copy takes them from another instance of this exact type.
 * CreerInstance gives the framework a blank instance, and Cle returns "FileExecution", the same
 * key as the class attribute.
 */
using System;
using System.Runtime.Serialization;

using MyKernel.BI.Attribut;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;

using MyException.FW.Classe;
using MyCore.FW.Classe;

using MyKernel.BI.BI.Interface;

namespace MyPersistanceCenter.Interface.Classes.DTO
{
    /// <summary>
    /// FileExecution.
    /// </summary>
    [DataContract(Name = "FileExecutionDTO", Namespace = "TelbeZa.DataContract")]
    [ClasseAutomatized(Cle = "FileExecution")]
    public sealed class FileExecutionDTO : ICopyable
    , IEnregistrable
    {
        #region Attributs



[DataMember (Name = "IsNew"   )] 
private bool   _IsNew;

/// <summary>
/// The data-contract name here is "FileName", and so is the ProprieteAutomatized key, but Charger
/// and Enregistrer store this value under "Name"; serialized and persisted forms do not use the
/// same key for it.
/// </summary>
[DataMember (Name = "FileName"   )] 
private string _Name;

[DataMember (Name = "Version"   )] 
private string _Version;

[DataMember (Name = "Description"   )] 
private string _Description;

/// <summary>
/// Nullable so a record can exist without an execution date; Enregistrer writes no entry at all
/// while this is null.
/// </summary>
[DataMember (Name = "DateExecution"   )] 
private DateTime?  _DateExecution;

[DataMember (Name = "ExecutionId"   )] 
private int    _ExecutionId;

[DataMember (Name = "CreatorId"   )] 
private string _CreatorId;

/// <summary>
/// le nom de l'utilisateur est associé au {CreateurUtilisateurId}
/// </summary>
private string _CreatorName;
        #endregion

        #region Constructeurs

        /// <summary>
        /// Initialise une nouvelle instance de la classe <see cref="FileExecutionDTO"/>.
        /// </summary>
        public FileExecutionDTO()
        {
            // Puts every field at its default so a blank instance, such as the one CreerInstance
            // returns, starts in a known state.
            _Initialiser();
        }

        /// <summary>
        /// Initialise une nouvelle instance de la classe <see cref="FileExecutionDTO"/>.
        /// </summary>
        /// <param name="isNew">Nouveau</param>
        /// <param name="nom">Nom</param>
        /// <param name="version">Version</param>
        /// <param name="description">Description</param>
        /// <param name="dateExecution">Date d'execution</param>
        /// <param name="executionId">Identifiant d'execution</param>
        /// <param name="createurId">Identifiant du créateur.</param>
        public FileExecutionDTO(bool isNew, string nom, string version, string description,DateTime dateExecution,int executionId,string createurId) : this()
        {
        // Runs after the parameterless constructor through this(), so these assignments replace
        // the defaults; NomCreateur is not a parameter and stays null, and because dateExecution
        // is a non-nullable DateTime, an instance built here always has a date.
        IsNew = isNew;
Nom = nom;
Version = version;
Description = description;
DateExecution = dateExecution;
ExecutionId = executionId;
CreateurId = createurId;
        }
        #endregion

        #region Proprietes

        [ProprieteAutomatized (Cle = "IsNew" ,ValeurParDefaut = false)]
        public bool IsNew
        {
            get { return _IsNew; }
            set { _IsNew = value; }
        }

[ProprieteAutomatized (Cle = "FileName")]
        public string Nom
        {
            get { return _Name; }
            set { _Name = value; }
        }

[ProprieteAutomatized (Cle = "Version")]
        public string Version
        {
            get { return _Version; }
            set { _Version = value; }
        }

[ProprieteAutomatized (Cle = "Description")]
        public string Description
        {
            get { return _Description; }
            set { _Description = value; }
        }

[ProprieteAutomatized (Cle = "DateExecution" ,ValeurParDefaut = null)]
        public DateTime?  DateExecution
        {
            get { return _DateExecution; }
            set { _DateExecution = value; }
        }

[ProprieteAutomatized (Cle = "ExecutionId" ,ValeurParDefaut = 0)]
        public int    ExecutionId
        {
            get { return _ExecutionId; }
            set { _ExecutionId = value; }
        }

[ProprieteAutomatized (Cle = "CreatorId")]
        public string CreateurId
        {
            get { return _CreatorId; }
            set { _CreatorId = value; }
        }

/// <summary>
/// le nom de l'utilisateur est associé au {CreateurUtilisateurId}
/// </summary>
[ProprieteAutomatized(Cle = "CreatorName")]
public string NomCreateur
{
    // The backing field has no DataMember attribute, so data-contract serialization leaves the
    // creator name out; it moves only through Charger, Enregistrer and Copy.
    get => _CreatorName;
    set => _CreatorName = value;
}
        #endregion

        #region Methodes

        /// <summary>
        /// Cree une instance de la classe.
        /// </summary>
        public ICopyable CreerInstance()
        {
            return new FileExecutionDTO();
        }

        public RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
        {
            // Clears every value left by an earlier load or copy before the group is read.
            _Initialiser();

            var retour = new RetourAvecListErreur();

            // The typed reads pass an explicit fallback (false here, null for the date, 0 for
            // ExecutionId) equal to the default that _Initialiser sets.
            IsNew = groupe.GetProprieteAndRemove<bool>("IsNew", null, false);
Nom = groupe.GetProprieteAndRemove ("Name");
Version = groupe.GetProprieteAndRemove ("Version");
Description = groupe.GetProprieteAndRemove ("Description");
DateExecution = groupe.GetProprieteDateTimeAndRemove ("DateExecution",null);
ExecutionId = groupe.GetProprieteAndRemove<int> ("ExecutionId", null, 0);
CreateurId = groupe.GetProprieteAndRemove ("CreatorId");
NomCreateur = groupe.GetProprieteAndRemove ("CreatorName");
            

            // No step in this method adds to retour, so it comes back with no errors.
            return retour;
        }

        public void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
        {
            groupe.AjouterValeur<bool>(IsNew, "IsNew", false);
groupe.AjouterValeur (Nom, "Name");
groupe.AjouterValeur (Version, "Version");
groupe.AjouterValeur (Description, "Description");
                // With a null date, no "DateExecution" entry is written; Charger requests that key
                // with a null fallback.
                if (DateExecution.HasValue) groupe.AjouterValeur<DateTime>(DateExecution.Value, "DateExecution");
groupe.AjouterValeur<int> (ExecutionId, "ExecutionId", 0);
groupe.AjouterValeur (CreateurId, "CreatorId");
groupe.AjouterValeur (NomCreateur, "CreatorName");
        }

        public void Copy(ICopyable elementACopier, CopyArgs copyArgs)
        {
            // The as cast yields null for a source of any other type, which is rejected below with
            // an InterneException naming both types.
            var element = elementACopier as FileExecutionDTO;
            if (element == null)
            {
                throw new InterneException("impossible de copier un élement de type " + elementACopier.GetType() + " dans un élément de type " + GetType());
            }

            // Every property, NomCreateur included, is copied by plain assignment; the strings are
            // shared, which has no effect because strings are immutable.
            IsNew = element.IsNew;
Nom = element.Nom;
Version = element.Version;
Description = element.Description;
DateExecution = element.DateExecution;
ExecutionId = element.ExecutionId;
CreateurId = element.CreateurId;
NomCreateur = element.NomCreateur;
        }

        private void _Initialiser()
        {

IsNew = false;
Nom = null;
Version = null;
Description = null;
DateExecution = null;
ExecutionId = 0;
CreateurId = null;
NomCreateur = null;
        }

        #endregion

        #region ClasseAutomatisee

        public string Cle
        {
            // Returns the same key as the ClasseAutomatized attribute on the class.
            get { return "FileExecution"; }
        }
        #endregion

    }
}
