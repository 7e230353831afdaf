using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Interface;

using MyException.FW.Classe;
using MyPersistance.FW.Persistance.Interface;
using MyPersistance.FW.Persistance.Classe;
using MyCore.FW.Classe;

using System.Runtime.Serialization;

namespace VelmeRex.BI.Classe.DTO
{
    /// <summary>
    /// identidiant de calcul
    /// </summary>
    [DataContract]
    [ClasseAutomatized(Cle = "CalculId")]
    public sealed class CalculIdDTO : ICopyable, IEnregistrable
    {
        #region Attributs privées

        /// <summary>
        /// id de calcul
        /// </summary>
        /// <value>The calcul identifiant.</value>
        [DataMember(Name = "calulId")]
        [ProprieteAutomatized(Cle = "calulId", ValeurParDefaut = null)]
        public string? CalculId { get; set; }

        #endregion Attributs privées

        #region Constructeurs

        /// <summary>
        /// Initializes a new instance of the <see cref="CalculIdDTO"/> class.
        /// </summary>
        public CalculIdDTO()
        {
            // A new identifier has a null CalculId, the same as one loaded from a group without
            // the key.
            Initialiser();
        }

        #endregion Constructeurs

        #region ICopyable implementation

        /// <summary>
        /// Creer the instance.
        /// </summary>
        public ICopyable CreerInstance()
        {
            return new CalculIdDTO();
        }

        #endregion ICopyable implementation

        #region IEnregistrable implementation

        /// <summary>
        /// Charger the specified groupe, args and isChargerDepuisGray.
        /// </summary>
        /// <param name="groupe">Groupe.</param>
        /// <param name="args">Arguments.</param>
        /// <param name="isChargerDepuisGray">If set to <c>true</c> is charger depuis gray.</param>
        public RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
        {
            Initialiser();

            RetourAvecListErreur retour = new RetourAvecListErreur();

            // A missing key yields null, which is also the default that Enregistrer writes with.
            CalculId = groupe.GetProprieteAndRemove<string?>(Nom.PROPRIETE_CALCULID, null, null);

            return retour;
        }

        /// <summary>
        /// Enregistrer the specified groupe and args.
        /// </summary>
        /// <param name="groupe">Groupe.</param>
        /// <param name="args">Arguments.</param>
        public void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
        {
            // The null default here matches the fallback used in Charger.
            groupe.AjouterValeur(CalculId, Nom.PROPRIETE_CALCULID, null);
        }

        /// <summary>
        /// Gets the cle.
        /// </summary>
        /// <value>The cle.</value>
        public string Cle => Nom.CALCULID;

        /// <summary>
        /// Copy the specified elementACopier and copyArgs.
        /// </summary>
        /// <param name="elementACopier">Element a copie.</param>
        /// <param name="copyArgs">Copy arguments.</param>
        public void Copy(ICopyable elementACopier, CopyArgs copyArgs)
        {
            if ((elementACopier is not CalculIdDTO copieChamp))
            {
                throw new InterneException(ExceptionMessage.CONVERSION_ICOPIABLE_IMPOSSIBLE + elementACopier.GetType() + ExceptionMessage.VERS + GetType());
            }

            // The string is assigned directly; strings are immutable, so sharing it between copies
            // has no side effects.
            CalculId = copieChamp.CalculId;
        }

        /// <summary>
        /// Initialiser this instance.
        /// </summary>
        private void Initialiser()
        {
            // Null is the only default value this DTO has.
            CalculId = null;
        }

        #endregion IEnregistrable implementation
    }
}
