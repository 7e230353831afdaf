/*
 * Edits the properties of one report condition bound to a ReportCenter: its name, placeholder
 * text, number of visible occurrences, selection mode and default value. Each public UndoRedo
 * property wraps its change in a ChangerPropriete and hands it to the shared UndoRedoManager
 * through AjouterEtDo. The private Set methods write the bound object, re-run the validation rules
 * and raise property-changed. The default value lives in a FormuleLightDC and is mirrored into an
 * InterpreteurFormuleSimpleDC, which works out the formula's type so it can be checked against the
 * type of the first drop-down list field. Default values can be picked from a searchable list
 * loaded on a background task, from a date/time picker, or typed in a formula window.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Dialogs;
using MyBuilder.BI.BI.Classe;
using MyBuilder.RUI.VueModele;
using VelmeRex.BI.Classe;
using MyCore.FW.Helper;
using MyException.FW.Classe;
using MyException.FW.Interface;
using GalroVik.FW.Classe;
using GalroVik.FW.Helper;
using GalroVik.RUI.Vue;
using GalroVik.RUI.Vue.Fenetres;
using GalroVik.RUI.VueModele;
using GalroVik.RUI.VueModele.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Execution.Classe;
using MyKernel.BI.Execution.Formule.Helper;
using MyKernel.BI.Execution.GestionBD.Outils;
using MyKernel.RUI.Commun.Regle;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.MyEnum;
using MyKernel.RUI.VueModele.Regle;
using MyKernel.RUI.Vue.Fenetres;
using MyPage.RUI.VueModele.MyEnum;
using MyTableur.FW.FW.Struct;
using MyTranslation.FW;

namespace MyPage.RUI.VueModele
{
    /// <summary>
    /// The base object is the ReportCenter held by the report view model, cast directly, so
    /// construction throws InvalidCastException if reportVM is bound to anything else.
    /// </summary>
    public sealed class ProprietesConditionVM : VueModeleBase<ReportCenter>
    {
        #region Properties of features

        /// <summary>
        /// Supplies the drop-down list fields; only the first of them decides the value type and
        /// which pickers are visible.
        /// </summary>
        private readonly ReportCenterVM _reportVM;

        /// <summary>
        /// Created in SetValeurParDefautProxy during construction and never replaced afterwards; it
        /// is null until then.
        /// </summary>
        private InterpreteurFormuleSimpleDC _interpreteurValeurParDefaut;

        private InterpreteurFormuleSimpleDC InterpreteurValeurParDefaut
        {
            get => _interpreteurValeurParDefaut;
            set => _interpreteurValeurParDefaut = value;
        }

        /// <summary>
        /// One buffer reused by every opening of the value picker: it is cleared each time, holds
        /// the loading text while values are fetched, and is then refilled.
        /// </summary>
        private readonly List<string> _listeValeursValeursParDefaut;

        /// <summary>
        /// Each Verifier call runs SetValeurAuxFormules, which also copies the current formula text
        /// into the interpreter before typing it, so checking the rule has a side effect.
        /// </summary>
        public RegleLambda RegleVerifierTypeValeurParDefaut { get; }

        #endregion

        #region Properties of custom controls

        /// <summary>
        /// The same manager records every change made through this view model, including the
        /// default-value edits coming from the formula window.
        /// </summary>
        private readonly UndoRedoManager _undoRedoManager;

        /// <summary>
        /// Set only once, in InitValeurParDefautFormule; the interpreter and the rules below read
        /// it, so it must exist before they are built.
        /// </summary>
        public FormuleLightDC ValeurParDefautFormule { get; private set; }

        #endregion

        /// <summary>
        /// Order matters here: the formula is created first, because SetValeurParDefautProxy reads
        /// its Formule and Langue to build the interpreter. The rules are created last, so nothing
        /// in the steps before them may call Verifier.
        /// </summary>
        public ProprietesConditionVM(ReportCenterVM reportVM, UndoRedoManager undoRedoManager, ElementsTableur elementsTableur)
            : base((ReportCenter)reportVM.ObjetBinded)
        {
            #region Local variables

            _reportVM = reportVM;
            _undoRedoManager = undoRedoManager;
            _listeValeursValeursParDefaut = new List<string>();
            // Adapts SetValeurAuxFormules to the RegleLambda rule so the default-value type check
            // can be re-run through Verifier.
            RegleVerifierTypeValeurParDefaut = new RegleLambda(() =>
            {
                var retourAvecErreurTypeFormule = SetValeurAuxFormules();
                return retourAvecErreurTypeFormule;
            });

            #endregion

            #region Init features

            InitValeurParDefautFormule();
            SetValeurParDefautProxy(elementsTableur);
            // Fails when the default-value formula text is empty; it is re-checked after every
            // default-value change and when switching to single selection.
            RegleValeurParDefaut = new RegleStringVide(() => ValeurParDefautFormule.Formule, () => true, Traduction.rs_VeuillezSelectionnerValeurParDefaut);
            RegleNomConditionVide = new RegleStringVide(GetNomCondition, () => true, Traduction.rs_LeNomNePeutPasEtreVide);
            // The condition's name is compared with the names of the dashboard's other conditions.
            RegleNomConditionUnique = new NomUniqueDansListe(GetNomCondition, reportVM.GetBuilderPageDC().GetConstructionDashboard().Conditions.Where(x => x != ObjetBinded).Select(x => x.Nom));
            // Checks the name for leading or trailing spaces; SetNomCondition runs it together
            // with the empty and unique checks.
            RegleAucunEspaceAvantApres = new RegleEspaceAvantApres(GetNomCondition);

            #endregion
        }

        /// <summary>
        /// Builds the default-value formula from the bound list property. The candidate fields are
        /// passed as a delegate, so they are read from the report's current field list whenever the
        /// formula asks for them. The change callback ignores the old value and records an undo
        /// step that sets the new one.
        /// </summary>
        private void InitValeurParDefautFormule()
        {
            // Candidate fields are the drop-down list fields that are not facts (indicators),
            // excluding any whose Name equals this condition's Name.
            ValeurParDefautFormule = new FormuleLightDC(ObjetBinded.ProprieteListe.ValeurParDefaut, EnumFormulesAllowed.Interne, new ContainerGenerateurIdentifiantChamp(ObjetBinded),
                ObjetBinded.GetProjet(), () => _reportVM.ListeChampsListeDeroulante.Select(x => x.ObjetBinded).Where(x => x.Qualification != EnumQualification.Indicateur && x.Nom != ObjetBinded.Nom).Cast<Champ>().ToList(),
                (valeur, ancienneValeur) => _undoRedoManager.AjouterEtDo(GetUndoRedoModifierNomCondition(valeur)), true)
            {
                Filigrane = Traduction.rs_FormuleLibelle
            };
        }

        #region Properties associated to components

        #region Valeur par défaut

        /// <summary>
        /// Builds the interpreter from the current formula text and language, and gives it
        /// GetUndoRedoModifierNomCondition so that it can create default-value undo steps. The
        /// interpreter's formula is then cleared if its type does not match the list field.
        /// </summary>
        private void SetValeurParDefautProxy(ElementsTableur elementsTableur)
        {
            InterpreteurValeurParDefaut = new InterpreteurFormuleSimpleDC(ValeurParDefautFormule.Formule, ValeurParDefautFormule.Langue, _undoRedoManager, ObjetBinded.GetProjet(), elementsTableur, false, GetUndoRedoModifierNomCondition);
            CorrigerFormuleValeurParDefaut_RemplirVrac();
        }

        /// <summary>
        /// Applies a default value directly, without its own undo step; it is called while the
        /// selection type changes, so it happens inside that change. A null value is ignored, and
        /// the value is first wrapped into formula text by field type.
        /// </summary>
        private void SetValeurParDefaut(string valeur)
        {
            if (valeur == null)
            {
                return;
            }
            valeur = GetFormuleToolTipValeurDefaut(valeur);
            ValeurParDefautFormule.SetEffectifTextFormule(valeur);
            RegleValeurParDefaut.Verifier();
            RegleVerifierTypeValeurParDefaut.Verifier();
        }

        /// <summary>
        /// Same wrapping as SetValeurParDefaut, but the change is recorded through the undo
        /// manager; the list and date pickers use it. A null selection, such as a cancelled pick,
        /// is ignored.
        /// </summary>
        private void SetValeurParDefautUndoRedo(string valeur)
        {
            if (valeur == null)
            {
                return;
            }
            valeur = GetFormuleToolTipValeurDefaut(valeur);
            var undoRedo = GetUndoRedoModifierNomCondition(valeur);
            _undoRedoManager.AjouterEtDo(undoRedo);
        }

        /// <summary>
        /// Despite its name, the step it builds changes the default-value formula, not the
        /// condition name. The old value is captured as the formula text at the moment the step is
        /// created, and both directions re-run the empty check and the type check.
        /// </summary>
        private UndoRedoBase GetUndoRedoModifierNomCondition(string newValue)
        {
            var undo = new ChangerPropriete<ProprietesConditionVM, string>(this, (x, value) =>
            {
                x.ValeurParDefautFormule.SetEffectifTextFormule(value);
                RegleValeurParDefaut.Verifier();
                RegleVerifierTypeValeurParDefaut.Verifier();
            }, ValeurParDefautFormule.Formule, newValue, Traduction.rs_ModificationValeurParDefaut, true);

            return undo;
        }

        /// <summary>
        /// Strict check: an interpretation error is passed through unchanged, and otherwise the
        /// formula's type must equal the list field's type exactly.
        /// </summary>
        private RetourAvecErreur GetTypeFormuleAvecErreur()
        {
            var retourAvecErreur = InterpreteurValeurParDefaut.GetTypeFormule();
            if (!retourAvecErreur.IsOperationReussie)
            {
                return retourAvecErreur.ToRetourAvecErreur();
            }
            return new RetourAvecErreur(retourAvecErreur.Retour == GetTypeValeur(), string.Format(Traduction.rs_FormuleMauvaisType, GetTypeValeur().GetLibelle()));
        }

        /// <summary>
        /// Used by the type rule. It first copies the current formula into the interpreter so the
        /// type is computed from the latest text. An uninterpretable formula is accepted only when
        /// it is the "all" value or no list field type exists; otherwise it fails with the
        /// wrong-type message.
        /// </summary>
        private RetourAvecErreur SetValeurAuxFormules()
        {
            InterpreteurValeurParDefaut.FormuleColorised.Formule = ValeurParDefautFormule.Formule;
            var retourAvecErreur = InterpreteurValeurParDefaut.GetTypeFormule();
            if (!retourAvecErreur.IsOperationReussie)
            {
                if ((ValeurParDefautFormule.Formule == Traduction.rs_Tout) || (GetTypeValeur() == EnumChamp.Vide))
                {
                    return RetourAvecErreur.OperationReussie;
                }
                return new RetourAvecErreur(false, string.Format(Traduction.rs_FormuleMauvaisType, GetTypeValeur().GetLibelle()));
            }
            // Unlike GetTypeFormuleAvecErreur, this accepts any type that EnumChampHelper reports
            // as compatible with the field type, not only an exact match.
            return new RetourAvecErreur(EnumChampHelper.IsTypesCompatibleCondition(retourAvecErreur.Retour, GetTypeValeur()), string.Format(Traduction.rs_FormuleMauvaisType, GetTypeValeur().GetLibelle()));
        }

        /// <summary>
        /// Uses the strict type check; when it fails, the interpreter's formula is reset to empty
        /// text before the formula window opens or after the interpreter is built.
        /// </summary>
        private void CorrigerFormuleValeurParDefaut_RemplirVrac()
        {
            if (!GetTypeFormuleAvecErreur().IsOperationReussie)
            {
                InterpreteurValeurParDefaut.ModifierFormule(string.Empty);
            }
        }

        /// <summary>
        /// Turns a raw picked value into formula text according to the list field's type. The "all"
        /// value and empty text pass through unchanged. Date, date-time and time values become a
        /// StrToDate, StrToDateTime or StrToTime call, written in the formula's language, with the
        /// delimited value as its argument. For an untyped field, "abc" stays "abc", while "3+4"
        /// contains an operator and is returned in delimited form. Every other type returns the
        /// value as given.
        /// </summary>
        private string GetFormuleToolTipValeurDefaut(string valeur)
        {
            if ((valeur == Traduction.rs_Tout) || (valeur == string.Empty))
            {
                return valeur;
            }
            var formuleSansGuillemets = StringHelper.FormaterAvecDelimiteurs(valeur);
            switch (GetTypeValeur())
            {
                case EnumChamp.Date:
                    return FormuleBIHelper.GetTexteFormuleToString(FormuleBIHelper.GetTexteFormule(EnumFormule.StrToDate, ValeurParDefautFormule.Langue), new[] { formuleSansGuillemets });
                case EnumChamp.DateHeure:
                    return FormuleBIHelper.GetTexteFormuleToString(FormuleBIHelper.GetTexteFormule(EnumFormule.StrToDateTime, ValeurParDefautFormule.Langue), new[] { formuleSansGuillemets });
                case EnumChamp.Heure:
                    return FormuleBIHelper.GetTexteFormuleToString(FormuleBIHelper.GetTexteFormule(EnumFormule.StrToTime, ValeurParDefautFormule.Langue), new[] { formuleSansGuillemets });
                case EnumChamp.Vide:
                    if (!new[] { '+', '-', '*', '/' }.Any(valeur.Contains))
                    {
                        return valeur;
                    }
                    return formuleSansGuillemets;
                default:
                    return valeur;
            }
        }

        /// <summary>
        /// Only the first drop-down list field counts; this returns null when the report has none.
        /// </summary>
        private ChampReportVM GetChampListe()
        {
            return _reportVM.ListeChampsListeDeroulante.FirstOrDefault();
        }

        private EnumChamp GetTypeValeur()
        {
            // A condition without a list field is treated as having no type (Vide).
            return GetChampListe()?.ObjetBinded.Type ?? EnumChamp.Vide;
        }

        #endregion

        #region Filigrane

        /// <summary>
        /// The member names used in OnPropertyChanged are computed once per type through the
        /// reflection helper rather than written as literal strings.
        /// </summary>
        private static readonly string _nomFiligraneUndoRedo = ReflexionHelper<ProprietesConditionVM>.GetNomMembreAvecAjout(x => x.FiligraneUndoRedo);

        private string GetFiligrane()
        {
            return ObjetBinded.ProprieteListe.Filigrane;
        }

        /// <summary>
        /// Raises the change for the public undo property, so bindings refresh both when the change
        /// is done and when it is undone or redone.
        /// </summary>
        private void SetFiligrane(string value)
        {
            ObjetBinded.ProprieteListe.Filigrane = value;
            OnPropertyChanged(_nomFiligraneUndoRedo);
        }

        public string FiligraneUndoRedo
        {
            get { return GetFiligrane(); }
            set
            {
                var undoRedoChangeFiligrane = new ChangerPropriete<ProprietesConditionVM, string>(this, static (x, value) => x.SetFiligrane(value), GetFiligrane(), value, Traduction.rs_Filigrane, false);
                _undoRedoManager.AjouterEtDo(undoRedoChangeFiligrane);
            }
        }

        #endregion

        #region Nom condition

        private static readonly string _nomNomConditionUndoRedo = ReflexionHelper<ProprietesConditionVM>.GetNomMembreAvecAjout(x => x.NomConditionUndoRedo);

        private string GetNomCondition()
        {
            return ObjetBinded.Nom;
        }

        /// <summary>
        /// The three name rules are re-checked after the bound object has the new name, because
        /// each of them reads it back through GetNomCondition.
        /// </summary>
        private void SetNomCondition(string value)
        {
            ObjetBinded.Nom = value;
            RegleNomConditionVide.Verifier();
            RegleNomConditionUnique.Verifier();
            RegleAucunEspaceAvantApres.Verifier();
            OnPropertyChanged(_nomNomConditionUndoRedo);
        }

        public string NomConditionUndoRedo
        {
            get { return GetNomCondition(); }
            set
            {
                var undo = new ChangerPropriete<ProprietesConditionVM, string>(this, static (x, value) => x.SetNomCondition(value), GetNomCondition(), value, Traduction.rs_NomDeLaCondition, true);
                _undoRedoManager.AjouterEtDo(undo);
            }
        }

        public RegleStringVide RegleNomConditionVide { get; }

        public NomUniqueDansListe RegleNomConditionUnique { get; }

        public RegleEspaceAvantApres RegleAucunEspaceAvantApres { get; }

        public RegleStringVide RegleValeurParDefaut { get; }

        #endregion

        #region Nb ocurrences visibles

        private static readonly string _nomNbOccurencesVisiblesConditionUndoRedo = ReflexionHelper<ProprietesConditionVM>.GetNomMembreAvecAjout(x => x.NbOccurencesVisiblesConditionUndoRedo);

        private int GetNbOccurencesVisibles()
        {
            return ObjetBinded.ProprieteConditionCenter.NbOccurencesVisibles;
        }

        /// <summary>
        /// Writes the count straight into the bound condition properties and notifies the bound
        /// property; any limits on the value are left to the bound object and the view.
        /// </summary>
        private void SetNbOccurencesVisibles(int value)
        {
            ObjetBinded.ProprieteConditionCenter.NbOccurencesVisibles = value;
            OnPropertyChanged(_nomNbOccurencesVisiblesConditionUndoRedo);
        }

        public int NbOccurencesVisiblesConditionUndoRedo
        {
            get { return GetNbOccurencesVisibles(); }
            set
            {
                var undoRedoChange = new ChangerPropriete<ProprietesConditionVM, int>(this, static (x, value) => x.SetNbOccurencesVisibles(value), GetNbOccurencesVisibles(), value, Traduction.rs_NbOccurencesVisibles, true);
                _undoRedoManager.AjouterEtDo(undoRedoChange);
            }
        }

        #endregion

        #region Visibility

        private static readonly string _nomIsAfficherDatePicker = ReflexionHelper<ProprietesConditionVM>.GetNomMembreAvecAjout(x => x.IsAfficherDatePicker);

        private static readonly string _nomIsAfficherDateHeurePicker = ReflexionHelper<ProprietesConditionVM>.GetNomMembreAvecAjout(x => x.IsAfficherDateHeurePicker);

        private static readonly string _nomIsAfficherHeurePicker = ReflexionHelper<ProprietesConditionVM>.GetNomMembreAvecAjout(x => x.IsAfficherHeurePicker);

        private static readonly string _nomIsAfficherListeValeurs = ReflexionHelper<ProprietesConditionVM>.GetNomMembreAvecAjout(x => x.IsAfficherListeValeurs);

        private static readonly string _nomIsAfficherFormule = ReflexionHelper<ProprietesConditionVM>.GetNomMembreAvecAjout(x => x.IsAfficherFormule);

        /// <summary>
        /// These visibility flags are derived from the composed type of the first list field and
        /// have no setters. RefreshValidationState raises their change notifications.
        /// </summary>
        public bool IsAfficherDatePicker => GetChampListe()?.Type == EnumTypeComposeChampVM.Date;

        public bool IsAfficherDateHeurePicker => GetChampListe()?.Type == EnumTypeComposeChampVM.DateHeure;

        public bool IsAfficherHeurePicker => GetChampListe()?.Type == EnumTypeComposeChampVM.Heure;

        /// <summary>
        /// True for a list field whose type needs none of the three pickers, such as a text field;
        /// false when there is no list field.
        /// </summary>
        public bool IsAfficherListeValeurs => GetChampListe() != null && !IsAfficherDatePicker && !IsAfficherHeurePicker && !IsAfficherDateHeurePicker;

        public bool IsAfficherFormule => GetChampListe() != null;

        #endregion

        #region Selection type

        /// <summary>
        /// Built once per instance with one entry for each value of the selection-type enum, each
        /// labelled through GetLibelle.
        /// </summary>
        private readonly ObservableCollection<NommableValeurTraduisibleVM<EnumProprietesConditionSelectionType>> _listProprietesConditionSelectionType = new ObservableCollection<NommableValeurTraduisibleVM<EnumProprietesConditionSelectionType>>(GalroVik.FW.Helper.EnumHelper.GetValeurs<EnumProprietesConditionSelectionType>().Select(x => new NommableValeurTraduisibleVM<EnumProprietesConditionSelectionType>(x, y => y.GetLibelle())));

        public ObservableCollection<NommableValeurTraduisibleVM<EnumProprietesConditionSelectionType>> ListProprietesConditionSelectionType => _listProprietesConditionSelectionType;

        #region Enum selection type

        private static readonly string _nomNommableProprietesConditionSelectionUndoRedo = ReflexionHelper<ProprietesConditionVM>.GetNomMembreAvecAjout(x => x.NommableProprietesConditionSelectionUndoRedo);

        /// <summary>
        /// Kept only in this view model and never read from the bound object, so it starts at the
        /// enum's default value.
        /// </summary>
        private EnumProprietesConditionSelectionType _enumProprietesConditionSelectionType;

        private EnumProprietesConditionSelectionType GetEnumProprietesConditionSelectionType()
        {
            return _enumProprietesConditionSelectionType;
        }

        /// <summary>
        /// The order matters: the selectable count is reset to 1 and the default value is adjusted
        /// before the mode flags are written. Multiple turns on multi-select and hides "all".
        /// Unique turns both off and re-checks the default value, because "all" may just have been
        /// cleared. UniqueTout, and any other value, sets single selection, a selectable count of 0
        /// and shows "all".
        /// </summary>
        private void SetEnumProprietesConditionSelectionType(EnumProprietesConditionSelectionType value)
        {
            _enumProprietesConditionSelectionType = value;
            ObjetBinded.ProprieteListe.NbValeursSelectionnable = 1;
            SetValeurParDefautSelonProprietesConditionSelectionType(value);
            switch (value)
            {
                case EnumProprietesConditionSelectionType.Multiple:
                    ObjetBinded.ProprieteListe.IsSelectionMultiple = true;
                    ObjetBinded.ProprieteListe.IsAfficherValeurTout = false;
                    break;
                case EnumProprietesConditionSelectionType.Unique:
                    ObjetBinded.ProprieteListe.IsSelectionMultiple = false;
                    ObjetBinded.ProprieteListe.IsAfficherValeurTout = false;
                    RegleValeurParDefaut.Verifier();
                    break;
                case EnumProprietesConditionSelectionType.UniqueTout:
                default:
                    ObjetBinded.ProprieteListe.IsSelectionMultiple = false;
                    ObjetBinded.ProprieteListe.NbValeursSelectionnable = 0;
                    ObjetBinded.ProprieteListe.IsAfficherValeurTout = true;
                    break;
            }
            OnPropertyChanged(_nomNommableProprietesConditionSelectionUndoRedo);
        }

        /// <summary>
        /// Multiple and UniqueTout turn an empty default into the "all" value. Unique turns an
        /// "all" default, compared ordinally, back into empty text. Any other default value is
        /// kept.
        /// </summary>
        private void SetValeurParDefautSelonProprietesConditionSelectionType(EnumProprietesConditionSelectionType value)
        {
            if (value.IsIn(EnumProprietesConditionSelectionType.Multiple, EnumProprietesConditionSelectionType.UniqueTout))
            {
                if (string.IsNullOrEmpty(ValeurParDefautFormule.Formule))
                {
                    SetValeurParDefaut(Traduction.rs_Tout);
                }
            }
            else if (value == EnumProprietesConditionSelectionType.Unique)
            {
                if (string.Equals(ValeurParDefautFormule.Formule, Traduction.rs_Tout, StringComparison.Ordinal))
                {
                    SetValeurParDefaut(string.Empty);
                }
            }
        }

        /// <summary>
        /// Returns null if no list entry matches the current enum value.
        /// </summary>
        private NommableValeurTraduisibleVM<EnumProprietesConditionSelectionType> GetNommableProprietesConditionSelection()
        {
            return ListProprietesConditionSelectionType.FirstOrDefault(x => x.Valeur == GetEnumProprietesConditionSelectionType());
        }

        /// <summary>
        /// A null selection is ignored, so clearing the combo box leaves the mode unchanged.
        /// </summary>
        private void SetNommableProprietesConditionSelection(NommableValeurTraduisibleVM<EnumProprietesConditionSelectionType> value)
        {
            if (value != null)
            {
                SetEnumProprietesConditionSelectionType(value.Valeur);
            }
        }

        #endregion

        public NommableValeurTraduisibleVM<EnumProprietesConditionSelectionType> NommableProprietesConditionSelectionUndoRedo
        {
            get { return GetNommableProprietesConditionSelection(); }
            set
            {
                var undoRedoChangeNommableProprietesConditionSelection = new ChangerPropriete<ProprietesConditionVM, NommableValeurTraduisibleVM<EnumProprietesConditionSelectionType>>(this, (x, value) => SetNommableProprietesConditionSelection(value), GetNommableProprietesConditionSelection(), value, Traduction.rs_ChangementModeDeSelection, false);
                _undoRedoManager.AjouterEtDo(undoRedoChangeNommableProprietesConditionSelection);
            }
        }

        #endregion

        #endregion

        #region Methods associated to components

        #region Valeur par défaut

        /// <summary>
        /// Re-runs the type check and raises the change for the five visibility flags, which are
        /// otherwise never notified when the list fields change.
        /// </summary>
        internal void RefreshValidationState()
        {
            RegleVerifierTypeValeurParDefaut.Verifier();
            OnPropertyChanged(_nomIsAfficherDatePicker);
            OnPropertyChanged(_nomIsAfficherDateHeurePicker);
            OnPropertyChanged(_nomIsAfficherHeurePicker);
            OnPropertyChanged(_nomIsAfficherListeValeurs);
            OnPropertyChanged(_nomIsAfficherFormule);
        }

        /// <summary>
        /// The commands are created lazily on first read and then reused.
        /// </summary>
        private ICommand _ouvrirSelectionValeurDefaut;

        public ICommand OuvrirSelectionValeurDefautCommand
        {
            get
            {
                if (_ouvrirSelectionValeurDefaut == null)
                {
                    _ouvrirSelectionValeurDefaut = new DelegateCommand(OuvrirSelectionValeurDefaut);
                }

                return _ouvrirSelectionValeurDefaut;
            }
        }

        /// <summary>
        /// The values are fetched on a thread pool thread; the code after the await uses the UI
        /// thread's synchronization context, so touching the windows there is allowed. If the
        /// overall call fails, the error is shown and the picker opens with an empty list. The
        /// "all" entry is added first for Multiple and UniqueTout. If any record failed or is null,
        /// only the first such error is shown and no values are added. The picker always opens, and
        /// a confirmed choice is recorded as an undo step.
        /// </summary>
        private async void OuvrirSelectionValeurDefaut()
        {
            _listeValeursValeursParDefaut.Clear();
            _listeValeursValeursParDefaut.Add(Traduction.rs_Loading);
            var retour = await Task.Run(SelectionValeurDefautFonction);
            _listeValeursValeursParDefaut.Clear();
            if (retour.IsOperationReussie)
            {
                // Materialised once so that the checks and the projection below do not enumerate
                // the result again.
                var listeValeursTronquees = retour.Retour.ToList();
                if ((GetNommableProprietesConditionSelection() != null) &&
                    GetNommableProprietesConditionSelection().Valeur.IsIn(EnumProprietesConditionSelectionType.Multiple, EnumProprietesConditionSelectionType.UniqueTout))
                {
                    _listeValeursValeursParDefaut.Add(Traduction.rs_Tout);
                }
                if (listeValeursTronquees.Any(x => !(x.IsOperationReussie && x.Retour != null)))
                {
                    Prompt.ShowRetourAvecErreur(listeValeursTronquees.First(x => !(x.IsOperationReussie && x.Retour != null)), string.Empty);
                }
                else
                {
                    // Each value is read from its record's first column.
                    _listeValeursValeursParDefaut.AddRange(listeValeursTronquees.Select(x => Convert.ToString(x.Retour.GetValeur(0), System.Globalization.CultureInfo.InvariantCulture)));
                }
            }
            else
            {
                Prompt.ShowRetourAvecErreur(retour, string.Empty);
            }
            var selectionVM = new SearchableListViewModel(_listeValeursValeursParDefaut);
            if (WindowManager.ShowWindow(new DetailWindow(selectionVM), selectionVM, true, true))
            {
                SetValeurParDefautUndoRedo(selectionVM.ValeurSelected);
            }
        }

        private ICommand _formuleValeurParDefaut;

        public ICommand FormuleValeurParDefautCommand
        {
            get
            {
                if (_formuleValeurParDefaut == null)
                {
                    _formuleValeurParDefaut = new DelegateCommand(FormuleValeurParDefaut);
                }

                return _formuleValeurParDefaut;
            }
        }

        /// <summary>
        /// Copies the current text into the interpreter and clears it on a type mismatch before
        /// opening the formula window with the interpreter as its data. The dialog result is not
        /// used here.
        /// </summary>
        private void FormuleValeurParDefaut()
        {
            InterpreteurValeurParDefaut.FormuleColorised.Formule = ValeurParDefautFormule.Formule;
            CorrigerFormuleValeurParDefaut_RemplirVrac();
            WindowManager.ShowWindow(new FormFormule(InterpreteurValeurParDefaut), InterpreteurValeurParDefaut, true, true);
        }

        /// <summary>
        /// Pulls the date/time text out of the formula with the regex helper and parses it with the
        /// current culture; returns null when nothing parses, for example for "all" or an empty
        /// formula.
        /// </summary>
        private DateTime? GetDate_SelectionCalendrier()
        {
            if (DateTime.TryParse(RegexHelper.ExtraireDateTimeProprieteCondition(ValeurParDefautFormule.Formule), out DateTime outDate))
            {
                return outDate;
            }
            return null;
        }

        private bool GetIsTout_SelectionCalendrier()
        {
            return ValeurParDefautFormule.Formule == Traduction.rs_Tout;
        }

        private ICommand _ouvrirDateHeure;

        public ICommand OuvrirDateHeureCommand
        {
            get
            {
                if (_ouvrirDateHeure == null)
                {
                    _ouvrirDateHeure = new DelegateCommand(OuvrirDateHeure);
                }

                return _ouvrirDateHeure;
            }
        }

        /// <summary>
        /// The date part is shown for Date and DateHeure fields and the time part for Heure and
        /// DateHeure. "All" is offered only in Multiple or UniqueTout mode. The picker is preloaded
        /// with the parsed current value or the "all" state.
        /// </summary>
        private void OuvrirDateHeure()
        {
            bool canTout = _enumProprietesConditionSelectionType.IsIn(EnumProprietesConditionSelectionType.Multiple, EnumProprietesConditionSelectionType.UniqueTout);
            var selectionCalendrier = new SelectionDateHeureDC(IsAfficherDatePicker || IsAfficherDateHeurePicker, IsAfficherHeurePicker || IsAfficherDateHeurePicker, canTout, GetDate_SelectionCalendrier(), GetIsTout_SelectionCalendrier());
            if (WindowManager.ShowWindow(new FormDateHeure(selectionCalendrier), selectionCalendrier, true, true))
            {
                SetValeurParDefautUndoRedo(selectionCalendrier.SelectedDateHeure);
            }
        }

        /// <summary>
        /// Runs inside Task.Run, off the UI thread; it asks ListeValeursHelper for the values of
        /// the first list field, so it relies on GetChampListe returning a field.
        /// </summary>
        private RetourAvecErreur<IEnumerable<RetourAvecListErreur<Enregistrement>>> SelectionValeurDefautFonction()
        {
            var listeValeurs = ListeValeursHelper.GetListeValeurs(_reportVM, GetChampListe().ObjetBinded, false);
            return listeValeurs;
        }
        
        #endregion
        #endregion
    }
}
