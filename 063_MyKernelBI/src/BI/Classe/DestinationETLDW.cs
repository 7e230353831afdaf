/*
 * Describes a data warehouse table as an ETL target. Three settings (dynamic table name, table
 * name and keep-index) are held in ValeurHeritable wrappers, each with a Valeur and a Heritage;
 * the row count for multi-line writes is a plain int. On load, the inheritance level of the
 * existing wrappers is raised first, and then any heritable key found in the group replaces its
 * wrapper. On save, each heritable value is written only if its Heritage accepts
 * NiveauHeritageAEnregistrer. That level starts at -1 and is set through SetNiveauAEnregistrer.
 */
using System;
using MyCore.FW.Classe;
using MyException.FW.Classe;
using MyKernel.BI.Attribut;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;

namespace MyKernel.BI.BI.Classe
{
    using MyKernel.BI.BI.Interface;
    using MyKernel.BI.BI.MyEnum;

    [ClasseAutomatized(Cle = "DestinationETLDW", InitialiserAuCharger = false, HasPreCharger = true, HasPostCharger = true, HasPostEnregistrer = true)]
    public sealed class DestinationETLDW : DestinationETLBase, IEnregistrerHeritage, IChargerHeritable, IEnregistrable, ICopyable
    {
        public const bool IS_NOM_TABLE_SQL_DYNAMIQUE_PAR_DEFAUT = false;
        public const bool IS_CONSERVER_INDEX_PAR_DEFAUT = false;
        /// <summary>
        /// Used by Initialiser, as the fallback on load, and as the default passed on save.
        /// </summary>
        public const int NOMBRE_MULTI_LIGNE_PAR_DEFAUT = 10000;
        private ValeurHeritable<bool> _isNomTableSQLDynamique;
        private ValeurHeritable<string> _nomTableSQL;
        private ValeurHeritable<bool> _isConserverIndex;
        private int _nombreMultiLigne;
        /// <summary>
        /// Stays at -1 until SetNiveauAEnregistrer or the setter changes it. Neither Initialiser
        /// nor Copy touches it.
        /// </summary>
        private int _niveauAEnregistrer = -1;

        internal DestinationETLDW()
        {
            Initialiser();
        }

        #region Propriétés

        /// <summary>
        /// Cette propriété possède un <see cref="EnumDestinationType" />.
        /// </summary>
        public override EnumDestinationType DestinationType
        {
            get
            {
                return EnumDestinationType.DW;
            }
        }

        // Heritable :
        // =====================
        [ProprieteAutomatized(IsPersistant = false, ValeurParDefaut = "$new ValeurHeritable<bool>(IS_NOM_TABLE_SQL_DYNAMIQUE_PAR_DEFAUT, -1)$")]
        public ValeurHeritable<bool> IsNomTableSQLDynamique
        {
            get
            {
                return _isNomTableSQLDynamique;
            }
            set
            {
                _isNomTableSQLDynamique = value;
            }
        }

        [ProprieteAutomatized(IsPersistant = false, ValeurParDefaut = "$new ValeurHeritable<string>(string.Empty, -1)$")]
        public ValeurHeritable<string> NomTableSQL
        {
            get
            {
                return _nomTableSQL;
            }
            set
            {
                _nomTableSQL = value;
            }
        }

        [ProprieteAutomatized(IsPersistant = false, ValeurParDefaut = "$new ValeurHeritable<bool>(IS_CONSERVER_INDEX_PAR_DEFAUT, -1)$")]
        public ValeurHeritable<bool> IsConserverIndex
        {
            get
            {
                return _isConserverIndex;
            }
            set
            {
                _isConserverIndex = value;
            }
        }

        /// <summary>
        /// Key and gray key are the same, so old and new saved forms both use NombreMultiligne.
        /// </summary>
        [ProprieteAutomatized(Cle = "NombreMultiligne", CleGray = "NombreMultiligne", ValeurParDefaut = NOMBRE_MULTI_LIGNE_PAR_DEFAUT)]
        public int NombreMultiLigne
        {
            get
            {
                return _nombreMultiLigne;
            }
            set
            {
                _nombreMultiLigne = value;
            }
        }

        #endregion Propriétés

        #region Méthodes
        /// <summary>
        /// Writes under keys ending in Heritable. A value whose Heritage rejects the current level
        /// is left out, so a later load keeps the wrapper it already had for that setting.
        /// </summary>
        private void EnregistrerHeritableExecution(GroupePersistantDico groupe, EnumEnregistrerArgs args)
        {
            if (this.IsNomTableSQLDynamique.Heritage.IsNiveauAEnregistrer(NiveauHeritageAEnregistrer))
            {
                groupe.AjouterValeur(this.IsNomTableSQLDynamique.Valeur, "IsNomTableSQLDynamiqueHeritable");
            }

            if (this.NomTableSQL.Heritage.IsNiveauAEnregistrer(NiveauHeritageAEnregistrer))
            {
                groupe.AjouterValeur(this.NomTableSQL.Valeur, "NomTableSQLHeritable");
            }

            if (this.IsConserverIndex.Heritage.IsNiveauAEnregistrer(NiveauHeritageAEnregistrer))
            {
                groupe.AjouterValeur(this.IsConserverIndex.Valeur, "IsConserverIndexHeritable");
            }
        }

        /// <summary>
        /// Each setting is replaced only when the group holds either its Heritable key or its plain
        /// key. The new wrapper is built from the value alone, so it gets whatever level that
        /// one-argument constructor gives.
        /// </summary>
        private RetourAvecListErreur ChargerHeritableExecution(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
        {
            RetourAvecListErreur retour = new();

            if (groupe.Contains("IsNomTableSQLDynamiqueHeritable", "IsNomTableSQLDynamique"))
            {
                IsNomTableSQLDynamique = new ValeurHeritable<bool>(groupe.GetProprieteAndRemove<bool>("IsNomTableSQLDynamiqueHeritable", "IsNomTableSQLDynamique"));
            }

            if (groupe.Contains("NomTableSQLHeritable", "NomTableSQL"))
            {
                // Read with GetPropriete and an empty-string fallback, where the two boolean reads
                // use GetProprieteAndRemove.
                string nomTableSQL = groupe.GetPropriete<string>("NomTableSQLHeritable", "NomTableSQL", string.Empty);
                NomTableSQL = new ValeurHeritable<string>(nomTableSQL);
            }

            if (groupe.Contains("IsConserverIndexHeritable", "IsConserverIndex"))
            {
                IsConserverIndex = new ValeurHeritable<bool>(groupe.GetProprieteAndRemove<bool>("IsConserverIndexHeritable", "IsConserverIndex"));
            }

            return retour;
        }

        /// <summary>
        /// Raises the level of all three current wrappers and always reports success. Because
        /// Charger calls it before reading keys, a wrapper the load does not replace keeps the
        /// raised level.
        /// </summary>
        private RetourAvecErreur AugmenterNiveauHeritageExecution(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
        {
            IsNomTableSQLDynamique.Heritage.AugmenterHeritage();
            NomTableSQL.Heritage.AugmenterHeritage();
            IsConserverIndex.Heritage.AugmenterHeritage();
            return RetourAvecErreur.OperationReussie;
        }

        /// <summary>
        /// The level that each wrapper's Heritage is asked about when heritable values are saved.
        /// </summary>
        public int NiveauHeritageAEnregistrer
        {
            get
            {
                return _niveauAEnregistrer;
            }
            set
            {
                _niveauAEnregistrer = value;
            }
        }

        public void SetNiveauAEnregistrer(int niveau)
        {
            NiveauHeritageAEnregistrer = niveau;
        }

        /// <summary>
        /// Resets every setting, with new wrappers at level -1, but leaves
        /// NiveauHeritageAEnregistrer unchanged.
        /// </summary>
        public void InitialiserHeritable()
        {
            Initialiser();
        }

        public override ICopyable CreerInstance()
        {
            return new DestinationETLDW();
        }

        /// <summary>
        /// No reset before loading, as set by InitialiserAuCharger = false. The current wrappers
        /// have their level raised, then NombreMultiLigne and the heritable keys are read.
        /// </summary>
        public override RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
        {
            RetourAvecListErreur retour = new();
            RetourAvecListErreur retourTmp = base.Charger(groupe, args, isChargerDepuisGray);
            if (!retourTmp.IsOperationReussie)
            {
                return retourTmp;
            }

            // If raising the level fails, the load stops before reading any value and returns only
            // that error.
            RetourAvecErreur retourVide = AugmenterNiveauHeritageExecution(groupe, args, isChargerDepuisGray);
            if (!retourVide.IsOperationReussie)
            {
                retour.Add(retourVide);
                return retour;
            }

            NombreMultiLigne = groupe.GetProprieteAndRemove<int>("NombreMultiligne", "NombreMultiligne", NOMBRE_MULTI_LIGNE_PAR_DEFAUT);
            RetourAvecListErreur retourHeritageDW = this.ChargerHeritableExecution(groupe, args, isChargerDepuisGray);
            // Errors from the heritable reads are added to the result, but NombreMultiLigne is
            // already set and the method still returns normally.
            if (!retourHeritageDW.IsOperationReussie)
            {
                retour.AddRange(retourHeritageDW);
            }

            return retour;
        }

        public override void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
        {
            base.Enregistrer(groupe, args);

            // The count is written with its default, then only the heritable values whose level is
            // to be saved.
            groupe.AjouterValeur(this.NombreMultiLigne, "NombreMultiligne", NOMBRE_MULTI_LIGNE_PAR_DEFAUT);
            this.EnregistrerHeritableExecution(groupe, args);
        }

        /// <exception cref="InterneException">Lorsque <paramref name="elementACopier" /> est différent de ce type.</exception>
        public override void Copy(ICopyable elementACopier, CopyArgs copyArgs)
        {
            // The base copy does nothing, so the type check below does all the rejecting.
            base.Copy(elementACopier, copyArgs);

            DestinationETLDW etlDW = elementACopier as DestinationETLDW;
            if (etlDW == null)
            {
                throw new InterneException("Le type de l'argument " + elementACopier.GetType() + " n'est pas de type " + this.GetType());
            }
            // The heritable values are copied into the copy's own wrappers, so source and copy
            // share no instance.
            IsNomTableSQLDynamique.Copy(etlDW.IsNomTableSQLDynamique, copyArgs);
            NomTableSQL.Copy(etlDW.NomTableSQL, copyArgs);
            IsConserverIndex.Copy(etlDW.IsConserverIndex, copyArgs);
            // NiveauHeritageAEnregistrer is not copied, so the target keeps its own save level.
            NombreMultiLigne = etlDW.NombreMultiLigne;
        }

        protected override void Initialiser()
        {
            base.Initialiser();
            // Each reset replaces the wrappers with new ones at level -1. For example,
            // IsConserverIndex becomes false at -1, and NombreMultiLigne becomes 10000 below.
            IsNomTableSQLDynamique = new ValeurHeritable<bool>(IS_NOM_TABLE_SQL_DYNAMIQUE_PAR_DEFAUT, -1);
            NomTableSQL = new ValeurHeritable<string>(string.Empty, -1);
            IsConserverIndex = new ValeurHeritable<bool>(IS_CONSERVER_INDEX_PAR_DEFAUT, -1);
            NombreMultiLigne = NOMBRE_MULTI_LIGNE_PAR_DEFAUT;
        }

        public override string Cle
        {
            get
            {
                return "DestinationETLDW";
            }
        }
        #endregion Méthodes
    }
}
