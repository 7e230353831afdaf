/*
 * Describes a mask through two values: its kind (EnumMasqueDTO, MasqueTexte by default) and an
 * adaptive flag (false by default). The class has no base DTO and handles both values itself.
 * Charger resets the instance and then reads both values from a GroupePersistantDico, Enregistrer
 * writes them back with the same defaults, and Copy takes them from another CenterMasqueDTO. Its
 * persistence key is the class name.
 */
using System;
using System.Runtime.Serialization;
using VelmeRex.BI.Classe.DTO.Enum;
using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using MyCore.FW.Classe;
using MyException.FW.Classe;

namespace VelmeRex.BI.Classe.DTO
{
    /// <summary>
    /// Represents a specialized data transfer object (DTO) containing information about a masque.
    /// </summary>
    [DataContract]
    [ClasseAutomatized(Cle = "CenterMasque")]
    public sealed class CenterMasqueDTO : ICopyable, IEnregistrable
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CenterMasqueDTO"/> class.
        /// </summary>
        public CenterMasqueDTO()
            : base()
        {
            Initialiser();
        }

        /// <summary>
        /// Gets or sets the type of masque
        /// </summary>
        [DataMember(Name = "typeMask")]
        [ProprieteAutomatized(Cle = "typeMask", ValeurParDefaut = EnumMasqueDTO.MasqueTexte)]
        public EnumMasqueDTO TypeMasque { get; set; }

        /// <summary>
        /// Gets or sets a value containing IsAdaptatif.
        /// </summary>
        [DataMember(Name = "isAuto")]
        [ProprieteAutomatized(Cle = "isAuto", ValeurParDefaut = false)]
        public Boolean IsAdaptatif { get; set; }

        /// <inheritdoc cref="ICopyable.CreerInstance"/>
        public ICopyable CreerInstance()
        {
            return new CenterMasqueDTO();
        }

        /// <inheritdoc cref="IEnregistrable.Charger"/>
        public RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, Boolean isChargerDepuisGray)
        {
            // Puts the instance back to its freshly constructed state before reading, so a reused
            // instance keeps nothing from before.
            this.Initialiser();

            var retour = new RetourAvecListErreur();
            // If a key is absent, the default is used. For example, a group holding only
            // IsAdaptatif loads as TypeMasque = MasqueTexte.
            TypeMasque = groupe.GetProprieteAndRemove(nameof(TypeMasque), defaultValue: EnumMasqueDTO.MasqueTexte);
            IsAdaptatif = groupe.GetProprieteAndRemove(nameof(IsAdaptatif), defaultValue: false);

            // Nothing here adds an error, so the result is always the new, empty one.
            return retour;
        }

        /// <inheritdoc cref="IEnregistrable.Enregistrer"/>
        public void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
        {
            // Uses the same keys and defaults as Charger, so writing an instance and loading it
            // back restores both values.
            groupe.AjouterValeur(this.TypeMasque, nameof(this.TypeMasque), defaut: EnumMasqueDTO.MasqueTexte);
            groupe.AjouterValeur(this.IsAdaptatif, nameof(this.IsAdaptatif), defaut: false);
        }

        /// <inheritdoc cref="ICopyable.Copy"/>
        public void Copy(ICopyable elementACopier, CopyArgs copyArgs)
        {
            // A source of any other type stops the copy with an InterneException before either
            // value is assigned.
            if (elementACopier is not CenterMasqueDTO other)
            {
                throw new InterneException(nameof(elementACopier) + " de type " + elementACopier.GetType() + " n'est pas du type " + this.GetType());
            }

            this.TypeMasque = other.TypeMasque;
            this.IsAdaptatif = other.IsAdaptatif;
        }

        /// <summary>
        /// Initialise la classe.
        /// </summary>
        private void Initialiser()
        {
            this.TypeMasque = EnumMasqueDTO.MasqueTexte;
            this.IsAdaptatif = false;
        }

        /// <inheritdoc cref="IEnregistrable.Cle"/>
        public string Cle => nameof(CenterMasqueDTO);
    }
}
