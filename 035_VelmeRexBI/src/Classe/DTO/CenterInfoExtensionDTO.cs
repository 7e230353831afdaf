using System;
using System.Runtime.Serialization;
using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Interface;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using MyCore.FW.Classe;
using MyException.FW.Classe;

namespace VelmeRex.BI.Classe.DTO
{
    /// <summary>
    /// Represents a specialized data transfer object (DTO) containing information about an extension.
    /// </summary>
    [DataContract]
    [ClasseAutomatized(Cle = "CenterInfoExtension")]
    public sealed class CenterInfoExtensionDTO : ICopyable, IEnregistrable
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CenterInfoExtensionDTO"/> class.
        /// </summary>
        public CenterInfoExtensionDTO()
            : base()
        {
            Initialiser();
        }

        /// <summary>
        /// Gets or sets a value containing IdExtension.
        /// </summary>
        [DataMember(Name = "idExtension")]
        [ProprieteAutomatized(Cle = "idExtension", ValeurParDefaut = null)]
        public string IdExtension { get; set; }

        /// <summary>
        /// Gets or sets if the information is an extension;
        /// </summary>
        [DataMember(Name = "isExtension")]
        [ProprieteAutomatized(Cle = "isExtension", ValeurParDefaut = false)]
        public Boolean IsExtension { get; set; }

        /// <summary>
        /// Gets or sets if the information is expired licence extension;
        /// </summary>
        [DataMember(Name = "isLicenceLocativeExpired")]
        [ProprieteAutomatized(Cle = "isLicenceLocativeExpired", ValeurParDefaut = false)]
        public Boolean IsLicenceLocativeExpired { get; set; }

        /// <summary>
        /// Gets or sets if the information is a commercial;
        /// </summary>
        [DataMember(Name = "isLicenseCommercial")]
        [ProprieteAutomatized(Cle = "isLicenseCommercial", ValeurParDefaut = false)]
        public Boolean IsLicenseCommercial { get; set; }

        /// <summary>
        /// Gets or sets if the information is expired extension;
        /// </summary>
        [DataMember(Name = "isLicenseInactive")]
        [ProprieteAutomatized(Cle = "isLicenseInactive", ValeurParDefaut = false)]
        public Boolean IsLicenseInactive { get; set; }


        /// <summary>
        /// Gets or sets the info extension name;
        /// </summary>
        [DataMember(Name = "name")]
        [ProprieteAutomatized(Cle = "name", ValeurParDefaut = null)]
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the info extension contact mail;
        /// </summary>
        [DataMember(Name = "contactExtension")]
        [ProprieteAutomatized(Cle = "contactExtension", ValeurParDefaut = null)]
        public string ContactExtension { get; set; }

        /// <inheritdoc cref="ICopyable.CreerInstance"/>
        public ICopyable CreerInstance()
        {
            return new CenterInfoExtensionDTO();
        }

        /// <inheritdoc cref="IEnregistrable.Charger"/>
        public RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, Boolean isChargerDepuisGray)
        {
            // Resets every field before reading, so a reused instance keeps no value from an
            // earlier load when a key is missing.
            this.Initialiser();

            // Nothing below adds an error, so this method always returns a result with an empty
            // error list.
            var retour = new RetourAvecListErreur();
            // The three string fields are read with no default and so take the lookup's own
            // default when absent, the same null that Initialiser sets.
            IdExtension = groupe.GetProprieteAndRemove(nameof(IdExtension));
            IsExtension = groupe.GetProprieteAndRemove(nameof(IsExtension), defaultValue: false);
            // The licence flags are read one by one, so any mix may load, for example commercial
            // and inactive together; nothing here checks that they agree.
            IsLicenceLocativeExpired = groupe.GetProprieteAndRemove(nameof(IsLicenceLocativeExpired), defaultValue: false);
            IsLicenseCommercial = groupe.GetProprieteAndRemove(nameof(IsLicenseCommercial), defaultValue: false);
            IsLicenseInactive = groupe.GetProprieteAndRemove(nameof(IsLicenseInactive), defaultValue: false);
            Name = groupe.GetProprieteAndRemove(nameof(Name));
            ContactExtension = groupe.GetProprieteAndRemove(nameof(ContactExtension));
            return retour;
        }

        /// <inheritdoc cref="IEnregistrable.Enregistrer"/>
        public void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
        {
            // Each key is the property name; renaming a property changes the stored key, and
            // values saved under the old name are no longer found by Charger.
            groupe.AjouterValeur(this.IdExtension, nameof(this.IdExtension));
            // The false defaults here must match those given in Charger so a flag saved as its
            // default loads back the same.
            groupe.AjouterValeur(this.IsExtension, nameof(this.IsExtension), defaut: false);
            groupe.AjouterValeur(this.IsLicenceLocativeExpired, nameof(this.IsLicenceLocativeExpired), defaut: false);
            groupe.AjouterValeur(this.IsLicenseCommercial, nameof(this.IsLicenseCommercial), defaut: false);
            groupe.AjouterValeur(this.IsLicenseInactive, nameof(this.IsLicenseInactive), defaut: false);
            groupe.AjouterValeur(this.Name, nameof(this.Name));
            groupe.AjouterValeur(this.ContactExtension, nameof(this.ContactExtension));
        }

        /// <inheritdoc cref="ICopyable.Copy"/>
        public void Copy(ICopyable elementACopier, CopyArgs copyArgs)
        {
            // There is no base class to copy from, so the type check runs before any field changes
            // and a failed copy leaves this instance untouched.
            if (elementACopier is not CenterInfoExtensionDTO other)
            {
                // A null elementACopier fails the match too, and GetType on it then throws instead
                // of this message.
                throw new InterneException(nameof(elementACopier) + " de type " + elementACopier.GetType() + " n'est pas du type " + this.GetType());
            }

            // The string fields are copied as references; both instances then share the same
            // string values.
            this.IdExtension = other.IdExtension;
            this.IsExtension = other.IsExtension;
            this.IsLicenceLocativeExpired = other.IsLicenceLocativeExpired;
            this.IsLicenseCommercial = other.IsLicenseCommercial;
            this.IsLicenseInactive = other.IsLicenseInactive;
            this.Name = other.Name;
            this.ContactExtension = other.ContactExtension;
        }

        /// <summary>
        /// Initialise la classe.
        /// </summary>
        private void Initialiser()
        {
            this.IdExtension = null;
            this.IsExtension = false;
            this.IsLicenceLocativeExpired = false;
            this.IsLicenseCommercial = false;
            this.IsLicenseInactive = false;
            this.Name = null;
            this.ContactExtension = null;
        }

        /// <inheritdoc cref="IEnregistrable.Cle"/>
        public string Cle => nameof(CenterInfoExtensionDTO);
    }
}
