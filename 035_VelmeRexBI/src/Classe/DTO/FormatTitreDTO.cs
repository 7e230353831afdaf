/*
 * Holds the format of a title: a horizontal alignment that defaults to Gauche, an optional colour
 * string, and an enabled flag that defaults to true. Unlike the sealed DTOs beside it, the class
 * and its members are virtual, so a subclass can extend loading, saving, copying, initialisation
 * and the key. Charger resets through Initialiser and then reads each value with the same key and
 * default that Enregistrer writes it with. Its keys come from PersistanceGrayConstante rather than
 * PersistanceCenterConstante.
 */
using System.Runtime.Serialization;
using MyCore.FW.Classe;
using MyException.FW.Classe;
using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Interface;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using MyTableur.FW.FW.MyEnum;

namespace VelmeRex.BI.Classe.DTO {
    /// <summary>
    ///     Représente le format d'un titre d'un tableau de bord/tableur/lignes et colonnes actives.
    /// </summary>
    [DataContract]
    [ClasseAutomatized(Cle = "titleFormat")]
    public class FormatTitreDTO : ICopyable, IEnregistrable {
        /// <summary>
        ///     Constructeur.
        /// </summary>
        public FormatTitreDTO() {
            // Initialiser is virtual, so a subclass override runs from here before the subclass
            // constructor body has executed.
            Initialiser();
        }

        /// <summary>
        ///     L'alignement horizontal du titre.
        /// </summary>
        [ProprieteAutomatized(Cle = "horizontalAlignment", ValeurParDefaut = EnumAlignementHorizontal.Gauche,
            TypeDeCopie = EnumCasDeCopie.TypeDeBase)]
        [DataMember(Name = "horizontalAlignment")]
        public EnumAlignementHorizontal AlignementHorizontal { get; set; }

        /// <summary>
        ///     La couleur du titre.
        /// </summary>
        [ProprieteAutomatized(Cle = "color", ValeurParDefaut = null, TypeDeCopie = EnumCasDeCopie.TypeDeBase)]
        [DataMember(Name = "color")]
        public string Couleur { get; set; }

        /// <summary>
        ///     Indique si le titre est actif.
        /// </summary>
        [ProprieteAutomatized(Cle = "isTitleEnabled", ValeurParDefaut = true)]
        [DataMember(Name = "isTitleEnabled")]
        public bool IsTitreActived { get; set; }

        /// <inheritdoc />
        public virtual ICopyable CreerInstance() {
            // A subclass that does not override this gets plain FormatTitreDTO instances back from
            // it.
            return new FormatTitreDTO();
        }

        /// <inheritdoc />
        public virtual RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args = EnumEnregistrerArgs.TousSauf_Id,
            bool isChargerDepuisGray = false) {
            // Calls the virtual Initialiser, so an override can reset the subclass's own members
            // too before the reads.
            Initialiser();

            var retourChargement = new RetourAvecListErreur();

            // The fallbacks Gauche and true match Initialiser and the defaults passed in
            // Enregistrer.
            AlignementHorizontal = groupe.GetProprieteAndRemove(PersistanceGrayConstante.AlignmentHorizontal, null, EnumAlignementHorizontal.Gauche);
            // Read with no fallback, matching the write in Enregistrer, which also passes none.
            Couleur = groupe.GetProprieteAndRemove(PersistanceGrayConstante.Couleur);
            IsTitreActived = groupe.GetProprieteAndRemove(PersistanceGrayConstante.IsTitleEnabled, null, true);

            return retourChargement;
        }

        /// <inheritdoc />
        public virtual void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args) {
            // Same keys and defaults as Charger, so a saved format loads back with equal values.
            groupe.AjouterValeur(AlignementHorizontal, PersistanceGrayConstante.AlignmentHorizontal, EnumAlignementHorizontal.Gauche);
            groupe.AjouterValeur(Couleur, PersistanceGrayConstante.Couleur);
            groupe.AjouterValeur(IsTitreActived, PersistanceGrayConstante.IsTitleEnabled, true);
        }

        /// <inheritdoc />
        public virtual void Copy(ICopyable elementACopier, CopyArgs copyArgs) {
            // The pattern also accepts subclasses, but only the three base members are copied
            // here; subclass members are copied only by an override.
            if (elementACopier is not FormatTitreDTO formatTitreADupliquer)
                throw new InterneException("Impossible de copier un objet de type " + elementACopier.GetType() + " en objet de type " +
                                           GetType());

            AlignementHorizontal = formatTitreADupliquer.AlignementHorizontal;
            Couleur = formatTitreADupliquer.Couleur;
            IsTitreActived = formatTitreADupliquer.IsTitreActived;
        }

        /// <summary>
        ///     Initialise le format du titre.
        /// </summary>
        protected virtual void Initialiser() {
            // IsTitreActived starts true, so a title is enabled unless a loaded group or a copy
            // turns it off.
            AlignementHorizontal = EnumAlignementHorizontal.Gauche;
            Couleur = null;
            IsTitreActived = true;
        }

        /// <inheritdoc />
        public virtual string Cle => PersistanceGrayConstante.FormatEnTete;
    }
}
