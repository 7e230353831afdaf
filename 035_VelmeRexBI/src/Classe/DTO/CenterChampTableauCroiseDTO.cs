/*
 * Holds the pivot-table settings of a field on top of the fields inherited from CenterChampDTO: a
 * subtotal flag, a hyperlink, a field type, a total label and a visibility flag. Each lifecycle
 * method runs the base class version first and then handles only these five properties. Charger
 * reads them from a GroupePersistantDico, Enregistrer writes them there, Copy takes them from
 * another instance of the same type, and Initialiser resets them. The defaults are the same in all
 * three places: false, empty string, default(EnumChamp), null and false.
 */
using System;
using System.Runtime.Serialization;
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
    /// Represents a specialized data transfer object (DTO) containing information about a pivot table champ.
    /// </summary>
    [DataContract]
    [ClasseAutomatized(Cle = "CenterChampTableauCroise")]
    public sealed class CenterChampTableauCroiseDTO : CenterChampDTO, ICopyable, IEnregistrable
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CenterChampTableauCroiseDTO"/> class.
        /// </summary>
        public CenterChampTableauCroiseDTO()
            : base()
        {
            // Runs after the base constructor. Initialiser chains to base.Initialiser before
            // resetting the five properties here, so a new instance starts with the same values as
            // the defaults passed to Charger and Enregistrer.
            Initialiser();
        }

        /// <summary>
        /// Gets or sets a value containing HasSousTotal.
        /// </summary>
        [DataMember(Name = "hasSubTotal")]
        [ProprieteAutomatized(Cle = "hasSubTotal", ValeurParDefaut = false)]
        public Boolean HasSousTotal { get; set; }

        /// <summary>
        /// Gets or sets a value containing LienHypertexte.
        /// </summary>
        [DataMember(Name = "hyperlink")]
        [ProprieteAutomatized(Cle = "hyperlink", ValeurParDefaut = "")]
        public string LienHypertexte { get; set; }

        /// <summary>
        /// Gets or sets a value containing Type.
        /// </summary>
        [DataMember(Name = "type")]
        [ProprieteAutomatized(Cle = "type", ValeurParDefaut = default(EnumChamp))]
        public EnumChamp Type { get; set; }

        /// <summary>
        /// Gets or sets a value containing LibelleTotal.
        /// </summary>
        [DataMember(Name = "labelTotal")]
        [ProprieteAutomatized(Cle = "labelTotal", ValeurParDefaut = null)]
        public string LibelleTotal { get; set; }

        /// <summary>
        /// Gets or sets a value containing IsVisible.
        /// </summary>
        [DataMember(Name = "isVisible")]
        [ProprieteAutomatized(Cle = "isVisible", ValeurParDefaut = false)]
        public Boolean IsVisible { get; set; }

        /// <inheritdoc cref="ICopyable.CreerInstance"/>
        public override ICopyable CreerInstance()
        {
            return new CenterChampTableauCroiseDTO();
        }

        /// <inheritdoc cref="IEnregistrable.Charger"/>
        public override RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, Boolean isChargerDepuisGray)
        {
            var retour = new RetourAvecListErreur();

            // The base class loads its own properties first. If it reports a failure, its result
            // is returned and none of the five properties below are read.
            var r0 = base.Charger(groupe, args, isChargerDepuisGray);
            if (r0.IsOperationReussie is false) { return r0; }

            // Values are looked up under the C# property names (for example "HasSousTotal"), not
            // under the DataMember names such as "hasSubTotal". Renaming a property therefore
            // changes its persisted key.
            HasSousTotal = groupe.GetProprieteAndRemove(nameof(HasSousTotal), defaultValue: false);
            LienHypertexte = groupe.GetProprieteAndRemove(nameof(LienHypertexte), defaultValue: string.Empty);
            Type = groupe.GetProprieteAndRemove(nameof(Type), defaultValue: default(EnumChamp));
            // This is the only call without a default, which matches LibelleTotal being reset to
            // null rather than to a value.
            LibelleTotal = groupe.GetProprieteAndRemove(nameof(LibelleTotal));
            IsVisible = groupe.GetProprieteAndRemove(nameof(IsVisible), defaultValue: false);
            // On success this returns the fresh, empty result, not r0.
            return retour;
        }

        /// <inheritdoc cref="IEnregistrable.Enregistrer"/>
        public override void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
        {
            // The base properties are written into the same group before the five below, using the
            // same keys that Charger reads.
            base.Enregistrer(groupe, args);

            // Each default passed here matches the one Charger uses when reading the same key, so
            // a value written and then read back comes out unchanged.
            groupe.AjouterValeur(this.HasSousTotal, nameof(this.HasSousTotal), defaut: false);
            groupe.AjouterValeur(this.LienHypertexte, nameof(this.LienHypertexte), defaut: string.Empty);
            groupe.AjouterValeur(this.Type, nameof(this.Type), defaut: default(EnumChamp));
            groupe.AjouterValeur(this.LibelleTotal, nameof(this.LibelleTotal));
            groupe.AjouterValeur(this.IsVisible, nameof(this.IsVisible), defaut: false);
        }

        /// <inheritdoc cref="ICopyable.Copy"/>
        public override void Copy(ICopyable elementACopier, CopyArgs copyArgs)
        {
            // The base copy runs before the type check. If the source has the wrong type, the
            // inherited properties are already overwritten when the exception is thrown.
            base.Copy(elementACopier, copyArgs);

            if (elementACopier is not CenterChampTableauCroiseDTO other)
            {
                throw new InterneException(nameof(elementACopier) + " de type " + elementACopier.GetType() + " n'est pas du type " + this.GetType());
            }

            this.HasSousTotal = other.HasSousTotal;
            this.LienHypertexte = other.LienHypertexte;
            this.Type = other.Type;
            this.LibelleTotal = other.LibelleTotal;
            this.IsVisible = other.IsVisible;
        }

        /// <inheritdoc cref="CenterChampDTO.Initialiser"/>
        protected override void Initialiser()
        {
            // Resets the inherited state first, then the values below. These must stay in line
            // with the attribute defaults and the defaults in Charger.
            base.Initialiser();

            this.HasSousTotal = false;
            this.LienHypertexte = string.Empty;
            this.Type = default(EnumChamp);
            this.LibelleTotal = null;
            this.IsVisible = false;
        }

        /// <inheritdoc cref="IEnregistrable.Cle"/>
        public override string Cle => "CenterChampTableauCroise";
    }
}
