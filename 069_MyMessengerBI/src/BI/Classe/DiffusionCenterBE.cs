/*
 * Defines a DiffusionLocal variant whose type is fixed to CenterBE and which adds no state of its
 * own. Its Charger, Enregistrer and Copy overrides delegate to the base class, and Enregistrer
 * adds only the type value. Unlike DiffusionCenter, it keeps no file setting and does not override
 * Initialiser.
 */
using MyCore.FW.Classe;
using MyCore.FW.Interface;
using MyException.FW.Classe;
using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using MyTableur.FW;
using System;
using System.Xml.Serialization;

namespace MyMessenger.BI.BI.Classe
{
    [ClasseAutomatized(Cle = nameof(EnumCategorieGenerationItemHelper.Distribution), CopyAccepteBase = typeof(DiffusionLocal))]
    public sealed class DiffusionCenterBE : DiffusionLocal
    {
        #region Constructeur

        /// <summary>
        /// The constructor is private so that CreerInstance can build empty instances for copying.
        /// </summary>
        private DiffusionCenterBE() { }

        /// <summary>
        /// Initialisation du <see cref="DiffusionCenterBE"/> avec un nom spécifique
        /// </summary>
        /// <param name="nom">nom de la <see cref="DiffusionCenterBE"/> </param>
        /// <param name="parent">La base <see cref="DiffusionGroupe"/> parent </param>
        public DiffusionCenterBE(string nom, DiffusionGroupe parent)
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
            // This is a fixed value; its attribute sets ConditionCharger, IsCopyable and
            // IsInitialiser to false.
            get { return EnumTypeDiffusion.CenterBE; }
        }

        #endregion Public

        #endregion Propriétés

        #region Méthodes

        public override ICopyable CreerInstance()
        {
            return new DiffusionCenterBE();
        }

        #region IRecuperable

        public override RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
        {
            RetourAvecListErreur ret = new RetourAvecListErreur();
            // When the base load fails, the base result is returned; otherwise a new result is
            // returned, because this class has nothing further to read.
            RetourAvecListErreur retBase = base.Charger(groupe, args, isChargerDepuisGray);
            if (!retBase.IsOperationReussie)
            {
                return retBase;
            }

            return ret;
        }

        public override void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
        {
            base.Enregistrer(groupe, args);
            // The type is written after the base fields and is the only value this class adds to
            // the group.
            groupe.AjouterValeur(Type);
        }

        #endregion IRecuperable

        public override void Copy(ICopyable elementACopier, CopyArgs copyArgs)
        {
            // This override adds no type check, so whatever source the base Copy accepts is taken
            // as it is.
            base.Copy(elementACopier, copyArgs);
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
