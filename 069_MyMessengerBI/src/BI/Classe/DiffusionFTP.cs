/*
 * Defines the FTP variant of DiffusionLocal, which adds the identifier of an FTP server,
 * IdentifiantFTP. Validation runs the base checks and then requires that identifier to be
 * non-empty. Charger, Enregistrer, Copy and Initialiser each call the base class first and then
 * handle the identifier. It is the strictest copy target among these distribution types: its
 * attribute has no CopyAccepteBase, and Copy throws for any source that is not itself a
 * DiffusionFTP.
 */
using MyCore.FW.Classe;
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
    /// Classe de type <see cref="DiffusionLocal"/> qui dépose les fichiers dans un espace FTP
    /// </summary>
    [ClasseAutomatized(Cle = nameof(EnumCategorieGenerationItemHelper.Distribution))]
    [DebuggerDisplay("Nom : {Nom}")]
    public sealed class DiffusionFTP : DiffusionLocal
    {
        #region Constructeur

        /// <summary>
        /// The constructor is private and is used only by CreerInstance.
        /// </summary>
        private DiffusionFTP() { }

        /// <summary>
        /// Initialisation du <see cref="DiffusionFTP"/> avec un nom spécifique
        /// </summary>
        /// <param name="nom">nom de la <see cref="DiffusionFTP"/> </param>
        /// <param name="parent">La base <see cref="DiffusionGroupe"/> parent </param>
        public DiffusionFTP(string nom, DiffusionGroupe parent)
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
            // This is a fixed value; its attribute sets IsCopyable and IsInitialiser to false, and
            // Enregistrer still writes it.
            get { return EnumTypeDiffusion.ServeurFTP; }
        }

        /// <summary>
        /// L'identifiant du serveur FTP dans GRay
        /// </summary>
        [ProprieteAutomatized(Cle = "IdFtp", CleGray = "IdentifiantFTP", ValeurParDefaut = "")]
        public string IdentifiantFTP { get; set; }

        #endregion Public

        #endregion Propriétés

        #region Méthodes

        #region IValidable

        public override RetourAvecErreur IsValide()
        {
            RetourAvecErreur ret = base.IsValide();

            // A failure from the base validation is returned before the identifier is checked.
            if (!ret.IsOperationReussie)
            {
                return ret;
            }

            // Both null and empty count as no FTP server set, and each returns the translated
            // error.
            if (string.IsNullOrEmpty(this.IdentifiantFTP))
            {
                return new RetourAvecErreur(false, Traduction.rs_LaDiffusionPasServeurFTPRenseigne);
            }

            return RetourAvecErreur.OperationReussie;
        }

        #endregion IValidable

        public override ICopyable CreerInstance()
        {
            return new DiffusionFTP();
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

            // Unlike the other distribution types, the second argument is nameof(IdentifiantFTP)
            // rather than null, the same name given as CleGray in the attribute; string.Empty is
            // the default.
            IdentifiantFTP = groupe.GetProprieteAndRemove(nameof(IdentifiantFTP), nameof(IdentifiantFTP), string.Empty);

            return ret;
        }

        public override void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
        {
            base.Enregistrer(groupe, args);
            groupe.AjouterValeur(Type);
            // The identifier is written after the type, with the same empty default as Charger.
            groupe.AjouterValeur(IdentifiantFTP, nameof(IdentifiantFTP), string.Empty);
        }

        #endregion IRecuperable

        public override void Copy(ICopyable elementACopier, CopyArgs copyArgs)
        {
            base.Copy(elementACopier, copyArgs);

            // There is no DiffusionLocal fallback here: any other source, even a sibling
            // distribution type, throws after the base copy has already run.
            if (!(elementACopier is DiffusionFTP elmCopier))
            {
                throw new InterneException("Impossible de copier une " + elementACopier.GetType() + " dans une " + this.GetType());
            }

            this.IdentifiantFTP = elmCopier.IdentifiantFTP;
        }

        protected override void Initialiser()
        {
            base.Initialiser();
            // Resetting sets the identifier to empty, which IsValide then rejects as no FTP server
            // set.
            IdentifiantFTP = string.Empty;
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
