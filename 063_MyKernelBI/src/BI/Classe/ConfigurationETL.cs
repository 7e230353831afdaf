/*
 * Holds the ETL settings of a model: the insertion mode, the timeout and the connection and
 * error-tolerance flags, each wrapped in an inheritable value, plus a destination that is either a
 * data warehouse or a CSV target. Charger first raises the inheritance level of the values already
 * held. It then reads each setting present in the persistence group, rebuilds the insertion mode
 * and the destination when their type keys appear, and ends with the destination's own loader.
 * Enregistrer writes the destination, then only the values whose inheritance level matches
 * NiveauHeritageAEnregistrer. Copy rebuilds the insertion mode and the destination to the source's
 * kinds before copying each value into them.
 */
using System;
using MyCore.FW.Classe;
using MyException.FW.Classe;
using MyKernel.BI.Attribut;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.BI.Interface;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;

namespace MyKernel.BI.BI.Classe
{
    [ClasseAutomatized(
    Cle = "ConfigurationETL",
    HasPostCharger = true,
    HasPostEnregistrer = true,
    HasPreCopy = true,
    HasPreCharger = true,
    InitialiserAuCharger = false)]
    public sealed partial class ConfigurationETL : 
        IEnregistrerHeritage,
        IChargerHeritable,
        IEnregistrable, ICopyable
    {
        #region Proprietes
        [ProprieteAutomatized(
        IsPersistant = false,
        TypeDeCopie = EnumCasDeCopie.TypeDObjet,
        ValeurParDefaut = "$new ValeurHeritable<ModeInsertionBase>(new ModeInsertionSuppInsertion(), -1)$")]
        public ValeurHeritable<ModeInsertionBase> ModeInsertion { get; set; }

        [ProprieteAutomatized(
        IsPersistant = false,
        ValeurParDefaut = "$new ValeurHeritable<TimeSpan>(Constante.DEFAULT_TIMEOUT, -1)$")]
        public ValeurHeritable<TimeSpan> TimeOut { get; set; }

        [ProprieteAutomatized(
        IsPersistant = false,
        Cle = "IsTimeOutConnexion",
        ValeurParDefaut = "$new ValeurHeritable<bool>(true, -1)$")]
        public ValeurHeritable<bool> IsTimeOutConnexion { get; set; }
        
        [ProprieteAutomatized(
        IsPersistant = false,
        Cle = "IsCloseConnexion",
        ValeurParDefaut = "$new ValeurHeritable<bool>(false, -1)$")]
        public ValeurHeritable<bool> IsFermerConnexion { get; set; }

        [ProprieteAutomatized(
        IsPersistant = false,
        ValeurParDefaut = "$new ValeurHeritable<bool>(false, -1)$")]
        public ValeurHeritable<bool> IsTolererdErreurETL { get; set; }

        /// <summary>
        /// ConditionCharger is false, so the generic loader skips this property;
        /// ChargerProprieteETL picks the destination type and DestinationETL.Charger fills it.
        /// </summary>
        [ProprieteAutomatized(
        Cle = "",
        ConditionCharger = "false",
        ValeurParDefaut = "$new DestinationETLDW()$",
        TypeDeCopie = EnumCasDeCopie.TypeDObjet)]
        public DestinationETLBase DestinationETL { get; set; }

        private int m_NiveauHeritageAEnregistrer = -1;

        public int NiveauHeritageAEnregistrer
        {
            get => m_NiveauHeritageAEnregistrer; 
            set => m_NiveauHeritageAEnregistrer = value; 
        }

        /// <summary>
        /// Passes the level on to a data-warehouse destination as well, so that destination and
        /// these settings filter what they write by the same level; a CSV destination does not
        /// receive it.
        /// </summary>
        public void SetNiveauAEnregistrer(int niveau)
        {
            if (DestinationETL is DestinationETLDW DestinationETLDW)
                DestinationETLDW.SetNiveauAEnregistrer(niveau);
            NiveauHeritageAEnregistrer = niveau;
        }
    
        #endregion
        #region Constructeurs
        /// <summary>
        /// Private, so instances come from CreerInstance or from the internal constructor. A
        /// CreerInstance object has no model until Copy assigns the source's one.
        /// </summary>
        private ConfigurationETL()
        {
            Initialiser();
        }

        internal ConfigurationETL(Modele modele) : this()
        {
            m_Modele = modele;
        }
        #endregion
        #region Methodes privees
        /// <summary>
        /// Tries the whole string first, then the string without its first character. For example
        /// "DW" parses directly, while "_CSV" fails and then parses as "CSV". If both attempts
        /// fail, the result is the enum's zero value. The slice is taken before any parse, so the
        /// input needs at least one character.
        /// </summary>
        private static EnumDestinationType GetDestinationType(string valeur)
        {
            string valeurSansCast = valeur[1..];
            return Enum.TryParse(valeur, out EnumDestinationType valeurRetour)
                ? valeurRetour
                : Enum.TryParse(valeurSansCast, out valeurRetour)
                    ? valeurRetour
                    : valeurRetour;
        }

        /// <summary>
        /// Feeds the group to whichever insertion mode is current at that moment. In
        /// ChargerProprieteETL this runs before the mode may be replaced.
        /// </summary>
        internal void LoadModeInsertion(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerModif)
        {
            ModeInsertion.Valeur.AddPersistenceItems(groupe, args, isChargerModif);
        }

        /// <summary>
        /// Maps the persisted mode name to the enum by exact string comparison; an unknown name
        /// raises an internal exception that includes the name.
        /// </summary>
        private static EnumModeInsertion GetModeInsertionDepuisString(string modeInsertion)
        {
            if (modeInsertion == StringCatalog.arw(-2049172547))
                return EnumModeInsertion.SuppressionTable;
            if (modeInsertion == StringCatalog.arw(-2049172656))
                return EnumModeInsertion.Cumul;
            if (modeInsertion == StringCatalog.arw(-2049172669))
                return EnumModeInsertion.MiseAJourLigneInsertion;
            if (modeInsertion == StringCatalog.arw(-2049172613))
                return EnumModeInsertion.InsertUpdate;
            throw new InterneException(StringCatalog.arw(-2049172625) + modeInsertion);
        }

        /// <summary>
        /// Replaces the current mode with a fresh one of the requested kind. All modes except
        /// SuppressionTable receive m_Modele, so the model must be set before calling; any other
        /// value throws.
        /// </summary>
        public void CreerModeInsertion(EnumModeInsertion modeInsertion)
        {
            switch (modeInsertion)
            {
                case EnumModeInsertion.SuppressionTable:
                    ModeInsertion = new(new SuppressionTableInsertionMode(), -1);
                    break;
                case EnumModeInsertion.Cumul:
                    ModeInsertion = new(new CumulativeModeInsertion(m_Modele));
                    break;
                case EnumModeInsertion.MiseAJourLigneInsertion:
                    ModeInsertion = new(new ModeInsertionSupprLigneInsert(m_Modele));
                    break;
                case EnumModeInsertion.InsertUpdate:
                    ModeInsertion = new(new InsertUpdateMode(m_Modele));
                    break;
                default:
                    throw new ArgumentOutOfRangeException(StringCatalog.arw(-2049172687)); 
            }
        }

        /// <summary>
        /// Values other than DW and CSV leave the current destination unchanged.
        /// </summary>
        public void CreerDestinationETL(EnumDestinationType destinationType)
        {
            switch(destinationType)
            {
                case EnumDestinationType.DW:
                    DestinationETL = new DestinationETLDW();
                    break;

                case EnumDestinationType.CSV:
                    DestinationETL = new DestinationETLCSV();
                    break;
            };
        }

        /// <summary>
        /// Returns the table name only for a data-warehouse destination, and that name may be null;
        /// a CSV destination yields an empty string.
        /// </summary>
        public string? GetNomTableSQL()
        {
            if(DestinationETL is DestinationETLDW destinationETLDW)
                return destinationETLDW.NomTableSQL?.Valeur;

            return string.Empty;
        }
        /// <summary>
        /// An empty or null name is ignored, and only a data-warehouse destination takes the name.
        /// </summary>
        public void SetNomTableSQL(ValeurHeritable<string?> nomTableSQL)
        {
            if (string.IsNullOrEmpty(nomTableSQL.Valeur))
                return;

            if (DestinationETL is DestinationETLDW destinationETLDW)
                 destinationETLDW.NomTableSQL = nomTableSQL;
        }

        /// <summary>
        /// Order matters here. The destination type is read with GetPropriete, which leaves the
        /// entry in the group, so DestinationETL.Charger can still see the group's content at the
        /// end. If the insertion-mode key is present, the mode is rebuilt and loaded; a failure
        /// returns at once and skips the destination load.
        /// </summary>
        private RetourAvecListErreur ChargerProprieteETL(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerModif)
        {
            if (groupe.Contains(StringCatalog.arw(-2049172674), StringCatalog.arw(-2049170224)))
            {
                CreerDestinationETL(
                    groupe.GetPropriete(
                        StringCatalog.arw(-2049172674),
                        StringCatalog.arw(-2049170224),
                        EnumDestinationType.CSV,
                        GetDestinationType));
            }
            // Each value read here is wrapped in a new inheritable value built from the loaded
            // setting alone, unlike the -1 level used by Initialiser.
            if (groupe.Contains(StringCatalog.arw(-2049170230)))
                IsTimeOutConnexion = new(groupe.GetProprieteAndRemove<bool>(StringCatalog.arw(-2049170230), true));
            if(groupe.Contains(StringCatalog.arw(-2049170207), StringCatalog.arw(-2049170278)))
                IsFermerConnexion = new(groupe.GetProprieteAndRemove(StringCatalog.arw(-2049170207), StringCatalog.arw(-2049170278), false, null));
            if(groupe.Contains(StringCatalog.arw(-2049170254)))
                IsTolererdErreurETL = new(groupe.GetProprieteAndRemove<bool>(StringCatalog.arw(-2049170254), false));

            LoadModeInsertion(groupe, args, isChargerModif);
            if(groupe.Contains(StringCatalog.arw(-2049170266)))
            {
                TimeSpan timeOut = groupe.GetProprieteAndRemove<TimeSpan>(StringCatalog.arw(-2049170266), Constante.DEFAULT_TIMEOUT);
                TimeOut = new(timeOut);
            }

            // A model with no recorded date for its last ETL run is flagged for ETL
            // reinitialisation on every load.
            if (!m_Modele.DetailsDernierETL.DateDernierETL.HasValue)
                m_Modele.IsReinitialiserETL = true;

            if(groupe.Contains(StringCatalog.arw(-2049170367), StringCatalog.arw(-2049170320)))
            {
                CreerModeInsertion(groupe.GetPropriete(StringCatalog.arw(-2049170367), StringCatalog.arw(-2049170320), EnumModeInsertion.InsertUpdate, GetModeInsertionDepuisString));
                RetourAvecListErreur retour = ModeInsertion.Valeur.Charger(groupe, args, isChargerModif);
                if(!retour.IsOperationReussie)
                    return retour;
            }
            return DestinationETL.Charger(groupe, args, isChargerModif);
        }

        /// <summary>
        /// Recreates the insertion mode and the destination with the same kinds as the source, so
        /// the Copy calls that follow work on objects of matching types.
        /// </summary>
        private void Copier(ConfigurationETL configurationModifSource)
        {
            CreerModeInsertion(configurationModifSource.ModeInsertion.Valeur.ModeInsertion);
            CreerDestinationETL(configurationModifSource.DestinationETL.DestinationType);
        }
        /// <summary>
        /// Each inheritable value is written only when its inheritance level matches
        /// NiveauHeritageAEnregistrer; the destination is written separately in Enregistrer.
        /// </summary>
        private void EnregistrerProprieteETL(GroupePersistantDico groupe, EnumEnregistrerArgs args)
        {
            if(IsTimeOutConnexion.Heritage.IsNiveauAEnregistrer(NiveauHeritageAEnregistrer))
                groupe.AjouterValeur(IsTimeOutConnexion.Valeur, StringCatalog.arw(-2049170230));
            if(IsFermerConnexion.Heritage.IsNiveauAEnregistrer(NiveauHeritageAEnregistrer))
                groupe.AjouterValeur(IsFermerConnexion.Valeur, StringCatalog.arw(-2049170207));

            if (IsTolererdErreurETL.Heritage.IsNiveauAEnregistrer(NiveauHeritageAEnregistrer))
                groupe.AjouterValeur(IsTolererdErreurETL.Valeur, StringCatalog.arw(-2049170254));

            if(ModeInsertion.Heritage.IsNiveauAEnregistrer(NiveauHeritageAEnregistrer))
                groupe.AjouterIEnregistrable(args, ModeInsertion.Valeur);

            if(TimeOut.Heritage.IsNiveauAEnregistrer(NiveauHeritageAEnregistrer))
                groupe.AjouterValeur(TimeOut.Valeur, StringCatalog.arw(-2049170266));
        }

        /// <summary>
        /// The arguments are not used, and the method reports success once all five values have
        /// been raised.
        /// </summary>
        private RetourAvecErreur EnregistrerProprietesETLApresEnregistrement(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerModif)
        {
            // Raises the inheritance level of already-held values before new ones are read.
            IsTimeOutConnexion.Heritage.AugmenterHeritage();
            IsFermerConnexion.Heritage.AugmenterHeritage();
            IsTolererdErreurETL.Heritage.AugmenterHeritage();
            ModeInsertion.Heritage.AugmenterHeritage();
            TimeOut.Heritage.AugmenterHeritage();
            return RetourAvecErreur.OperationReussie;
        }
        #endregion

        #region Methodes protegees
        public void InitialiserHeritable()
        {
            Initialiser();
        }
        /// <summary>
        /// Runs only when the current timeout key is absent. It takes the timeout from the older
        /// key, defaulting to two minutes. A value equal to the parent connection's timeout is
        /// reset to two minutes, and the connection flag becomes true exactly when the result is
        /// two minutes. For example, 5 minutes against a parent's 5 gives 2 minutes and true, while
        /// 10 minutes against 5 keeps 10 and false. With no model or parent connection, the
        /// comparison is against null and never matches.
        /// </summary>
        private void PreChargementLivraison(GroupePersistantDico groupe)
        {
            if (groupe.Contains(StringCatalog.arw(-2049170266)))
                return;

            TimeSpan timeOut = groupe.GetProprieteAndRemove<TimeSpan>(StringCatalog.arw(-2049170332), new TimeSpan(0, 2, 0));
            TimeSpan? timeOutParent = m_Modele?.GetConnexionBaseDeDonneeParent()?.TimeOut;
            if(timeOut == timeOutParent)
                timeOut = new TimeSpan(0, 2, 0);
            IsTimeOutConnexion = new ValeurHeritable<bool>(timeOut == new TimeSpan(0, 2, 0));
            TimeOut = new(timeOut);
        }
        #endregion

        #region Methodes publiques
        public ICopyable CreerInstance() =>new ConfigurationETL();

        /// <summary>
        /// The flag is passed on as the modification-load flag of ChargerProprieteETL.
        /// </summary>
        public RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
        {
            RetourAvecListErreur retour = new();
            RetourAvecErreur retourProprieteETL = EnregistrerProprietesETLApresEnregistrement(groupe, args, isChargerDepuisGray);
            if (!retourProprieteETL.IsOperationReussie)
            {
                retour.Add(retourProprieteETL);
                return retour;
            }

            RetourAvecListErreur retour2 = ChargerProprieteETL(groupe, args, isChargerDepuisGray);
            if(!retour2.IsOperationReussie)
                retour.AddRange(retour2);
            return retour;
        }

        public void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
        {
            // The destination is added before the ETL values, and without the inheritance-level
            // filter.
            groupe.AjouterIEnregistrable(args, DestinationETL, false, string.Empty);
            EnregistrerProprieteETL(groupe, args);
        }

        public void Copy(ICopyable elementACopier, CopyArgs copyArgs)
        {
            // Any source that is not a ConfigurationETL raises an internal exception built from
            // both type names.
            if(elementACopier is not ConfigurationETL configuratiobModif)
                throw new InterneException(StringCatalog.arw(-2049177044) + elementACopier.GetType() + StringCatalog.arw(-2049176684) + GetType());

            // The model is taken first because Copier builds the new insertion modes with
            // m_Modele.
            m_Modele = configuratiobModif.m_Modele;
            Copier(configuratiobModif);
            ModeInsertion.Copy(configuratiobModif.ModeInsertion, copyArgs);
            // These ValeurHeritable objects are copied, so each configuration keeps its own
            // afterwards.
            TimeOut.Copy(configuratiobModif.TimeOut, copyArgs);
            IsTimeOutConnexion.Copy(configuratiobModif.IsTimeOutConnexion, copyArgs);
            IsFermerConnexion.Copy(configuratiobModif.IsFermerConnexion, copyArgs);
            IsTolererdErreurETL.Copy(configuratiobModif.IsTolererdErreurETL, copyArgs);
            DestinationETL.Copy(configuratiobModif.DestinationETL, copyArgs);
        }
        #endregion

        public string Cle => StringCatalog.arw(-2049170410);

        /// <summary>
        /// Resets every setting to its default inheritable value at level -1, with a deletion-table
        /// insertion mode and a data-warehouse destination. The private constructor calls it, and
        /// so does InitialiserHeritable.
        /// </summary>
        private void Initialiser()
        {
            ModeInsertion = new ValeurHeritable<ModeInsertionBase>(new SuppressionTableInsertionMode(), -1);
            TimeOut = new ValeurHeritable<TimeSpan>(Constante.DEFAULT_TIMEOUT, -1);
            IsTimeOutConnexion = new ValeurHeritable<bool>(true, -1);
            IsFermerConnexion = new(false, -1);
            IsTolererdErreurETL = new ValeurHeritable<bool>(false, -1);
            DestinationETL = new DestinationETLDW();
        }
    }
}
