using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Interface;

using MyException.FW.Classe;
using MyPersistance.FW.Persistance.Classe;
using MyCore.FW.Classe;
using MyPersistance.FW.Persistance.Interface;

using System.Runtime.Serialization;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Classe;

namespace VelmeRex.BI.Classe.DTO
{
    using NomCle = Nom;

    /// <summary>
    /// champs de condition
    /// </summary>
    [DataContract]
    [ClasseAutomatized(Cle = "CenterChampCondition")]
    public sealed class CenterChampConditionDTO : CenterChampDTO, ICopyable, IEnregistrable
    {
        #region Attributs privées

        /// <summary>
        /// type
        /// </summary>
        /// <value>Le type.</value>
        [DataMember(Name = "type")]
        [ProprieteAutomatized(Cle = "type", ValeurParDefaut = default(EnumChamp))]
        public EnumChamp Type { get; set; }

        #endregion Attributs privées

        #region Constructeurs

        /// <summary>
        /// Initializes a new instance of the <see cref="CenterChampConditionDTO"/> class.
        /// </summary>
        public CenterChampConditionDTO()
        {
            // Runs the override, which resets the base fields and sets Type to EnumChamp.Null.
            Initialiser();
        }

        #endregion Constructeurs

        #region ICopyable implementation

        /// <summary>
        /// Creer the instance.
        /// </summary>
        public override ICopyable CreerInstance()
        {
            return new CenterChampConditionDTO();
        }

        #endregion ICopyable implementation

        #region IEnregistrable implementation

        /// <summary>
        /// Charger the specified groupe, args and isChargerDepuisGray.
        /// </summary>
        /// <param name="groupe">Groupe.</param>
        /// <param name="args">Arguments.</param>
        /// <param name="isChargerDepuisGray">If set to <c>true</c> is charger depuis gray.</param>
        public override RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
        {
            // Errors from the base load are returned directly; this list is returned empty on
            // success.
            RetourAvecListErreur retour = new RetourAvecListErreur();

            // The base load resets the instance and reads name, id and mask before Type is read.
            RetourAvecListErreur pRetour = base.Charger(groupe, args, isChargerDepuisGray);
            if (!pRetour.IsOperationReussie)
            {
                return pRetour;
            }

            // A missing key gives EnumChamp.Null, the same value Initialiser sets.
            Type = groupe.GetProprieteAndRemove(NomCle.PROPRIETE_TYPE, null, default(EnumChamp));

            return retour;
        }

        /// <summary>
        /// Enregistrer the specified groupe and args.
        /// </summary>
        /// <param name="groupe">Groupe.</param>
        /// <param name="args">Arguments.</param>
        public override void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
        {
            // The base fields are written first, followed by Type with EnumChamp.Null as its
            // default.
            base.Enregistrer(groupe, args);

            groupe.AjouterValeur(Type, NomCle.PROPRIETE_TYPE, default(EnumChamp));
        }

        /// <summary>
        /// Gets the cle.
        /// </summary>
        /// <value>The cle.</value>
        public override string Cle => NomCle.CHAMP_CONDITION;

        /// <summary>
        /// Copy the specified elementACopier and copyArgs.
        /// </summary>
        /// <param name="elementACopier">Element a copie.</param>
        /// <param name="copyArgs">Copy arguments.</param>
        public override void Copy(ICopyable elementACopier, CopyArgs copyArgs)
        {
            // The base copy validates the type and copies the base fields before this type check
            // runs.
            base.Copy(elementACopier, copyArgs);

            if ((elementACopier is not CenterChampConditionDTO copieChampChart))
            {
                throw new InterneException(ExceptionMessage.CONVERSION_ICOPIABLE_IMPOSSIBLE + elementACopier.GetType() + ExceptionMessage.VERS + GetType());
            }

            // Only Type is copied here; the other fields were copied by the base.
            Type = copieChampChart.Type;
        }

        /// <summary>
        /// Initialiser this instance.
        /// </summary>
        protected override void Initialiser()
        {
            base.Initialiser();

            Type = default(EnumChamp);
        }

        #endregion IEnregistrable implementation
    }
}
