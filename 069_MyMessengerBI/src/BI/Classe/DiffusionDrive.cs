/*
 * Defines the cloud variant of DiffusionLocal, which holds a drive identifier plus a message
 * subject and body. Loading, saving, copying and resetting each call the base class first and then
 * handle these three strings. The body default is the DriveLink variable label in Charger,
 * Enregistrer and Initialiser alike, while the other two strings default to empty. Validation runs
 * the base checks, then rewrites the wrapped DriveLink placeholder in the body to the plain label,
 * then fails when no drive identifier is set.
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
using MyTranslation.FW;
using System;
using System.Diagnostics;
using System.Xml.Serialization;

namespace MyMessenger.BI.BI.Classe
{
    /// <summary>
    /// Classe de type <see cref="DiffusionLocal"/> qui dépose le fichier dans le répertoire OneDrive
    /// </summary>
    [ClasseAutomatized(Cle = nameof(EnumCategorieGenerationItemHelper.Distribution), CopyAccepteBase = typeof(DiffusionLocal))]
    [DebuggerDisplay("Nom : {Nom}")]
    public sealed class DiffusionDrive : DiffusionLocal, IEmail, IDriveOwner
    {
        #region Constructeur

        private DiffusionDrive() { }

        /// <summary>
        /// Initialisation du <see cref="DiffusionDrive"/> avec un nom spécifique
        /// </summary>
        /// <param name="nom">nom de la <see cref="DiffusionDrive"/> </param>
        /// <param name="parent">La base <see cref="DiffusionGroupe"/> parent </param>
        public DiffusionDrive(string nom, DiffusionGroupe parent)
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
            // The value is constant, and its attribute sets IsCopyable and IsInitialiser to false,
            // yet Enregistrer still writes it.
            get { return EnumTypeDiffusion.Cloud; }
        }

        /// <summary>
        /// Id Onedrive
        /// </summary>
        [ProprieteAutomatized(Cle = "IdOneDrive", ValeurParDefaut = "")]
        public string IdentifiantDrive { get; set; }

        /// <summary>
        /// L'objet du mail, ou message
        /// </summary>
        [ProprieteAutomatized(Cle = "EmailSubjet", ValeurParDefaut = "")]
        public string Objet { get; set; }

        /// <summary>
        /// Le corps du mail
        /// </summary>
        [ProprieteAutomatized(Cle = "EmailBody", ValeurParDefaut = "$EnumVariables.DriveLink.GetLibelle()$")]
        public string Corps { get; set; }

        #endregion Public

        #endregion Propriétés

        #region Méthodes

        #region IValidable

        /// <summary>
        /// Order matters: a base failure returns before the body is touched, while the body rewrite
        /// below runs even when the identifier check then fails.
        /// </summary>
        public override RetourAvecErreur IsValide()
        {
            RetourAvecErreur ret = base.IsValide();

            if (!ret.IsOperationReussie)
            {
                return ret;
            }

            // The wrapped placeholder is built with StringHelper.AjouterAccolade; the Ordinal
            // comparison means only an exact, case-sensitive match triggers the rewrite.
            var emailContenu = StringHelper.AjouterAccolade(EnumVariables.DriveLink.GetLibelle());
            if (this.Corps.Contains(emailContenu, StringComparison.Ordinal))
            {
                // Validation therefore changes Corps, swapping the wrapped placeholder for the
                // plain DriveLink label.
                this.Corps = this.Corps.Remplacer(emailContenu, EnumVariables.DriveLink.GetLibelle(), StringComparison.Ordinal);
            }

            // A null or empty identifier means no drive account is linked, and the translated
            // message is returned as the error.
            if (string.IsNullOrEmpty(this.IdentifiantDrive))
            {
                return new RetourAvecErreur(false, Traduction.rs_LaDiffusionPasCompteOneDriveAssocie);
            }

            return RetourAvecErreur.OperationReussie;
        }

        #endregion IValidable

        public override ICopyable CreerInstance()
        {
            return new DiffusionDrive();
        }

        #region IRecuperable

        public override RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
        {
            RetourAvecListErreur ret = new RetourAvecListErreur();
            RetourAvecListErreur retBase = base.Charger(groupe, args, isChargerDepuisGray);
            if (!retBase.IsOperationReussie)
            {
                return retBase;
            }

            // IdentifiantDrive and Objet fall back to empty, while Corps below falls back to the
            // DriveLink label, matching Initialiser and Enregistrer.
            IdentifiantDrive = groupe.GetProprieteAndRemove(nameof(IdentifiantDrive), null, string.Empty);
            Objet = groupe.GetProprieteAndRemove(nameof(Objet), null, string.Empty);
            Corps = groupe.GetProprieteAndRemove(nameof(Corps), null, EnumVariables.DriveLink.GetLibelle());

            return ret;
        }

        public override void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
        {
            base.Enregistrer(groupe, args);
            groupe.AjouterValeur(Type);
            groupe.AjouterValeur(IdentifiantDrive, nameof(IdentifiantDrive), string.Empty);
            groupe.AjouterValeur(Objet, nameof(Objet), string.Empty);
            // The body is written with the same DriveLink label default that Charger uses, so
            // saving and loading agree on the unset body.
            groupe.AjouterValeur(Corps, nameof(Corps), EnumVariables.DriveLink.GetLibelle());
        }

        #endregion IRecuperable

        public override void Copy(ICopyable elementACopier, CopyArgs copyArgs)
        {
            base.Copy(elementACopier, copyArgs);

            // A DiffusionLocal of another subtype keeps only the base copy, and the three drive
            // strings stay as they were.
            if (!(elementACopier is DiffusionDrive elmCopier))
            {
                if (elementACopier is DiffusionLocal)
                {
                    return;
                }

                // Only sources outside DiffusionLocal reach this point; the message names both
                // runtime types.
                throw new InterneException("Impossible de copier une " + elementACopier.GetType() + " dans une " + this.GetType());
            }

            this.IdentifiantDrive = elmCopier.IdentifiantDrive;
            this.Objet = elmCopier.Objet;
            this.Corps = elmCopier.Corps;
        }

        protected override void Initialiser()
        {
            base.Initialiser();
            IdentifiantDrive = string.Empty;
            Objet = string.Empty;
            // A reset distribution starts with the DriveLink label as its body, not an empty
            // string.
            Corps = EnumVariables.DriveLink.GetLibelle();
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
