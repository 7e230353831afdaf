/*
 * Defines the email variant of DiffusionLocal, which adds a subject (Objet) and a body (Corps)
 * that both default to empty. Charger, Enregistrer, Copy and Initialiser each run the base class
 * logic first and then handle the two strings under their property names. Unlike DiffusionDrive,
 * it does not override IsValide, holds no drive identifier and uses no DriveLink default for the
 * body.
 */
using MyCore.FW.Classe;
using MyCore.FW.Helper;
using MyCore.FW.Interface;
using MyException.FW.Classe;
using GalroVik.FW.Helper;
using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using MyTableur.FW;
using System;
using System.Diagnostics;
using System.Xml.Serialization;

namespace MyMessenger.BI.BI.Classe
{
    /// <summary>
    /// Classe de type <see cref="DiffusionLocal"/> qui envoi le message (Chemin de l'adresse destination) à un ou plusieurs destinataires
    /// </summary>
    [ClasseAutomatized(Cle = nameof(EnumCategorieGenerationItemHelper.Distribution), CopyAccepteBase = typeof(DiffusionLocal))]
    [DebuggerDisplay("Nom : {Nom}")]
    public sealed class DiffusionEmail : DiffusionLocal, IEmail
    {
        #region Constructeur

        /// <summary>
        /// The constructor is private; CreerInstance relies on it to produce a blank instance for
        /// copying.
        /// </summary>
        private DiffusionEmail() { }

        /// <summary>
        /// Initialisation du <see cref="DiffusionEmail"/> avec un nom spécifique
        /// </summary>
        /// <param name="nom">nom de la <see cref="DiffusionEmail"/> </param>
        /// <param name="parent">La base <see cref="DiffusionGroupe"/> parent </param>
        public DiffusionEmail(string nom, DiffusionGroupe parent)
            : base(nom, parent)
        { }

        #endregion Constructeur

        #region Propriétés

        #region Public

        /// <summary>
        /// Type de Diffusion
        /// </summary>
        [ProprieteAutomatized(Cle = "Type", ConditionCharger = "false", IsCopyable = false, IsInitialiser = false)]
        public override EnumTypeDiffusion Type
        {
            // The type is constant, and its attribute sets IsCopyable and IsInitialiser to false,
            // but Enregistrer writes it after the base fields.
            get { return EnumTypeDiffusion.Email; }
        }

        /// <summary>
        /// L'objet du mail, ou message
        /// </summary>
        [ProprieteAutomatized(Cle = "EmailSubjet", ValeurParDefaut = "")]
        public string Objet { get; set; }

        /// <summary>
        /// Le corps du mail
        /// </summary>
        [ProprieteAutomatized(Cle = "EmailBody", ValeurParDefaut = "")]
        public string Corps { get; set; }

        #endregion Public

        #endregion Propriétés

        #region Méthodes

        public override ICopyable CreerInstance()
        {
            return new DiffusionEmail();
        }

        #region IRecuperable

        public override RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
        {
            RetourAvecListErreur ret = new RetourAvecListErreur();
            RetourAvecListErreur retBase = base.Charger(groupe, args, isChargerDepuisGray);
            // If the base load fails, its result is returned and Objet and Corps keep their
            // current values.
            if (!retBase.IsOperationReussie)
            {
                return retBase;
            }
            Objet = groupe.GetProprieteAndRemove(nameof(Objet), null, string.Empty);
            // The literal empty string here is the same default as the string.Empty used for Objet
            // and in Enregistrer.
            Corps = groupe.GetProprieteAndRemove(nameof(Corps), null, "");
            return ret;
        }

        public override void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
        {
            base.Enregistrer(groupe, args);
            // The type goes first, then the subject and body with empty defaults that match
            // Charger.
            groupe.AjouterValeur(Type);
            groupe.AjouterValeur(Objet, nameof(Objet), string.Empty);
            groupe.AjouterValeur(Corps, nameof(Corps), string.Empty);
        }

        #endregion IRecuperable

        public override void Copy(ICopyable elementACopier, CopyArgs copyArgs)
        {
            base.Copy(elementACopier, copyArgs);

            // The base fields are already copied, so a DiffusionLocal of another subtype returns
            // with the subject and body unchanged, as the CopyAccepteBase attribute allows.
            if (!(elementACopier is DiffusionEmail elmCopier))
            {
                if (elementACopier is DiffusionLocal)
                {
                    return;
                }

                // Only sources outside DiffusionLocal reach this point; the message names both
                // runtime types.
                throw new InterneException("Impossible de copier une " + elementACopier.GetType() + " dans une " + this.GetType());
            }

            this.Objet = elmCopier.Objet;
            this.Corps = elmCopier.Corps;
        }

        protected override void Initialiser()
        {
            base.Initialiser();
            Objet = string.Empty;
            // Both strings reset to empty, the same default that Charger and Enregistrer use.
            Corps = string.Empty;
        }

        #endregion Méthodes

        #region ICleable membres

        /// <summary>
        /// La clé unique permettant d'identifier l'instance
        /// </summary>
        public override string Cle => nameof(EnumCategorieGenerationItemHelper.Distribution);

        #endregion ICleable membres
    }
}
