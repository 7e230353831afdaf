
/*
 * Formula editor data context that wraps a TexteFormuleVM and works in one of two modes. In
 * lost-focus mode, edits are buffered in _TextePourFormule and committed only when FocusPerdu
 * runs. Otherwise each change is committed at once, either through the undo/redo callback, which
 * receives the new text and the current text, or directly by SetEffectifTextFormule. Completion
 * items are built from the fields returned by a callback.
 */
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Execution.Projectile.Formule;
using MyKernel.RUI.VueModele.Interface;


using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using MyTranslation.FW.MyEnum;

namespace MyKernel.RUI.VueModele {
    public sealed class FormuleLightDC : FormuleModifierFiligraneBaseDC {
        private readonly EnumFormulesAllowed _EnumFormulesAllowed;
        private readonly Func<List<Champ>> _GetChampsPourCompletion;
        private readonly Action<string, string> _UndoRedoAction;
        /// <summary>
        /// Optional; when null, completion items are built without a custom display name.
        /// </summary>
        readonly Func<Champ, string> _GetNomCompletion;
        private readonly bool _IsLostFocus;
        private readonly ContainerGenerateurIdentifiantChamp _ContainerGenerateurIdentifiant;
        private readonly IReadOnlyTableCorrespondanceOwner _TableCorrespondanceOwner;
        readonly Action _IsModif;
        /// <summary>
        /// Built with a null last argument, over the same container and table as the completion
        /// items.
        /// </summary>
        private readonly TexteFormuleVM texteFormuleVM;
        /// <summary>
        /// May be null; GetNomsConditions returns it as given.
        /// </summary>
        readonly List<string> _NomsConditions;
        private static readonly string _FormuleName;

        public FormuleLightDC(TexteFormule formulePersonnalised, EnumFormulesAllowed enumFormulesAllowed, ContainerGenerateurIdentifiantChamp containerGenerateurIdentifiant, IReadOnlyTableCorrespondanceOwner tableCorrespondanceOwner, Func<List<Champ>> getChampsPourCompletion, Action<string, string> undoRedoAction, bool isLostFocus, Func<Champ, string> getNomCompletion = null, List<string> nomsConditions = null, Action isModif = null) {
            _EnumFormulesAllowed = enumFormulesAllowed;
            _GetChampsPourCompletion = getChampsPourCompletion;
            _UndoRedoAction = undoRedoAction;
            
            _GetNomCompletion = getNomCompletion;
            texteFormuleVM = new TexteFormuleVM(formulePersonnalised, containerGenerateurIdentifiant, tableCorrespondanceOwner, null);
            CompletionContextuels = new List<CompletionContextuelBase>();

            _ContainerGenerateurIdentifiant = containerGenerateurIdentifiant;
            _TableCorrespondanceOwner = tableCorrespondanceOwner;
            _IsLostFocus = isLostFocus;
            // Reads through the TexteFormule property, so it must follow the texteFormuleVM
            // assignment above.
            _TextePourFormule = TexteFormule.GetTexteAvecNomsChamps();
            _NomsConditions = nomsConditions;
            _IsModif = isModif;
        }

        static FormuleLightDC() {
            _FormuleName = MyCore.FW.Helper.ReflexionHelper<FormuleLightDC>.GetNomMembreAvecAjout(e => e.Formule);
        }

        public TexteFormuleVM TexteFormule {
            get {
                return texteFormuleVM;
            }
        }

        internal List<string> GetNomsConditions() {
            return _NomsConditions;
        }

        private string _TextePourFormule;

        /// <summary>
        /// In lost-focus mode the getter returns the buffer, which can differ from the committed
        /// text until FocusPerdu runs.
        /// </summary>
        public override string Formule {
            get {
                if (_IsLostFocus) {
                    return _TextePourFormule;
                }
                return TexteFormule.GetTexteAvecNomsChamps();
            }
            set {
                // Setting the same text again does nothing, so no events fire and isModif is not
                // called.
                if (value != _TextePourFormule) {
                    _TextePourFormule = value;
                    if (_IsLostFocus) {
                        OnPropertyChanged(_FormuleName);
                        RaiseMajFormuleRequested();
                        RaiseOnFormuleChanged();
                    } else {
                        // The new text is not applied here: the callback receives it first and the
                        // committed text second, while TexteFormule still holds the old value.
                        if (_UndoRedoAction != null) {
                            _UndoRedoAction(_TextePourFormule, TexteFormule.GetTexteAvecNomsChamps());
                        } else {
                            SetEffectifTextFormule(value);
                        }
                    }
                    // Runs for every real change, in both modes.
                    if (_IsModif != null) {
                        _IsModif();
                    }
                }
            }
        }

        private int _PositionSelectionInitiale;

        public override int PositionSelectionInitiale {
            get {
                return _PositionSelectionInitiale;
            }
            set {
                _PositionSelectionInitiale = value;
            }
        }

        /// <summary>
        /// The text is read back after setting, so the buffer holds what TexteFormule returns
        /// rather than the raw input; the buffer is updated before the events so handlers reading
        /// Formule see the new text.
        /// </summary>
        public void SetEffectifTextFormule(string formule) {
            TexteFormule.SetTexteAvecNomsChamps(formule);
            _TextePourFormule = TexteFormule.GetTexteAvecNomsChamps();
            OnPropertyChanged(_FormuleName);
            RaiseMajFormuleRequested();
            RaiseOnFormuleChanged();
        }

        public override EnumLangue Langue => TexteFormule.Langue; 

        /// <summary>
        /// The field list is fetched on each call, but the descriptors are created lazily as the
        /// result is enumerated.
        /// </summary>
        public override IEnumerable<IDescriptionNommed> GetElementsCompletion() {
            if (_GetNomCompletion != null) {
                return _GetChampsPourCompletion().Select(e => new ChampDescriptionNommed(e, _ContainerGenerateurIdentifiant, _TableCorrespondanceOwner, _GetNomCompletion(e))); 
            } else {
                return _GetChampsPourCompletion().Select(e => new ChampDescriptionNommed(e, _ContainerGenerateurIdentifiant, _TableCorrespondanceOwner));
            }
        }

        public override IEnumerable<EnumFormule> FormulesAllowed {
            get {
                return MyKernel.BI.Execution.Formule.Helper.FormuleBIHelper.GetToutesFormules(_EnumFormulesAllowed);
            }
        }

        /// <summary>
        /// Does nothing in immediate mode because edits there are already committed; in lost-focus
        /// mode the buffer is committed even if unchanged.
        /// </summary>
        public override void FocusPerdu() {
            if (!_IsLostFocus) {
                return; 
            }
            if (_UndoRedoAction != null) {
                _UndoRedoAction(_TextePourFormule, TexteFormule.GetTexteAvecNomsChamps());
            } else {
                SetEffectifTextFormule(_TextePourFormule);
            }
        }
    }
}
