/*
 * Wraps one Modele as a view model for an ETL run. The constructor loads the model, and for
 * multi-cube models each TableDW source model, then builds formulas for destination fields and
 * filters and checks the validation rules. It sets the ready flag only if every step succeeds; any
 * failure returns early with EtatProgression at Erreur and a message and detail kept for Etat.
 * During a run the internal methods ViderLesErreurs, Demarrer, ModifierCompteur and Arreter update
 * counters, timer, progress and state, raising change notifications for bound text such as
 * VolumeDonnees and VitesseInsertion. Error log entries are appended and read under one lock.
 */
using MyCore.FW.Classe;
using MyCore.FW.Helper;
using IxbeRix.RUI.VueModele.Interface;
using MyException.FW.Classe;
using MyException.FW.Interface;
using GalroVik.FW.Classe;
using GalroVik.FW.MyEnum;
using GalroVik.RUI.Vue;
using GalroVik.RUI.VueModele;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Execution.Helper;
using MyKernel.BI.Moteur;
using MyKernel.BI.Moteur.MyEnum;
using MyKernel.RUI.Vue.Fenetres;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Regle;
using MyTranslation.FW;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace IxbeRix.RUI.VueModele
{
    [DebuggerDisplay("Nom : {NomPourETL}")]
    public sealed partial class ModeleETLVM : VueModeleBase<Modele>
    {
        private readonly CalculateurRangModele _calculateurRangModele;
        private readonly ISimulateur _simulateur;
        private readonly IReadOnlyList<Champ> _champsDestination;
        private readonly string _nomBase;
        private readonly string _schemaBase;
        private string _messageErreur;
        private string _detailErreur;
        /// <summary>
        /// Row counters start at -1, meaning not yet reported; VolumeDonnees returns null while any
        /// of the five is -1.
        /// </summary>
        private int _nbLigneErreur = -1;
        private int _nbLigneAvertissement = -1;
        /// <summary>
        /// When deleted, modified and added are all 0 after a finished run,
        /// VerifierInformationsResultatsETL reports a run with no result.
        /// </summary>
        internal int _nbLigneModifiee = -1;
        internal int _nbLigneAjoutee = -1;
        internal int _nbLigneSupprimee = -1;

        /// <summary>
        /// Set to true only as the constructor's last step, so any early return leaves
        /// EstBonAPourETL false.
        /// </summary>
        private readonly bool _isBonPourETL;
        private readonly RegleInformation<Modele> _informationsModele;
        private readonly RegleLambda _informationResultatsETL;
        /// <summary>
        /// Guarded by _verrou; created only when the constructor reaches its end, so it stays null
        /// after an early return.
        /// </summary>
        private readonly List<LogDetailErreur> _logDetailErreurs;

        /// <summary>
        /// Property names for change notifications, resolved once through ReflexionHelper from the
        /// member expressions.
        /// </summary>
        private static readonly string _proprieteVolumeDonnees = ReflexionHelper<ModeleETLVM>.GetNomMembreAvecAjout(s => s.VolumeDonnees);
        private bool _isCommenced;
        private static readonly string _proprieteIsCommenced = ReflexionHelper<ModeleETLVM>.GetNomMembreAvecAjout(s => s.IsCommenced);
        private EnumEtatProgression _etatProgression;
        private static readonly string _proprieteEtatProgression = ReflexionHelper<ModeleETLVM>.GetNomMembreAvecAjout(s => s.EtatProgression);
        private static readonly string _proprieteLibelleEtatProgression = ReflexionHelper<ModeleETLVM>.GetNomMembreAvecAjout(s => s.LibelleEtatProgression);
        private static readonly string _proprieteVitesseInsertion = ReflexionHelper<ModeleETLVM>.GetNomMembreAvecAjout(s => s.VitesseInsertion);
        private int _progression;
        private static readonly string _proprieteProgression = ReflexionHelper<ModeleETLVM>.GetNomMembreAvecAjout(s => s.Progression);
        private static readonly string _proprieteIsErreur = ReflexionHelper<ModeleETLVM>.GetNomMembreAvecAjout(s => s.IsErreur);
        private static readonly string _proprieteDuree = ReflexionHelper<ModeleETLVM>.GetNomMembreAvecAjout(s => s.Duree);
        private ChronometreRUI _duree;
        /// <summary>
        /// Lock shared by AjouterLogDetailErreur and Etat so the log list is not copied while an
        /// entry is being added.
        /// </summary>
        private readonly object _verrou = new object();
        private string _messageErreurRUI;
        private readonly RegleComposite _modeleETLValide;
        private ICommand _etatCommand;

        internal ModeleETLVM(
            Modele pBIItemProjet,
            SourceProjetClient pSource,
            IList<RegleBase> pRegles,
            CalculateurRangModele pCalculateurRangModele,
            ISimulateur pISimulateurVersionete,
            string pNomBase,
            string pSchemaBase
            )
            : base(pBIItemProjet)
        {
            _isBonPourETL = false;
            _calculateurRangModele = pCalculateurRangModele;
            _simulateur = pISimulateurVersionete;
            _nomBase = pNomBase;
            _schemaBase = pSchemaBase;

            // The caller's rules are wrapped in one composite so the checks added below join them
            // and its Description can serve as error detail.
            _modeleETLValide = new RegleComposite(pRegles);

            // Requires at least one destination field; the lambda reads _champsDestination, which
            // is only assigned further down.
            ModeleETLValide.Ajouter(new RegleLambda(VerifierChampsPresents));
            if (ObjetBinded.GetConnexionBaseDeDonneeParent() is ConnexionBaseDeDonnee connexionBaseDeDonneeDestination)
            {
                // If any CData database of the destination connection has an editor schema marked
                // deleted, a rule that always fails is added, so the composite can never be
                // respected.
                if (connexionBaseDeDonneeDestination.BaseDeDonnees.OfType<BaseDeDonneeCDataBase>().Where(b => b.GetEditorSchemas().Count != 0).Any(b => b.GetEditorSchemas().Any(s => s.IsDeleted)))
                    ModeleETLValide.Ajouter(new RegleLambda(() => new RetourAvecErreur(false)));
            }

            // Registered in Regles, which RegleHelper.Verifier evaluates below.
            Regles.Add(ModeleETLValide);
            // The information text is a clone of the model's loading history as a string, or null
            // when the model has no history.
            _informationsModele = new RegleInformation<Modele>(ObjetBinded, m => m.HistoriqueChargement?.ClonerHistoriqueChargement().ToString());
            _informationResultatsETL = new RegleLambda(VerifierInformationsResultatsETL);

            // Each failing step from here sets state Erreur and stores message and detail, which
            // Etat shows later, then returns before _isBonPourETL is set.
            IRetourAvecErreur loResult = pSource.ChargerModeleEtConnexion(ObjetBinded, false);
            if (!loResult.IsOperationReussie)
            {
                EtatProgression = EnumEtatProgression.Erreur;
                _messageErreur = loResult.MessageErreur;
                _detailErreur = loResult.DetailErreur;
                return;
            }
            // Multi-cube models also need the source model of each TableDW loaded; the first
            // failure stops the constructor.
            if (ObjetBinded.GetTypeModele() == EnumTypeModele.MultiCube)
            {
                foreach (TableDW lTableDW in ObjetBinded.Tables.OfType<TableDW>())
                {
                    if (lTableDW.ModeleSource != null)
                    {
                        loResult = pSource.ChargerModeleEtConnexion(lTableDW.ModeleSource, false);
                        if (!loResult.IsOperationReussie)
                        {
                            EtatProgression = EnumEtatProgression.Erreur;
                            _messageErreur = loResult.MessageErreur;
                            _detailErreur = loResult.DetailErreur;
                            return;
                        }
                    }
                }
            }
            _champsDestination = ObjetBinded.GetChampDestinationPourCreerDW();//Charger les champs + les agregateur + les filtres

            // Resets progress, timer and counters; state becomes Inconnu and both error texts
            // become empty.
            ViderLesErreurs();

            // Builds the destination field and filter formulas for an ETL execution; it needs
            // _champsDestination loaded just above.
            loResult = ExecutionHelper.GenererFormuleChampsEtFiltre(ObjetBinded, _champsDestination, EnumTypeExecution.ETL);
            if (!loResult.IsOperationReussie)
            {
                EtatProgression = EnumEtatProgression.Erreur;
                _messageErreur = loResult.MessageErreur;
                _detailErreur = loResult.DetailErreur;
                return;
            }
            if (ObjetBinded.GetTypeModele() == EnumTypeModele.MultiCube)
            {
                foreach (TableDW lTableDW in ObjetBinded.Tables.OfType<TableDW>())
                {
                    // Source models already marked IsCharged are skipped.
                    if (lTableDW.ModeleSource != null && !lTableDW.ModeleSource.IsCharged)
                    {
                        loResult = ExecutionHelper.GenererFormuleChampsDestinationEtFiltre(lTableDW.ModeleSource);
                        if (!loResult.IsOperationReussie)
                        {
                            EtatProgression = EnumEtatProgression.Erreur;
                            _messageErreur = loResult.MessageErreur;
                            _detailErreur = loResult.DetailErreur;
                            return;
                        }
                    }

                }
            }

            // Evaluates every registered rule, including the field-presence rule that now sees
            // _champsDestination, before validity is read.
            RegleHelper.Verifier(Regles);

            if (!IsValide().IsOperationReussie)
            {
                EtatProgression = EnumEtatProgression.Erreur;
                _messageErreur = Traduction.rs_ModeleInvalide;
                // The composite's Description explains which rule failed.
                _detailErreur = ModeleETLValide.Description;
                return;
            }

            _logDetailErreurs = new List<LogDetailErreur>();

            _isBonPourETL = true;
        }

        internal bool EstBonAPourETL()
        {
            return _isBonPourETL;
        }

        /// <summary>
        /// Judges only a finished run (state Termine and progress 100): it fails with the no-result
        /// message when deleted, modified and added counts are all 0. In every other case,
        /// including before or during a run, it succeeds.
        /// </summary>
        private IRetourAvecErreur VerifierInformationsResultatsETL()
        {
            if (EtatProgression != EnumEtatProgression.Termine || Progression != 100)
                return new RetourAvecErreur(true);

            if (_nbLigneSupprimee == 0 && _nbLigneModifiee == 0 && _nbLigneAjoutee == 0)
                return new RetourAvecErreur(false, Traduction.rs_ETLSuccesMaisAucunResultat);

            return new RetourAvecErreur(true);
        }

        public RegleInformation<Modele> InformationsModele { get { return _informationsModele; } }
        public RegleLambda InformationResultatsETL { get { return _informationResultatsETL; } }

        /// <summary>
        /// Both this and Etat take _verrou, so an entry is never added while Etat copies the list.
        /// </summary>
        internal void AjouterLogDetailErreur(LogDetailErreur item)
        {
            lock (_verrou)
            {
                _logDetailErreurs.Add(item);
            }
        }

        /// <summary>
        /// Builds the multi-line volume summary; the wording switches between planned and done
        /// forms with _simulateur.IsSimulation, and which lines appear depends on the insertion
        /// mode.
        /// </summary>
        public string? VolumeDonnees
        {
            get
            {
                // Null until ModifierCompteur has set all five counters to values other than -1.
                if (_nbLigneAjoutee == -1 || _nbLigneErreur == -1 || _nbLigneModifiee == -1 || _nbLigneSupprimee == -1 || _nbLigneAvertissement == -1)
                    return null;

                string sRegles = (_simulateur.IsSimulation ?
                    string.Format(Traduction.rs_NASupprimer, _nbLigneSupprimee) :
                    string.Format(Traduction.rs_NSupprimed, _nbLigneSupprimee));

                string sCreer = (_simulateur.IsSimulation ?
                    string.Format(Traduction.rs_NAModifier, _nbLigneModifiee) :
                    string.Format(Traduction.rs_NModified, _nbLigneModifiee));

                string sAjout = (_simulateur.IsSimulation ?
                    string.Format(Traduction.rs_NAAJouter, _nbLigneAjoutee) :
                    string.Format(Traduction.rs_NAjouted, _nbLigneAjoutee));

                // Error and warning lines appear only for non-zero counts; e.g. 3 errors and 0
                // warnings gives just the error line, and 0 and 0 gives none.
                string sErreur = _nbLigneErreur + " " + Traduction.rs_Erreur;
                string sAvertissement = _nbLigneAvertissement + " " + Traduction.rs_Avertissement;
                string sErreurEtAvertissement = "";
                if (_nbLigneErreur != 0 && _nbLigneAvertissement != 0)
                {
                    sErreurEtAvertissement = sErreur + Environment.NewLine + sAvertissement;
                }
                else if (_nbLigneErreur != 0)
                {
                    sErreurEtAvertissement = sErreur;
                }
                else if (_nbLigneAvertissement != 0)
                {
                    sErreurEtAvertissement = sAvertissement;
                }
                switch(ObjetBinded.ConfigurationETL.ModeInsertion.Valeur.ModeInsertion)
                {
                    //ModeSchemaReel
                    case EnumModeInsertion.ModeSchemaReel:
                        {
                            // ModeSchemaReel shows only the added line, followed by errors and
                            // warnings if any.
                            string lLigne = sAjout;
                            if (string.IsNullOrEmpty(sErreurEtAvertissement) == false)
                            {
                                if (string.IsNullOrEmpty(lLigne) == false)
                                    lLigne += Environment.NewLine;
                                lLigne += sErreurEtAvertissement;
                            }
                            return lLigne;
                        }
                    //ModeExecution
                    case EnumModeInsertion.ModeBaseBureau:
                    case EnumModeInsertion.ModeTest:
                        {
                            // ModeBaseBureau and ModeTest show deleted, then added, then errors
                            // and warnings if any.
                            string lLigne = sRegles;
                            if (string.IsNullOrEmpty(lLigne) == false)
                                lLigne += Environment.NewLine;
                            lLigne += sAjout;
                            if (string.IsNullOrEmpty(sErreurEtAvertissement) == false)
                            {
                                if (string.IsNullOrEmpty(lLigne) == false)
                                    lLigne += Environment.NewLine;
                                lLigne += sErreurEtAvertissement;
                            }
                            return lLigne;
                        }
                    //ModeSimulation
                    case EnumModeInsertion.ModeSimulation:
                        {
                            // ModeSimulation shows added, deleted and modified lines in that order
                            // (sCreer holds the modified count), then errors and warnings if any.
                            string lLigne = sAjout;
                            if (string.IsNullOrEmpty(lLigne) == false)
                                lLigne += Environment.NewLine;
                            lLigne += sRegles;
                            if (string.IsNullOrEmpty(lLigne) == false)
                                lLigne += Environment.NewLine;
                            lLigne += sCreer;
                            if (string.IsNullOrEmpty(sErreurEtAvertissement) == false)
                            {
                                if (string.IsNullOrEmpty(lLigne) == false)
                                    lLigne += Environment.NewLine;
                                lLigne += sErreurEtAvertissement;
                            }
                            return lLigne;
                        }
                    default:
                        // Any other insertion mode throws.
                        throw new InterneException("Etat ETl inconnu");
                }
            }
        }

        public string NomPourETL
        {
            get
            {
                return ObjetBinded.GetNomPourETL(true);
            }
        }

        public string LibelleSansChargement
        {
            get
            {
                // Empty when the model is loaded by ETL, that is AvecETL, or Automatique with
                // IsCocheModeleSourceAutomatique true; otherwise the "without loading" label is
                // returned.
                if (ObjetBinded.ChargementETL == EnumChargementETL.AvecETL ||
                    (ObjetBinded.ChargementETL == EnumChargementETL.Automatique && ObjetBinded.IsCocheModeleSourceAutomatique))
                    return string.Empty;

                return Traduction.rs_ModeleSansChargementParentheses;
            }
        }

        public bool IsCommenced
        {
            get
            {
                return _isCommenced;
            }
            private set
            {
                _isCommenced = value;
                OnPropertyChanged(_proprieteIsCommenced);
            }
        }

        public EnumEtatProgression EtatProgression
        {
            get
            {
                return _etatProgression;
            }
            set
            {
                // The extra notifications make bindings to IsErreur, VitesseInsertion and
                // LibelleEtatProgression refresh with each state change.
                _etatProgression = value;
                OnPropertyChanged(_proprieteEtatProgression);
                OnPropertyChanged(_proprieteIsErreur);
                OnPropertyChanged(_proprieteVitesseInsertion);
                OnPropertyChanged(_proprieteLibelleEtatProgression);
            }
        }

        public string VitesseInsertion
        {
            get
            {
                // Rows per second only in running, paused, memory-paused or resource-limited
                // states; every other state shows its label.
                switch (EtatProgression)
                {
                    case EnumEtatProgression.EnCours:
                    case EnumEtatProgression.EnPause:
                    case EnumEtatProgression.EnPauseMemoire:
                    case EnumEtatProgression.LimitationDesRessourcesPhysiquesDuPC:
                        {
                            // A near-zero elapsed time would make the division below meaningless,
                            // so the label is shown instead.
                            if (Math.Abs(Duree.Duree.TotalSeconds) < .0001)
                                return EtatETLHelper.GetLibelle(EtatProgression);

                            // Warnings are not counted. Counters still at -1 sum to a negative
                            // total, which the next check turns into the label. Example: 1200
                            // added plus 300 modified over 5 seconds gives 1500 / 5 = "300" per
                            // second.
                            int lTotalEnregistrementTraite = _nbLigneAjoutee + _nbLigneModifiee + _nbLigneSupprimee + _nbLigneErreur;
                            if (lTotalEnregistrementTraite <= 0)
                                return EtatETLHelper.GetLibelle(EtatProgression);

                            return ((double)lTotalEnregistrementTraite / Duree.Duree.TotalSeconds).ToString("N0") + " " + Traduction.rs_S_Secondes;
                        }
                    default:
                        return EtatETLHelper.GetLibelle(EtatProgression);
                }
            }
        }

        public int Progression
        {
            get
            {
                return _progression;
            }
            set
            {
                _progression = value;
                OnPropertyChanged(_proprieteProgression);
                // Progress changes also refresh VitesseInsertion.
                OnPropertyChanged(_proprieteVitesseInsertion);
            }
        }

        public ChronometreRUI Duree
        {
            get
            {
                return _duree;
            }
            private set
            {
                _duree = value;
                OnPropertyChanged(_proprieteDuree);
            }
        }

        private string? MessageErreurRUI => _messageErreurRUI;

        internal void AssignerMessageErreurRUI(string? pMessageErreurRUI)
        {
            _messageErreurRUI = pMessageErreurRUI;
            // Raises LibelleEtatProgression so the bound label picks up the new message.
            this.OnPropertyChanged(_proprieteLibelleEtatProgression);
        }

        public string? Destination => ObjetBinded.ConfigurationETL.DestinationETL.DestinationType.GetLibelle();

        public RegleComposite ModeleETLValide { get { return _modeleETLValide; } }

        internal int GetRang()
        {
            // A model whose composite rule is not respected gets int.MaxValue, the largest
            // possible rank; others get the rank from the shared calculator.
            if (ModeleETLValide.IsRespected == false)
                return int.MaxValue;

            return _calculateurRangModele.GetRang(ObjetBinded);
        }

        public ICommand EtatCommand
        {
            get
            {
                // Created on first access and reused after that.
                return _etatCommand ?? (_etatCommand = new DelegateCommand(Etat));
            }
        }

        private void Etat()
        {
            // A stored constructor or run error takes precedence and is shown with its detail;
            // otherwise the row log is shown, or a notice that none is available.
            if (string.IsNullOrEmpty(_messageErreur) == false)
            {
                Prompt.ShowMessage(_messageErreur, EnumCustomDialogIcons.Erreur, EnumBoutonsDialog.OK, EtatETLHelper.GetLibelle(EtatProgression), _detailErreur);
                return;
            }
            lock (_verrou)
            {

                if (_logDetailErreurs.Count == 0)
                {
                    Prompt.ShowMessage(Traduction.rs_AucunErreurDisponible + Environment.NewLine +
                    Traduction.rs_AssurezVousQueLeLogDeSauvegardeEstBienActif, EnumCustomDialogIcons.Erreur, EnumBoutonsDialog.OK, EtatETLHelper.GetLibelle(EtatProgression));
                    return;
                }

                // Copies the list under the lock so the window gets a snapshot that later
                // AjouterLogDetailErreur calls do not change.
                List<LogDetailErreur> lLogTemporaire = _logDetailErreurs.ToList();
                WindowManager.ShowWindow(new FormLogDetailErreur(EnumTypeLog.BDD, lLogTemporaire, _nomBase, _schemaBase, ObjetBinded.GetProjet().IsCSVBOM));
            }
        }

        /// <summary>
        /// Prepares for a run: counters go back to -1 so VolumeDonnees is null, a new timer
        /// replaces the old one, and the results rule is re-checked, passing because the state is
        /// not Termine.
        /// </summary>
        internal void ViderLesErreurs()
        {
            IsCommenced = false;
            Progression = 0;
            EtatProgression = EnumEtatProgression.Inconnu;
            _messageErreur = string.Empty;
            _detailErreur = string.Empty;

            Duree = new ChronometreRUI();
            ModifierCompteur(-1, -1, -1, -1, -1);
            _informationResultatsETL.Verifier();
        }

        /// <summary>
        /// Argument order is added, deleted, modified, errors, warnings; it notifies the two
        /// properties computed from these counters.
        /// </summary>
        internal void ModifierCompteur(int pNbLigneAjouter, int pNbLigneSupprimer, int pNbLigneModifier,
            int pNbLigneErreur, int pNbLigneAvertissement)
        {
            _nbLigneAjoutee = pNbLigneAjouter;
            _nbLigneSupprimee = pNbLigneSupprimer;
            _nbLigneModifiee = pNbLigneModifier;
            _nbLigneErreur = pNbLigneErreur;
            _nbLigneAvertissement = pNbLigneAvertissement;
            OnPropertyChanged(_proprieteVitesseInsertion);
            OnPropertyChanged(_proprieteVolumeDonnees);
        }

        internal void Demarrer()
        {
            // Starts the timer and marks the run as in progress; the results rule still passes
            // because the run is not finished.
            Duree.Start();
            EtatProgression = EnumEtatProgression.EnCours;
            IsCommenced = true;

            _informationResultatsETL.Verifier();
        }

        internal void Arreter(EnumEtatProgression pEtatProgression)
        {
            // Stops the timer and forces progress to 100 before re-checking, so when
            // pEtatProgression is Termine the results rule fails if no row was added, modified or
            // deleted.
            Duree.Stop();

            EtatProgression = pEtatProgression;

            IsCommenced = false;
            Progression = 100;

            _informationResultatsETL.Verifier();
        }

        private IRetourAvecErreur VerifierChampsPresents()
        {
            // Fails with the "at least one field" message when no destination field was loaded.
            return new RetourAvecErreur(_champsDestination.Any(), Traduction.rs_IlFautAuMoinsUnChampPourETL);
        }
    }
}
