/*
 * Holds the scale of one chart axis: a scale type that defaults to Auto, and a minimum and maximum
 * that default to 0.0. Charger resets the three values through Initialiser and then reads each one
 * with the same key and default that Enregistrer writes it with, so a saved scale reads back
 * unchanged. Copy accepts only another instance of this class and copies the three values
 * directly.
 */
using System.Runtime.Serialization;
using VelmeRex.BI.Classe.DTO.Enum;
using MyCore.FW.Classe;
using MyException.FW.Classe;
using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Interface;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;

namespace VelmeRex.BI.Classe.DTO {
    /// <summary>
    ///     Représente l'échelle d'un axe d'un graphique.
    /// </summary>
    [DataContract]
    [ClasseAutomatized(Cle = "EchelleAxeGraphique")]
    public sealed class EchelleAxeGraphiqueDTO : ICopyable, IEnregistrable {
        /// <summary>
        ///     Constructeur.
        /// </summary>
        public EchelleAxeGraphiqueDTO() {
            // Sets Auto and both bounds to 0.0, the same values the attributes declare as
            // defaults.
            Initialiser();
        }

        /// <summary>
        ///     Le type de l'échelle.
        /// </summary>
        [ProprieteAutomatized(Cle = "type", ValeurParDefaut = EnumEchelleAxeGraphiqueDTO.Auto)]
        [DataMember(Name = "type")]
        public EnumEchelleAxeGraphiqueDTO Type { get; set; }

        /// <summary>
        ///     Le maximum.
        /// </summary>
        [ProprieteAutomatized(Cle = "max", ValeurParDefaut = 0.0d)]
        [DataMember(Name = "max")]
        public double Maximum { get; set; }

        /// <summary>
        ///     Le minimum.
        /// </summary>
        [ProprieteAutomatized(Cle = "min", ValeurParDefaut = 0.0d)]
        [DataMember(Name = "min")]
        public double Minimum { get; set; }

        /// <inheritdoc />
        public ICopyable CreerInstance() {
            return new EchelleAxeGraphiqueDTO();
        }

        /// <inheritdoc />
        public RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args = EnumEnregistrerArgs.TousSauf_Id,
            bool isChargerDepuisGray = false) {
            // Resets first, so a reused instance drops the values of an earlier load before the
            // reads.
            Initialiser();

            // No step in this method adds to the list, so the load reports no errors of its own.
            var retourChargement = new RetourAvecListErreur();

            Type = groupe.GetProprieteAndRemove(PersistanceCenterConstante.Type, null, EnumEchelleAxeGraphiqueDTO.Auto);
            // Maximum is stored under MaxScale and Minimum under MinScale; swapping these keys
            // here or in Enregistrer would invert the bounds on reload.
            Maximum = groupe.GetProprieteAndRemove(PersistanceCenterConstante.MaxScale, null, 0.0d);
            Minimum = groupe.GetProprieteAndRemove(PersistanceCenterConstante.MinScale, null, 0.0d);

            return retourChargement;
        }

        /// <inheritdoc />
        public void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args) {
            // Same keys and defaults as the reads in Charger.
            groupe.AjouterValeur(Type, PersistanceCenterConstante.Type, EnumEchelleAxeGraphiqueDTO.Auto);
            groupe.AjouterValeur(Maximum, PersistanceCenterConstante.MaxScale, 0.0d);
            groupe.AjouterValeur(Minimum, PersistanceCenterConstante.MinScale, 0.0d);
        }

        /// <inheritdoc />
        public void Copy(ICopyable elementACopier, CopyArgs copyArgs) {
            // Any other type raises InterneException naming both types.
            if (elementACopier is not EchelleAxeGraphiqueDTO scaling)
                throw new InterneException("Impossible de copier un objet de type " + elementACopier.GetType() + " en objet de type " +
                                           GetType());

            Type = scaling.Type;
            Maximum = scaling.Maximum;
            Minimum = scaling.Minimum;
        }

        /// <summary>
        ///     Initialise l'échelle de l'axe graphique.
        /// </summary>
        private void Initialiser() {
            // These defaults match the attribute values and the fallbacks in Charger and
            // Enregistrer.
            Type = EnumEchelleAxeGraphiqueDTO.Auto;
            Maximum = 0.0d;
            Minimum = 0.0d;
        }

        /// <inheritdoc />
        public string Cle => PersistanceGrayConstante.EchelleAxeGraphique;
    }
}
