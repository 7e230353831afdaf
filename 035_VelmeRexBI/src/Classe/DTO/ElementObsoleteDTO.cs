/*
 * Describes an element by a name, a type and a description, all three strings with null as their
 * default. Charger resets them through Initialiser and reads each one by its key, Enregistrer
 * writes them back under the same keys, and Copy takes them from another instance of this class.
 * Neither the reads nor the writes pass an explicit fallback value.
 */
using System.Runtime.Serialization;
using MyCore.FW.Classe;
using MyException.FW.Classe;
using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Interface;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;

namespace VelmeRex.BI.Classe.DTO {
    /// <summary>
    ///     Représente un élément désuet.
    /// </summary>
    [DataContract]
    [ClasseAutomatized(Cle = "ElementObsolete")]
    public sealed class ElementObsoleteDTO : ICopyable, IEnregistrable {
        /// <summary>
        ///     Constructeur.
        /// </summary>
        public ElementObsoleteDTO() {
            // Starts with all three strings null, the same as the attribute defaults.
            Initialiser();
        }

        /// <summary>
        ///     Le nom de l'élément désuet.
        /// </summary>
        [ProprieteAutomatized(Cle = "name", ValeurParDefaut = null)]
        [DataMember(Name = "name")]
        public string Nom { get; set; }

        /// <summary>
        ///     Le type de l'élément désuet.
        /// </summary>
        [ProprieteAutomatized(Cle = "type", ValeurParDefaut = null)]
        [DataMember(Name = "type")]
        public string Type { get; set; }

        /// <summary>
        ///     La description d'utilisation.
        /// </summary>
        [ProprieteAutomatized(Cle = "description", ValeurParDefaut = null)]
        [DataMember(Name = "description")]
        public string Description { get; set; }

        /// <inheritdoc />
        public ICopyable CreerInstance() {
            return new ElementObsoleteDTO();
        }

        /// <inheritdoc />
        public RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args = EnumEnregistrerArgs.TousSauf_Id,
            bool isChargerDepuisGray = false) {
            // Resets first, so a reused instance starts from null values before the reads
            // overwrite them.
            Initialiser();

            // No step in this method adds to the list, so the load reports no errors of its own.
            var retourChargement = new RetourAvecListErreur();

            // Read without a fallback argument, matching the writes in Enregistrer, which also
            // pass none.
            Nom = groupe.GetProprieteAndRemove(PersistanceCenterConstante.Name);
            Type = groupe.GetProprieteAndRemove(PersistanceCenterConstante.Type);
            Description = groupe.GetProprieteAndRemove(PersistanceCenterConstante.Description);

            return retourChargement;
        }

        /// <inheritdoc />
        public void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args) {
            // Written under the keys Charger reads: Name, Type and Description from
            // PersistanceCenterConstante.
            groupe.AjouterValeur(Nom, PersistanceCenterConstante.Name);
            groupe.AjouterValeur(Type, PersistanceCenterConstante.Type);
            groupe.AjouterValeur(Description, PersistanceCenterConstante.Description);
        }

        /// <inheritdoc />
        public void Copy(ICopyable elementACopier, CopyArgs copyArgs) {
            // Any other type raises InterneException naming both types.
            if (elementACopier is not ElementObsoleteDTO obsoleteItem)
                throw new InterneException("Impossible de copier un objet de type " + elementACopier.GetType() + " en objet de type " +
                                           GetType());

            // Strings are immutable, so assigning the references gives values that later changes
            // to the source cannot alter.
            Nom = obsoleteItem.Nom;
            Type = obsoleteItem.Type;
            Description = obsoleteItem.Description;
        }

        /// <summary>
        ///     Initialise l'élément désuet.
        /// </summary>
        private void Initialiser() {
            Nom = null;
            Type = null;
            Description = null;
        }

        /// <inheritdoc />
        public string Cle => PersistanceGrayConstante.ElementObsolete;
    }
}
