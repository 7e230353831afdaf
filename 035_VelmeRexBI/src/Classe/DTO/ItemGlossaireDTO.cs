/*
 * Holds one glossary entry: a description, a name, an identifier and the list of tab names it
 * applies to. Charger resets everything through Initialiser, reads the three strings with an
 * empty-string fallback and fills the new Onglets list from the Tabs key. Enregistrer writes the
 * same keys back. Copy takes values from another instance and gives this one its own new tab list
 * instead of sharing the source's.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using MyCore.FW.Classe;
using MyException.FW.Classe;
using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Interface;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;

namespace VelmeRex.BI.Classe.DTO {
    /// <summary>
    ///     Représente un item du glossaire.
    /// </summary>
    [DataContract]
    [ClasseAutomatized(Cle = "GlossaryItem")]
    public sealed class ItemGlossaireDTO : ICopyable, IEnregistrable {
        /// <summary>
        ///     Constructeur.
        /// </summary>
        public ItemGlossaireDTO() {
            // Starts with empty strings and an empty, non-null tab list, matching the attribute
            // defaults.
            Initialiser();
        }

        /// <summary>
        ///     Description de l'item.
        /// </summary>
        [ProprieteAutomatized(Cle = "Description", ValeurParDefaut = "")]
        [DataMember(Name = "description")]
        public string Description { get; set; }

        /// <summary>
        ///     Les onglets concerné par l'item.
        /// </summary>
        [ProprieteAutomatized(Cle = "Tabs", ValeurParDefaut = "$new List<string>()$", TypeDeCopie = EnumCasDeCopie.ListeDeTypeDeBase)]
        [DataMember(Name = "tabs")]
        public List<string> Onglets { get; set; }

        /// <summary>
        ///     Le nom de l'item.
        /// </summary>
        [ProprieteAutomatized(Cle = "Name", ValeurParDefaut = "")]
        [DataMember(Name = "name")]
        public string Nom { get; set; }

        /// <summary>
        ///     L'identifiant de l'item.
        /// </summary>
        [ProprieteAutomatized(Cle = "Id", TypeDeCopie = EnumCasDeCopie.TypeDeBase, ValeurParDefaut = "")]
        [DataMember(Name = "id")]
        public string Identifiant { get; set; }

        /// <inheritdoc />
        public ICopyable CreerInstance() {
            return new ItemGlossaireDTO();
        }

        /// <inheritdoc />
        public RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args = EnumEnregistrerArgs.TousSauf_Id,
            bool isChargerDepuisGray = false) {
            // Replaces Onglets with a new empty list before it is filled, so a list handed out
            // earlier keeps its old entries.
            Initialiser();

            // No step in this method adds to the list, so the load reports no errors of its own.
            var retourChargement = new RetourAvecListErreur();

            // The "" fallback matches Initialiser and the default passed in Enregistrer.
            Description = groupe.GetProprieteAndRemove(PersistanceCenterConstante.Description, null, "");
            // Fills the list instance that Initialiser just created rather than assigning a new
            // one.
            groupe.FillIListAndRemove(Onglets, PersistanceCenterConstante.Tabs);
            Nom = groupe.GetProprieteAndRemove(PersistanceCenterConstante.Name, null, "");
            Identifiant = groupe.GetProprieteAndRemove(PersistanceCenterConstante.Id, null, "");

            return retourChargement;
        }

        /// <inheritdoc />
        public void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args) {
            groupe.AjouterValeur(Description, PersistanceCenterConstante.Description, "");
            // Tabs is written from the list as it stands; the other three values use the same keys
            // and "" defaults as Charger.
            groupe.AjouterFromIList(Onglets, PersistanceCenterConstante.Tabs);
            groupe.AjouterValeur(Nom, PersistanceCenterConstante.Name, "");
            groupe.AjouterValeur(Identifiant, PersistanceCenterConstante.Id, "");
        }

        /// <inheritdoc />
        public void Copy(ICopyable elementACopier, CopyArgs copyArgs) {
            // Any other type raises InterneException naming both types.
            if (elementACopier is not ItemGlossaireDTO item)
                throw new InterneException("Impossible de copier un objet de type " + elementACopier.GetType() + " en objet de type " +
                                           GetType());

            Description = item.Description;
            // A new list built from the source's entries, so later adds or removals on either list
            // do not affect the other; the strings themselves are immutable.
            Onglets = new List<string>(item.Onglets);
            Nom = item.Nom;
            Identifiant = item.Identifiant;
        }

        /// <summary>
        ///     Initialise l'item.
        /// </summary>
        private void Initialiser() {
            // These values match the ValeurParDefaut entries of the attributes, including the new
            // empty tab list.
            Description = string.Empty;
            Onglets = new List<string>();
            Nom = string.Empty;
            Identifiant = string.Empty;
        }

        /// <inheritdoc />
        public string Cle => PersistanceGrayConstante.GlossaryItem;
    }
}
