/*
 * Holds the Active Directory switch and the domain name of a configuration that can be persisted
 * and copied. Charger clears the domain and the initialised flag. It then reads each value from
 * the persistence group only when its key pair is present, and finally marks the object
 * initialised through MettreAJourEclClient. Enregistrer writes both values back under one key
 * each, and Copy transfers all three fields from another instance of the same type.
 */
using System;
using MyCore.FW.Classe;
using MyException.FW.Classe;
using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Interface;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;

namespace MyKernel.BI.BI.Classe
{
    [ClasseAutomatized(
        Cle = "",
        HasPostCharger = true)]
    public sealed class ConfigurationActiveDirectory : 
        ICopyable,
        IEnregistrable
    {

        /// <summary>
        /// Neither Initialiser nor Charger resets this flag, so a group without its key leaves the
        /// previous value in place; a new instance starts at false.
        /// </summary>
        [ProprieteAutomatized(
        Cle = "IsAD",
        CleGray = "IsActiveDirectory",
        TypeDeCopie = EnumCasDeCopie.TypeDeBase,
        IsInitialiser = false,
        IsChargerSiPropExiste = true)]
        public bool IsActiveDirectory { get; set; }

        [ProprieteAutomatized(
        Cle = "Domain",
        CleGray = "Domaine",
        TypeDeCopie = EnumCasDeCopie.TypeDeBase,
        IsChargerSiPropExiste = true)]
        public string? Domaine { get; set; }

        /// <summary>
        /// Only MettreAJourEclClient sets this flag to true; Copy and the resets can also change
        /// it. It is not persistent, so Enregistrer never writes it.
        /// </summary>
        [ProprieteAutomatized(
        IsPersistant = false,
        TypeDeCopie = EnumCasDeCopie.TypeDeBase,
        ValeurParDefaut = false)]
        private bool m_IsInitialiser { get; set; }

        #region Methodes privees

        /// <summary>
        /// Runs at the end of Charger to mark the instance as loaded; the result it returns carries
        /// no errors.
        /// </summary>
        private RetourAvecListErreur MettreAJourEclClient()
        {
            m_IsInitialiser = true;
            return new RetourAvecListErreur();
        }
        #endregion

        #region Methodes publiques
        public ICopyable CreerInstance() => new ConfigurationActiveDirectory();
        #endregion
        #region Constructeurs
        public ConfigurationActiveDirectory()
        {
            Initialiser();
        }

        public RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
        {
            // Clears the domain before reading, so a group without a domain entry leaves Domaine
            // null rather than keeping an older value.
            Domaine = null;
            m_IsInitialiser = false;

            RetourAvecListErreur retour = new();
            // GetProprieteAndRemove consumes the entry, so the group passed on afterwards no
            // longer holds these values.
            if(groupe.Contains(StringCatalog.arw(-2049172509), StringCatalog.arw(-2049172504)))
                IsActiveDirectory = groupe.GetProprieteAndRemove<bool>(StringCatalog.arw(-2049172509), StringCatalog.arw(-2049172504), false);
            if(groupe.Contains(StringCatalog.arw(-2049172608), StringCatalog.arw(-2049172557)))
                Domaine = groupe.GetProprieteAndRemove(StringCatalog.arw(-2049172608), StringCatalog.arw(-2049172557), null);
            
            RetourAvecListErreur retour1 = MettreAJourEclClient();
            if(!retour1.IsOperationReussie)
                retour.AddRange(retour1);
            
            return retour;
        }

        public void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
        {
            groupe.AjouterValeur(IsActiveDirectory, StringCatalog.arw(-2049172509));
            groupe.AjouterValeur(Domaine, StringCatalog.arw(-2049172608));
        }
        public void Copy(ICopyable elementACopier, CopyArgs copyArgs)
        {
            // Only a ConfigurationActiveDirectory source is accepted; any other ICopyable raises
            // an internal exception built from both type names.
            if(elementACopier is not ConfigurationActiveDirectory elementSource)
                throw new InterneException(StringCatalog.arw(-2049177044) + elementACopier.GetType() + StringCatalog.arw(-2049176684) + GetType());

            IsActiveDirectory = elementSource.IsActiveDirectory;
            Domaine = elementSource.Domaine;
            m_IsInitialiser = elementSource.m_IsInitialiser;
        }
        #endregion

        public string Cle => string.Empty;

        private void Initialiser()
        {
            Domaine = null;
            m_IsInitialiser = false;
        }
    }
}
