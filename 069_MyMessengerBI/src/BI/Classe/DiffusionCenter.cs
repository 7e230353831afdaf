/*
 * Defines a DiffusionLocal variant whose type is fixed to Center and which adds one internal
 * string, CenterFile. Each persistence or copy operation calls the base class first and only then
 * handles CenterFile. Charger reads it after a successful base load, and Enregistrer writes the
 * type and then CenterFile. Copy takes it only from another DiffusionCenter, and Initialiser
 * resets it to empty.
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
using MyTranslation.FW;
using System;
using System.Diagnostics;
using System.Xml.Serialization;

namespace MyMessenger.BI.BI.Classe
{
    /// <summary>
    /// CopyAccepteBase names DiffusionLocal, which matches Copy: any DiffusionLocal source is
    /// accepted, and CenterFile stays unchanged when the source is not a DiffusionCenter.
    /// </summary>
    [ClasseAutomatized(Cle = nameof(EnumCategorieGenerationItemHelper.Distribution), CopyAccepteBase = typeof(DiffusionLocal))]
    [DebuggerDisplay("Nom : {Nom}")]
    public sealed class DiffusionCenter : DiffusionLocal
    {
        #region Constructeur

        /// <summary>
        /// The parameterless constructor is private; CreerInstance uses it to build blank instances
        /// for copying.
        /// </summary>
        private DiffusionCenter() { }

        /// <summary>
        /// Initialisation du <see cref="DiffusionCenter"/> avec un nom spécifique
        /// </summary>
        /// <param name="nom">nom de la <see cref="DiffusionCenter"/> </param>
        /// <param name="parent">La base <see cref="DiffusionGroupe"/> parent </param>
        public DiffusionCenter(string nom, DiffusionGroupe parent)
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
            // The value is constant for the class, and its attribute sets ConditionCharger,
            // IsCopyable and IsInitialiser to false; Enregistrer still writes it into the group.
            get { return EnumTypeDiffusion.Center; }
        }

        #endregion Public

        #region Internal

        [ProprieteAutomatized(Cle = "File", ValeurParDefaut = "")]
        internal string CenterFile { get; set; }

        #endregion Internal

        #endregion Propriétés

        #region Méthodes

        public override ICopyable CreerInstance()
        {
            return new DiffusionCenter();
        }

        #region IRecuperable

        public override RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
        {
            RetourAvecListErreur ret = new RetourAvecListErreur();
            RetourAvecListErreur retBase = base.Charger(groupe, args, isChargerDepuisGray);
            // A failed base load is returned as it is, so CenterFile is not read and keeps its
            // previous value.
            if (!retBase.IsOperationReussie)
            {
                return retBase;
            }

            // The value is read under the property name, with string.Empty as the default, the
            // same value that Enregistrer and Initialiser use.
            CenterFile = groupe.GetProprieteAndRemove(nameof(CenterFile), null, string.Empty);

            return ret;
        }

        public override void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
        {
            base.Enregistrer(groupe, args);
            groupe.AjouterValeur(Type);
            groupe.AjouterValeur(CenterFile, nameof(CenterFile), string.Empty);
        }

        #endregion IRecuperable

        public override void Copy(ICopyable elementACopier, CopyArgs copyArgs)
        {
            base.Copy(elementACopier, copyArgs);

            // The base fields are copied before this type check, so a DiffusionLocal source of
            // another subtype still passes its shared fields on.
            if (!(elementACopier is DiffusionCenter elmCopier))
            {
                if (elementACopier is DiffusionLocal)
                {
                    return;
                }

                throw new InterneException("Impossible de copier une " + elementACopier.GetType() + " dans une " + this.GetType());
            }

            this.CenterFile = elmCopier.CenterFile;
        }

        protected override void Initialiser()
        {
            base.Initialiser();
            CenterFile = string.Empty;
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
