/*
 * Holds one version's history entry: a version string, its description and the list of executions
 * recorded for that version. The scalar values are read and written by key. The Executions list is
 * loaded through GetListAndRemove with a factory for blank ExecutionsHistoryCenterDTO items, saved
 * with AjouterFromList and copied with Cloneur.CopyList. _Initialiser runs from the parameterless
 * constructor and again at the start of Charger, so Executions is a fresh empty list before any
 * load.
 */
using System;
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
    /// VersionsHistoryCenter.
    /// </summary>
    [DataContract(Name = "VersionsHistoryCenterDTO", Namespace = "TelbeZa.DataContract")]
    [ClasseAutomatized(Cle = "VersionsHistoryCenter")]
    public sealed class VersionsHistoryCenterDTO : ICopyable
    , IEnregistrable
    {
        #region Attributs



[DataMember (Name = "Version"   )] 
private string _Version;

[DataMember (Name = "Description"   )] 
private string _Description;

[DataMember (Name = "Executions"   )] 
private List<ExecutionsHistoryCenterDTO> _Executions;
        #endregion

        #region Constructeurs

        /// <summary>
        /// Initialise une nouvelle instance de la classe <see cref="VersionsHistoryCenterDTO"/>.
        /// </summary>
        public VersionsHistoryCenterDTO()
        {
            _Initialiser();
        }

        /// <summary>
        /// Initialise une nouvelle instance de la classe <see cref="VersionsHistoryCenterDTO"/>.
        /// </summary>
        /// <param name="version">Version</param>
        /// <param name="description">Description</param>
        public VersionsHistoryCenterDTO(string version, string description) : this()
        {
        // Only the version and description can be given; the execution list starts empty.
        Version = version;
Description = description;

Executions = new List<ExecutionsHistoryCenterDTO>();
        }
        #endregion

        #region Proprietes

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

/// <summary>
/// ListeDObjet marks Executions as a list of objects for automated copying; the default value text
/// names the same factory Charger uses.
/// </summary>
[ProprieteAutomatized (Cle = "Executions" ,TypeDeCopie = EnumCasDeCopie.ListeDObjet, ValeurParDefaut = "$_ => new ExecutionsHistoryCenterDTO()$")]
        public List<ExecutionsHistoryCenterDTO> Executions
        {
            get { return _Executions; }
            set { _Executions = value; }
        }
        #endregion

        #region Methodes

        /// <summary>
        /// Cree une instance de la classe.
        /// </summary>
        public ICopyable CreerInstance()
        {
            return new VersionsHistoryCenterDTO();
        }

        public RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
        {
            // Resets the scalars and replaces Executions with an empty list, so nothing from an
            // earlier load is kept.
            _Initialiser();

            var retour = new RetourAvecListErreur();

            Version = groupe.GetProprieteAndRemove ("Version");
Description = groupe.GetProprieteAndRemove ("Description");
            // Errors from loading the nested list are the only ones added to retour; the factory
            // always returns a blank ExecutionsHistoryCenterDTO whatever its argument.
            retour.AddRange(groupe.GetListAndRemove(Executions, isChargerDepuisGray, args, "Executions", null, (c) => new ExecutionsHistoryCenterDTO()));
            return retour;
        }

        public void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
        {
            groupe.AjouterValeur (Version, "Version");
groupe.AjouterValeur (Description, "Description");
            // Saves the list under "Executions", the key Charger reads.
            groupe.AjouterFromList(args, Executions, "Executions");
        }

        public void Copy(ICopyable elementACopier, CopyArgs copyArgs)
        {
            // Only another VersionsHistoryCenterDTO is accepted; any other type ends in the
            // InterneException below.
            var element = elementACopier as VersionsHistoryCenterDTO;
            if (element == null)
            {
                throw new InterneException("impossible de copier un élement de type " + elementACopier.GetType() + " dans un élément de type " + GetType());
            }

            Version = element.Version;
Description = element.Description;
            // The list is copied through Cloneur.CopyList with copyArgs rather than assigned, so
            // this instance keeps its own list object.
            Cloneur.CopyList(Executions, element.Executions, copyArgs);
        }

        private void _Initialiser()
        {

Version = null;
Description = null;
Executions = new List<ExecutionsHistoryCenterDTO>();
        }

        #endregion

        #region ClasseAutomatisee

        public string Cle
        {
            // Returns the same key as the ClasseAutomatized attribute on the class.
            get { return "VersionsHistoryCenter"; }
        }
        #endregion

    }
}
