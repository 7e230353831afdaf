/*
 * Standalone formula editor that is not tied to a field: it starts from a formula text and
 * language, and prepares correspondence tables and the editing zone at construction. On OK it
 * checks its rules, applies the formula and closes its window. Undo steps come from a callback
 * supplied by the caller, which receives the current formula text. GetTypeExecution fixes the
 * execution type that GetTypeFormule uses.
 */
using GalroVik.FW;
using MyException.FW.Classe;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Execution.Formule;
using MyKernel.BI.Moteur;
using MyKernel.BI.Moteur.MyEnum;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele.Composant.Helper;
using MyKernel.RUI.VueModele.Interface;
using MyTranslation.FW.MyEnum;
using System;
using System.ComponentModel.DataAnnotations;
using GalroVik.RUI.VueModele.Commandes;
using MyKernel.BI.Execution;
using GalroVik.RUI.Vue;
using GalroVik.RUI.Validation;
using MyPersistance.FW.Persistance;
using MyTranslation.FW;
using MyException.FW.Builder;

namespace MyKernel.RUI.VueModele
{
    public sealed class InterpreteurFormuleSimpleDC : InterpreteurFormuleBaseDC
    {
        /// <summary>
        /// Called with the current formula text to build the undo step for both modification and
        /// creation.
        /// </summary>
        private readonly Func<String, UndoRedoBase> _UndoRedoModification;
        public InterpreteurFormuleSimpleDC(String texteFormule, EnumLangue langueFormule, UndoRedoManager undoRedoManager, IReadOnlyTableCorrespondanceOwner tableCorrespondanceOwner, ElementsTableur elementsTableur, Boolean isAutoriserPreviousRecord, Func<String, UndoRedoBase> undoRedoModification)
            : base(texteFormule, langueFormule, undoRedoManager, tableCorrespondanceOwner, elementsTableur, isAutoriserPreviousRecord)
        {
            _UndoRedoModification = undoRedoModification;
            AjouterTableCorrespondance();
            InitialiserZone();
        }

        protected override EnumTypeExecution GetTypeExecution()
        {
            return EnumTypeExecution.Execution;
        }

        public void ModifierFormule(String formuleTexte)
        {
            // Replaces the editor text but keeps its current language.
            this.FormuleColorised.SetTexteFormule(formuleTexte, FormuleColorised.Langue);
        }

        public override UndoRedoBase CreerUndoRedoPourModification()
        {
            return _UndoRedoModification(FormuleColorised.Formule);
        }

        // The simple editor only modifies a formula that its caller holds, so creation undoes the same way.
        public override UndoRedoBase CreerUndoRedoPourCreation() => CreerUndoRedoPourModification();

        protected override Boolean OkCanExecute()
        {
            // Rules are verified first so that IsValide reflects the current text; the command is
            // enabled only when validation succeeds.
            this.Regles.Verifier();
            return this.IsValide().IsOperationReussie;
        }
        protected override void OkExecute()
        {
            // Applied before closing, so the window closes only after the change has been taken.
            Appliquer();
            WindowManager.CloseWindow(this, true, true);
        }
        public RetourAvecErreur<EnumChamp> GetTypeFormule()
        {
            // Identifiers in the text are translated to names before the interpreter infers the
            // formula's result type for the fixed execution type.
            String myFormule = MoteurTraductionChampFormule.TraduireIdentifiantEtNom(new TexteFormule(FormuleColorised.Formule, FormuleColorised.Langue), GenerateurIdentifiantChamp, EnumSensTraductionChamp.IdentifiantVersNom, _TableCorrespondanceOwner);
            EnumTypeExecution myTypeExecution = GetTypeExecution();
            return Interpreteur.GetTypeFormule(myFormule, Langue, _TableCorrespondanceOwner, GenerateurIdentifiantChamp, myTypeExecution);
        }
    }
}
