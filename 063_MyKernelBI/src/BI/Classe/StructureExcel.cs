/*
 * Describes how an Excel file is read for import: whether it has a header row and which row it is
 * on, the first data row, the sheet, the cell path, several flags and four lists of flagged or
 * greyed cells. Charger first lets the base class reset everything through Initialiser and read
 * the cache flag, then reads each setting from the GroupePersistantDico, removing it as it goes.
 * Enregistrer writes the same keys back, and Copy and IsSameSettings walk the same fields in the
 * same order. PreCharger and IsPreEnregistrable give callers simple checks on the current settings
 * before load and save.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MyCore.FW.Classe;
using MyException.FW.Classe;
using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Moteur;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using MyTranslation.FW;

namespace MyKernel.BI.BI.Classe
{
    /// <summary>
    /// Callers that only need to read the settings can use the IReadOnlyConfigurationExcel view,
    /// which exposes the flagged-cell lists through the Get methods below.
    /// </summary>
    [ClasseAutomatized(HasPostCharger = true, HasPreCharger = true)]
    public sealed class StructureExcel : StructureFichierBase, IReadOnlyConfigurationExcel
    {
        /// <summary>
        /// Backing field for IsEntete; true by default, and cleared during Charger when the legacy
        /// header row number is -1.
        /// </summary>
        private bool _IsEntete;

        /// <summary>
        /// Header row number, 1 by default, so the header sits on the first row.
        /// </summary>
        private int _NoLigneEntete;

        /// <summary>
        /// First row read as data, 2 by default, the row right after a default header on row 1.
        /// </summary>
        private int _NoPremiereLigneImportation;

        /// <summary>
        /// Cell path; PreCharger rejects an empty or null value while SelectionDonnee is
        /// CheminCellules.
        /// </summary>
        private string _CheminCellules;

        /// <summary>
        /// Sheet number, 1 by default.
        /// </summary>
        private int _NumeroFeuille;

        /// <summary>
        /// Chooses how the data range is selected; with the default CheminCellules, the cell path
        /// is required.
        /// </summary>
        private EnumSelectionDonnee _SelectionDonnee;

        private bool _IsInstanceEnCours;

        /// <summary>
        /// Together with _IsEntete, decides IsPreEnregistrable.
        /// </summary>
        private bool _IsModeListing;

        private bool _IsForcerCalculFormule;

        /// <summary>
        /// Like the three lists below, this is created empty by Initialiser and filled in place by
        /// Charger and Copy rather than replaced.
        /// </summary>
        private List<PointPersistant> _CellulesFlagIndicateur;

        private List<PointPersistant> _CellulesFlagColonne;

        private List<PointPersistant> _CellulesFlagLigne;

        private List<PointPersistant> _CellulesGrised;

        public StructureExcel()
            : base()
        {
        }

        /// <inheritdoc cref="IReadOnlyConfigurationExcel.IsEntete" />
        [ProprieteAutomatized(Cle = "HasHeader", CleGray = "HasEntete", ValeurParDefaut = true, OrdreEnregistrer = -11)]
        public bool IsEntete
        {
            get
            {
                return this._IsEntete;
            }
            set
            {
                this._IsEntete = value;
            }
        }

        /// <inheritdoc cref="IReadOnlyConfigurationExcel.NoLigneEntete" />
        [ProprieteAutomatized(Cle = "LabelRow", ValeurParDefaut = 1, OrdreEnregistrer = -10)]
        public int NoLigneEntete
        {
            get
            {
                return this._NoLigneEntete;
            }
            set
            {
                this._NoLigneEntete = value;
            }
        }

        /// <inheritdoc cref="IReadOnlyConfigurationExcel.NoPremiereLigneImportation" />
        [ProprieteAutomatized(Cle = "FirstRowImport", CleGray = "PremLigneImport", ValeurParDefaut = 2, OrdreEnregistrer = -9)]
        public int NoPremiereLigneImportation
        {
            get
            {
                return this._NoPremiereLigneImportation;
            }
            set
            {
                this._NoPremiereLigneImportation = value;
            }
        }

        /// <inheritdoc cref="IReadOnlyConfigurationExcel.CheminCellules" />
        [ProprieteAutomatized(Cle = "Cell", ValeurParDefaut = "", OrdreEnregistrer = -7)]
        public string CheminCellules
        {
            get
            {
                return this._CheminCellules;
            }
            set
            {
                this._CheminCellules = value;
            }
        }

        /// <inheritdoc cref="IReadOnlyConfigurationExcel.NumeroFeuille" />
        [ProprieteAutomatized(Cle = "SheetNumber", ValeurParDefaut = 1, OrdreEnregistrer = -7)]
        public int NumeroFeuille
        {
            get
            {
                return this._NumeroFeuille;
            }
            set
            {
                this._NumeroFeuille = value;
            }
        }

        /// <inheritdoc cref="IReadOnlyConfigurationExcel.SelectionDonnee" />
        [ProprieteAutomatized(Cle = "DataChoice", ValeurParDefaut = EnumSelectionDonnee.CheminCellules)]
        public EnumSelectionDonnee SelectionDonnee
        {
            get
            {
                return this._SelectionDonnee;
            }
            set
            {
                this._SelectionDonnee = value;
            }
        }

        /// <inheritdoc cref="IReadOnlyConfigurationExcel.IsInstanceEnCours" />
        [ProprieteAutomatized(Cle = "IsInstanceInProgress", ValeurParDefaut = false, OrdreEnregistrer = -6)]
        public bool IsInstanceEnCours
        {
            get
            {
                return this._IsInstanceEnCours;
            }
            set
            {
                this._IsInstanceEnCours = value;
            }
        }

        /// <inheritdoc cref="IReadOnlyConfigurationExcel.IsModeListing" />
        [ProprieteAutomatized(Cle = "IsListingMode", ValeurParDefaut = true, OrdreEnregistrer = -5)]
        public bool IsModeListing
        {
            get
            {
                return this._IsModeListing;
            }
            set
            {
                this._IsModeListing = value;
            }
        }

        /// <inheritdoc cref="IReadOnlyConfigurationExcel.IsForcerCalculFormule" />
        [ProprieteAutomatized(Cle = "IsForceCalcFormula", ValeurParDefaut = false, OrdreEnregistrer = -4)]
        public bool IsForcerCalculFormule
        {
            get
            {
                return this._IsForcerCalculFormule;
            }
            set
            {
                this._IsForcerCalculFormule = value;
            }
        }

        /// <inheritdoc />
        [ProprieteAutomatized(Cle = "CellsFlagIndicator", ValeurParDefaut = "$d=>new PointPersistant()$", TypeDeCopie = EnumCasDeCopie.ListeDObjet, OrdreEnregistrer = -4)]
        public List<PointPersistant> CellulesFlagIndicateur
        {
            get
            {
                return this._CellulesFlagIndicateur;
            }
            internal set
            {
                this._CellulesFlagIndicateur = value;
            }
        }

        /// <summary>
        /// Returns the live list typed as read-only, without a copy, so later changes to
        /// CellulesFlagIndicateur show through the returned reference.
        /// </summary>
        public IReadOnlyList<PointPersistant> GetCellulesFlagIndicateur()
        {
            return this.CellulesFlagIndicateur;
        }

        /// <inheritdoc />
        [ProprieteAutomatized(Cle = "CellsFlagCollumn", ValeurParDefaut = "$d=>new PointPersistant()$", TypeDeCopie = EnumCasDeCopie.ListeDObjet, OrdreEnregistrer = -3)]
        public List<PointPersistant> CellulesFlagColonne
        {
            get
            {
                return this._CellulesFlagColonne;
            }
            internal set
            {
                this._CellulesFlagColonne = value;
            }
        }

        /// <summary>
        /// Returns the same list instance as CellulesFlagColonne, viewed as read-only.
        /// </summary>
        public IReadOnlyList<PointPersistant> GetCellulesFlagColonne()
        {
            return this.CellulesFlagColonne;
        }

        /// <inheritdoc />
        [ProprieteAutomatized(Cle = "CellsFlagRow", ValeurParDefaut = "$d=>new PointPersistant()$", TypeDeCopie = EnumCasDeCopie.ListeDObjet, OrdreEnregistrer = -2)]
        public List<PointPersistant> CellulesFlagLigne
        {
            get
            {
                return this._CellulesFlagLigne;
            }
            internal set
            {
                this._CellulesFlagLigne = value;
            }
        }

        /// <summary>
        /// Returns the same list instance as CellulesFlagLigne, viewed as read-only.
        /// </summary>
        public IReadOnlyList<PointPersistant> GetCellulesFlagLigne()
        {
            return this.CellulesFlagLigne;
        }

        /// <inheritdoc />
        [ProprieteAutomatized(Cle = "CellsGrised", ValeurParDefaut = "$d=>new PointPersistant()$", TypeDeCopie = EnumCasDeCopie.ListeDObjet, OrdreEnregistrer = -1)]
        public List<PointPersistant> CellulesGrised
        {
            get
            {
                return this._CellulesGrised;
            }
            internal set
            {
                this._CellulesGrised = value;
            }
        }

        /// <summary>
        /// Returns the same list instance as CellulesGrised, viewed as read-only.
        /// </summary>
        public IReadOnlyList<PointPersistant> GetCellulesGrised()
        {
            return this.CellulesGrised;
        }

        /// <summary>
        /// Fails with a translated message when data is selected by cell path but no path is set;
        /// any other selection mode passes whatever CheminCellules holds.
        /// </summary>
        internal RetourAvecErreur PreCharger()
        {
            if (this.SelectionDonnee == EnumSelectionDonnee.CheminCellules
                 && string.IsNullOrEmpty(this.CheminCellules))
            {
                return new RetourAvecErreur(false, Traduction.rs_CheminCelluleMalRenseigne, null);
            }

            return RetourAvecErreur.OperationReussie;
        }

        internal bool IsPreEnregistrable()
        {
            // True only when listing mode and header are both on; for example, a listing without a
            // header gives false.
            return this.IsModeListing && this.IsEntete;
        }

        /// <inheritdoc  />
        internal override bool SupportsSharing()
        {
            // Excel settings are never reported as shareable.
            return false;
        }

        /// <inheritdoc  />
        internal override bool IsSameSettings(StructureFichierBase obj)
        {
            // Any object that is not a StructureExcel is never equal in settings, even if it
            // derives from StructureFichierBase.
            if (obj is StructureExcel conf)
            {
                // Compares every Excel-specific setting, but not IsUtiliseCache from the base
                // class; the lists are compared item by item in order with the items' own
                // equality, so the same points in another order count as different.
                return this.IsEntete == conf.IsEntete
                      && this.NoLigneEntete == conf.NoLigneEntete
                      && this.NoPremiereLigneImportation == conf.NoPremiereLigneImportation
                      && this.CheminCellules == conf.CheminCellules
                      && this.NumeroFeuille == conf.NumeroFeuille
                      && this.SelectionDonnee == conf.SelectionDonnee
                      && this.IsInstanceEnCours == conf.IsInstanceEnCours
                      && this.IsModeListing == conf.IsModeListing
                      && this.IsForcerCalculFormule == conf.IsForcerCalculFormule
                      && Enumerable.SequenceEqual(this.CellulesFlagIndicateur, conf.CellulesFlagIndicateur)
                      && Enumerable.SequenceEqual(this.CellulesFlagColonne, conf.CellulesFlagColonne)
                      && Enumerable.SequenceEqual(this.CellulesFlagLigne, conf.CellulesFlagLigne)
                      && Enumerable.SequenceEqual(this.CellulesGrised, conf.CellulesGrised);
            }

            return false;
        }

        /// <summary>
        /// Reads the groupe before Charger removes any key, so it can see whether IsInstanceEnCours
        /// was saved while IsUtiliseCache was not.
        /// </summary>
        private RetourAvecErreur CompletionApresUpgrade(GroupePersistantDico groupe)
        {
            // Only the presence of the keys is tested, not their values; base.Charger reads
            // IsUtiliseCache without removing it, so its key is still visible here.
            if (groupe.Contains(nameof(this.IsInstanceEnCours))
                 && !groupe.Contains(nameof(this.IsUtiliseCache)))
            {
                // Overrides the true default that base.Charger gave when the key was absent.
                this.IsUtiliseCache = false;
            }

            return RetourAvecErreur.OperationReussie;
        }

        /// <summary>
        /// Fais la completion pour les fichiers avec un header, s'il n'est plus en mode entete on le met a false
        /// </summary>
        /// <param name="groupe"></param>
        private RetourAvecListErreur EnleverEnteteSinonBool(GroupePersistantDico groupe)
        {
            // The legacy key is removed once read, so it does not stay in the groupe after
            // loading.
            if (groupe.Contains("$Excel.NumberRowHeader$"))
            {
                int noLigneEntete = groupe.GetProprieteAndRemove<int>("$Excel.NumberRowHeader$");
                // A value of -1 is the only one that changes anything; any other row number is
                // discarded without setting NoLigneEntete.
                if (noLigneEntete == -1)
                {
                    this.IsEntete = false;
                }
            }

            // Always returns an empty list.
            return new RetourAvecListErreur();
        }

        #region IPersistant

        /// <inheritdoc  />
        public override ICopyable CreerInstance()
        {
            return new StructureExcel();
        }

        /// <inheritdoc cref="StructureFichierBase.Charger" />
        public override RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
        {
            RetourAvecListErreur retour = new RetourAvecListErreur();
            // A failed base load is returned as is, with none of the Excel settings read.
            RetourAvecListErreur calBase = base.Charger(groupe, args, isChargerDepuisGray);
            if (!calBase.IsOperationReussie)
            {
                return calBase;
            }

            // Must run before IsInstanceEnCours is read and removed further down, or its key would
            // already be gone.
            RetourAvecErreur retCompletion = this.CompletionApresUpgrade(groupe);
            if (!retCompletion.IsOperationReussie)
            {
                retour.Add(retCompletion);
                return retour;
            }

            // Also accepts the alternative key HasEntete; without either key IsEntete stays true.
            this.IsEntete = groupe.GetProprieteAndRemove(nameof(this.IsEntete), "HasEntete", true);
            this.NoLigneEntete = groupe.GetProprieteAndRemove(nameof(this.NoLigneEntete), defaut: 1);
            // Also accepts the alternative key PremLigneImport; without either key the first data
            // row is 2.
            this.NoPremiereLigneImportation = groupe.GetProprieteAndRemove(nameof(this.NoPremiereLigneImportation), "PremLigneImport", 2);
            this.CheminCellules = groupe.GetProprieteAndRemove(nameof(this.CheminCellules), defaut: string.Empty);
            this.NumeroFeuille = groupe.GetProprieteAndRemove(nameof(this.NumeroFeuille), defaut: 1);
            this.SelectionDonnee = groupe.GetProprieteAndRemove(nameof(this.SelectionDonnee), defaut: EnumSelectionDonnee.CheminCellules);
            this.IsInstanceEnCours = groupe.GetProprieteAndRemove(nameof(this.IsInstanceEnCours), defaut: false);
            this.IsModeListing = groupe.GetProprieteAndRemove(nameof(this.IsModeListing), defaut: true);
            this.IsForcerCalculFormule = groupe.GetProprieteAndRemove(nameof(this.IsForcerCalculFormule), defaut: false);
            // Fills the list created by Initialiser; each item is built with a new PointPersistant
            // before being loaded, and errors from every list are collected without stopping the
            // load.
            retour.AddRange(groupe.GetListAndRemove(this.CellulesFlagIndicateur, isChargerDepuisGray, args, nameof(this.CellulesFlagIndicateur), valeurParDefaut: g => new PointPersistant()));
            retour.AddRange(groupe.GetListAndRemove(this.CellulesFlagColonne, isChargerDepuisGray, args, nameof(this.CellulesFlagColonne), valeurParDefaut: g => new PointPersistant()));
            retour.AddRange(groupe.GetListAndRemove(this.CellulesFlagLigne, isChargerDepuisGray, args, nameof(this.CellulesFlagLigne), valeurParDefaut: g => new PointPersistant()));
            retour.AddRange(groupe.GetListAndRemove(this.CellulesGrised, isChargerDepuisGray, args, nameof(this.CellulesGrised), valeurParDefaut: g => new PointPersistant()));
            // Runs after IsEntete is read at the top so that a legacy -1 can clear it; run
            // earlier, the read of IsEntete would overwrite it.
            RetourAvecListErreur calEnleverEnteteSinonBool = this.EnleverEnteteSinonBool(groupe);
            if (!calEnleverEnteteSinonBool.IsOperationReussie)
            {
                retour.AddRange(calEnleverEnteteSinonBool);
            }

            return retour;
        }

        /// <inheritdoc cref="StructureFichierBase.Enregistrer" />
        public override void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
        {
            // The defaults passed with each value match those in Initialiser and in Charger, so a
            // value saved and loaded again comes back unchanged.
            groupe.AjouterValeur<bool>(this.IsEntete, nameof(this.IsEntete), true);
            groupe.AjouterValeur<int>(this.NoLigneEntete, nameof(this.NoLigneEntete), defaut: 1);
            groupe.AjouterValeur<int>(this.NoPremiereLigneImportation, nameof(this.NoPremiereLigneImportation), defaut: 2);
            groupe.AjouterValeur<string>(this.CheminCellules, nameof(this.CheminCellules), string.Empty);
            groupe.AjouterValeur<int>(this.NumeroFeuille, nameof(this.NumeroFeuille), defaut: 1);
            groupe.AjouterValeur<bool>(this.IsInstanceEnCours, nameof(this.IsInstanceEnCours), false);
            groupe.AjouterValeur<bool>(this.IsModeListing, nameof(this.IsModeListing), true);
            groupe.AjouterValeur<bool>(this.IsForcerCalculFormule, nameof(this.IsForcerCalculFormule), false);
            groupe.AjouterFromList(args, this.CellulesFlagIndicateur, nameof(this.CellulesFlagIndicateur));
            groupe.AjouterFromList(args, this.CellulesFlagColonne, nameof(this.CellulesFlagColonne));
            groupe.AjouterFromList(args, this.CellulesFlagLigne, nameof(this.CellulesFlagLigne));
            groupe.AjouterFromList(args, this.CellulesGrised, nameof(this.CellulesGrised));
            // Adds IsUtiliseCache through the base class; SelectionDonnee is written after it.
            base.Enregistrer(groupe, args);
            groupe.AjouterValeur<EnumSelectionDonnee>(this.SelectionDonnee, nameof(this.SelectionDonnee), EnumSelectionDonnee.CheminCellules);
        }

        /// <inheritdoc cref="ICopyable" />
        public override void Copy(ICopyable elementACopier, CopyArgs copyArgs)
        {
            // The base call checks the type and copies IsUtiliseCache first; the check below then
            // narrows the type to StructureExcel.
            base.Copy(elementACopier, copyArgs);
            if (!(elementACopier is StructureExcel conf))
            {
                // Any source that derives from StructureFichierBase but is not a StructureExcel
                // ends up here, after IsUtiliseCache has already been copied.
                throw new InterneException($"{nameof(elementACopier)}:[{elementACopier.GetType()}] n'est pas comaptible avec l'élément [{this.GetType()}].");
            }

            this.IsEntete = conf.IsEntete;
            this.NoLigneEntete = conf.NoLigneEntete;
            this.NoPremiereLigneImportation = conf.NoPremiereLigneImportation;
            this.CheminCellules = conf.CheminCellules;
            this.NumeroFeuille = conf.NumeroFeuille;
            this.SelectionDonnee = conf.SelectionDonnee;
            this.IsInstanceEnCours = conf.IsInstanceEnCours;
            this.IsModeListing = conf.IsModeListing;
            this.IsForcerCalculFormule = conf.IsForcerCalculFormule;
            // The four lists are copied into this object's existing instances, so references taken
            // earlier through the Get methods still point at the current lists.
            Cloneur.CopyList(this.CellulesFlagIndicateur, conf.CellulesFlagIndicateur, copyArgs);
            Cloneur.CopyList(this.CellulesFlagColonne, conf.CellulesFlagColonne, copyArgs);
            Cloneur.CopyList(this.CellulesFlagLigne, conf.CellulesFlagLigne, copyArgs);
            Cloneur.CopyList(this.CellulesGrised, conf.CellulesGrised, copyArgs);
        }

        /// <inheritdoc />
        protected override void Initialiser()
        {
            // Resets IsUtiliseCache to true before the Excel fields are set.
            base.Initialiser();
            this.IsEntete = true;
            this.NoLigneEntete = 1;
            this.NoPremiereLigneImportation = 2;
            this.CheminCellules = string.Empty;
            this.NumeroFeuille = 1;
            this.SelectionDonnee = EnumSelectionDonnee.CheminCellules;
            this.IsInstanceEnCours = false;
            this.IsModeListing = true;
            this.IsForcerCalculFormule = false;
            // New empty lists replace the old ones, so references obtained before Charger no
            // longer follow this object.
            this.CellulesFlagIndicateur = new List<PointPersistant>();
            this.CellulesFlagColonne = new List<PointPersistant>();
            this.CellulesFlagLigne = new List<PointPersistant>();
            this.CellulesGrised = new List<PointPersistant>();
        }
        #endregion
    }
}
