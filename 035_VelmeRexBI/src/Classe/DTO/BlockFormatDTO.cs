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
    /// format custom appliqué sur un block d'un tableau de bord
    /// </summary>
    [DataContract]
    [ClasseAutomatized(Cle = "BlockFormat", HasPostCopy = true, HasPreCharger = true)]
    public sealed class BlockFormatDTO : ICopyable, IEnregistrable
    {
        #region Attributs privées

        /// <summary>
        /// format custom activé?
        /// </summary>
        /// <value><c>true</c> if this instance is actif; otherwise, <c>false</c>.</value>
        [DataMember(Name = "isCustomFormat")]
        [ProprieteAutomatized(Cle = "isCustomFormat", ValeurParDefaut = false)]
        public bool IsActif { get; set; }

        /// <summary>
        /// couleur du format
        /// </summary>
        /// <value>La couleur.</value>
        [DataMember(Name = "colorCustomFormat")]
        [ProprieteAutomatized(Cle = "colorCustomFormat", IsCopyable = false, TypeDeCopie = EnumCasDeCopie.TypeDObjet, ValeurParDefaut = null, ConditionCharger = "Couleur is not null")]
        public CouleurCenterDTO? Couleur { get; set; }

        /// <summary>
        /// appliquer couleur au texte des cellules
        /// </summary>
        /// <value><c>true</c> if this instance is appliquer au texte; otherwise, <c>false</c>.</value>
        [DataMember(Name = "isApplyToText")]
        [ProprieteAutomatized(Cle = "isApplyToText", ValeurParDefaut = false)]
        public bool IsAppliquerAuTexte { get; set; }

        #endregion Attributs privées

        #region Constructeurs

        /// <summary>
        /// Initializes a new instance of the <see cref="BlockFormatDTO"/> class.
        /// </summary>
        public BlockFormatDTO()
        {
            // Couleur starts null; it only becomes an object when a colour is loaded or copied.
            Initialiser();
        }

        #endregion Constructeurs

        #region Méthodes

        /// <summary>
        /// Postcopier the specified elementACopier and copyArgs.
        /// </summary>
        /// <param name="elementACopier">Element a copie.</param>
        /// <param name="copyArgs">Copy arguments.</param>
        private void PostCopier(BlockFormatDTO elementACopier, CopyArgs copyArgs)
        {
            // A null source colour leaves this Couleur unchanged instead of clearing it.
            if (elementACopier.Couleur != null)
            {
                // A new colour object is created, so the copy never shares its colour with the
                // source.
                Couleur = new CouleurCenterDTO();
                Couleur.Copy(elementACopier.Couleur, copyArgs);
            }
        }

        /// <summary>
        /// Prechargers the specified groupe, args and isChargerDepuisGray.
        /// </summary>
        /// <returns>The charger.</returns>
        /// <param name="groupe">Groupe.</param>
        /// <param name="args">Arguments.</param>
        /// <param name="isChargerDepuisGray">If set to <c>true</c> is charger depuis gray.</param>
        private RetourAvecErreur PreCharger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
        {
            // Couleur is only created when the group holds a colour entry; otherwise it stays null
            // and the colour is skipped when loading.
            if (groupe.Contains(Nom.PROPRIETE_COULEUR))
            {
                Couleur = new();
            }

            // This step always succeeds, so the early return in Charger is never taken with the
            // code shown.
            return RetourAvecErreur.OperationReussie;
        }

        #endregion Méthodes

        #region ICopyable implementation

        /// <summary>
        /// Creer the instance.
        /// </summary>
        public ICopyable CreerInstance()
        {
            return new BlockFormatDTO();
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
            // Resetting first sets Couleur to null, so only PreCharger can give it a value for
            // this load.
            Initialiser();

            RetourAvecListErreur retour = new RetourAvecListErreur();

            RetourAvecErreur pRetour = PreCharger(groupe, args, isChargerDepuisGray);
            if (!pRetour.IsOperationReussie)
            {
                retour.Add(pRetour);
                return retour;
            }

            IsActif = groupe.GetProprieteAndRemove(Nom.PROPRIETE_ISCUSTOMFORMAT, null, false);
            // Couleur is non-null here only if PreCharger found the colour key.
            if (Couleur != null)
            {
                groupe.ChargerIEnregistrable(isChargerDepuisGray, args, Couleur, Nom.PROPRIETE_COULEUR);
            }

            // Read after the colour, matching the order in which Enregistrer writes the values.
            IsAppliquerAuTexte = groupe.GetProprieteAndRemove(Nom.PROPRIETE_ISAPPLYTOTEXT, null, false);

            return retour;
        }

        /// <summary>
        /// Enregistrer the specified groupe and args.
        /// </summary>
        /// <param name="groupe">Groupe.</param>
        /// <param name="args">Arguments.</param>
        public void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
        {
            groupe.AjouterValeur(IsActif, Nom.PROPRIETE_ISCUSTOMFORMAT, false);
            // Couleur may be null here; it is passed as is.
            groupe.AjouterIEnregistrable(args, Couleur, false, Nom.PROPRIETE_COULEUR);
            groupe.AjouterValeur(IsAppliquerAuTexte, Nom.PROPRIETE_ISAPPLYTOTEXT, false);
        }

        /// <summary>
        /// Gets the cle.
        /// </summary>
        /// <value>The cle.</value>
        public string Cle => Nom.FORMAT;

        /// <summary>
        /// Copy the specified elementACopier and copyArgs.
        /// </summary>
        /// <param name="elementACopier">Element a copie.</param>
        /// <param name="copyArgs">Copy arguments.</param>
        public void Copy(ICopyable elementACopier, CopyArgs copyArgs)
        {
            if ((elementACopier is not BlockFormatDTO copieChamp))
            {
                throw new InterneException(ExceptionMessage.CONVERSION_ICOPIABLE_IMPOSSIBLE + elementACopier.GetType() + ExceptionMessage.VERS + GetType());
            }

            // Couleur is not assigned here; PostCopier handles it so the colour is a separate copy
            // rather than a shared reference.
            IsActif = copieChamp.IsActif;
            IsAppliquerAuTexte = copieChamp.IsAppliquerAuTexte;
            PostCopier(copieChamp, copyArgs);
        }

        /// <summary>
        /// Initialiser this instance.
        /// </summary>
        private void Initialiser()
        {
            // These defaults must match the fallbacks in Charger and Enregistrer.
            IsActif = false;
            Couleur = null;
            IsAppliquerAuTexte = false;
        }

        #endregion IEnregistrable implementation
    }
}
