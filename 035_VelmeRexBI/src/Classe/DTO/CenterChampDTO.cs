using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Interface;

using MyException.FW.Classe;
using MyPersistance.FW.Persistance.Interface;
using MyPersistance.FW.Persistance.Classe;
using MyCore.FW.Classe;

using System.Runtime.Serialization;

namespace VelmeRex.BI.Classe.DTO
{
    using NomCle = Nom;

    /// <summary>
    /// champs du tableau de bord
    /// </summary>
    [DataContract]
    [ClasseAutomatized(Cle = "CenterChamp")]
    public class CenterChampDTO : ICopyable, IEnregistrable
    {
        #region Attributs privées

        /// <summary>
        /// Gets or sets the nom.
        /// </summary>
        /// <value>The nom.</value>
        [DataMember(Name = "name")]
        [ProprieteAutomatized(Cle = "name", ValeurParDefaut = null)]
        public string? Nom { get; set; }

        /// <summary>
        /// Gets or sets the identifiant.
        /// </summary>
        /// <value>The identifiant.</value>
        [DataMember(Name = "id")]
        [ProprieteAutomatized(Cle = "id", ValeurParDefaut = null)]
        public string? Identifiant { get; set; }

        /// <summary>
        /// Gets or sets the masque.
        /// </summary>
        /// <value>The masque.</value>
        [DataMember(Name = "mask")]
        [ProprieteAutomatized(Cle = "mask", ValeurParDefaut = "$new CenterMasqueDTO()$", TypeDeCopie = EnumCasDeCopie.TypeDObjet)]
        public CenterMasqueDTO? Masque { get; set; }

        #endregion Attributs privées

        #region Constructeurs

        /// <summary>
        /// Initializes a new instance of the <see cref="CenterChampDTO"/> class.
        /// </summary>
        public CenterChampDTO()
        {
            // The call is virtual, so it runs a derived override before that class's own
            // constructor body.
            Initialiser();
        }

        #endregion Constructeurs

        #region ICopyable implementation

        /// <summary>
        /// Creer the instance.
        /// </summary>
        public virtual ICopyable CreerInstance()
        {
            return new CenterChampDTO();
        }

        #endregion ICopyable implementation

        #region IEnregistrable implementation

        /// <summary>
        /// Charger the specified groupe, args and isChargerDepuisGray.
        /// </summary>
        /// <param name="groupe">Groupe.</param>
        /// <param name="args">Arguments.</param>
        /// <param name="isChargerDepuisGray">If set to <c>true</c> is charger depuis gray.</param>
        public virtual RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
        {
            // Resetting gives a new Masque, so the mask below loads into a fresh object and not a
            // previous one.
            Initialiser();

            RetourAvecListErreur retour = new RetourAvecListErreur();

            // The value is removed from the group when read; a missing key leaves it null.
            Nom = groupe.GetProprieteAndRemove<string?>(NomCle.PROPRIETE_NOM, null, null);
            Identifiant = groupe.GetProprieteAndRemove<string?>(NomCle.PROPRIETE_ID, null, null);
            // The mask loads into the existing Masque instance, so Masque must be non-null;
            // Initialiser guarantees this.
            groupe.ChargerIEnregistrable(isChargerDepuisGray, args, Masque, NomCle.PROPRIETE_MASQUE);

            return retour;
        }

        /// <summary>
        /// Enregistrer the specified groupe and args.
        /// </summary>
        /// <param name="groupe">Groupe.</param>
        /// <param name="args">Arguments.</param>
        public virtual void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
        {
            groupe.AjouterValeur(Nom, NomCle.PROPRIETE_NOM, null);
            groupe.AjouterValeur(Identifiant, NomCle.PROPRIETE_ID, null);
            // The mask is written as a nested entry under its own key.
            groupe.AjouterIEnregistrable(args, Masque, false, NomCle.PROPRIETE_MASQUE);
        }

        /// <summary>
        /// Gets the cle.
        /// </summary>
        /// <value>The cle.</value>
        public virtual string Cle => NomCle.CHAMP;

        /// <summary>
        /// Copy the specified elementACopier.
        /// </summary>
        /// <param name="elementACopier">Element a copie.</param>
        public virtual void Copy(ICopyable elementACopier, CopyArgs copyArgs)
        {
            // The derived Copy methods rely on this check to reject unrelated types.
            if ((elementACopier is not CenterChampDTO copieChamp))
            {
                throw new InterneException(ExceptionMessage.CONVERSION_ICOPIABLE_IMPOSSIBLE + elementACopier.GetType() + ExceptionMessage.VERS + GetType());
            }

            Nom = copieChamp.Nom;
            Identifiant = copieChamp.Identifiant;
            // The source mask is copied into this object's own Masque, so the two fields never
            // share a mask.
            Masque.Copy(copieChamp.Masque, copyArgs);
        }

        /// <summary>
        /// Initialiser this instance.
        /// </summary>
        protected virtual void Initialiser()
        {
            Nom = null;
            Identifiant = null;
            // Masque is never null after a reset, unlike the other fields, because Charger and
            // Copy use it without a null check.
            Masque = new();
        }

        #endregion IEnregistrable implementation
    }
}
