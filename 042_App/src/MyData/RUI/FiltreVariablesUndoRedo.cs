/*
 * Undo/redo step that swaps a filter's variable selection, made of the Variable1 name list and the
 * Variable2 name. The constructor saves the filter's current values as defaults and reads the new
 * ones from the editor's two selectors, so it must be built before the filter is changed.
 * InternalDo and InternalUnDo write one snapshot or the other back into the same Variable1 list,
 * and InternalIsUtile compares the two snapshots.
 */
namespace MyData.RUI
{
    using System.Linq;

    using MyTranslation.FW;
    using MyData.RUI.VueModele;
    using MyKernel.RUI.UndoRedo;
    using MyKernel.RUI.VueModele;

    internal sealed class FiltreVariablesUndoRedo : UndoRedoBase
    {
        private readonly FiltreVM _FiltreVM;
        private readonly System.Collections.Generic.List<string> _ListeVariable1Default;
        private readonly string _indexListeVariable2Default;

        private readonly System.Collections.Generic.List<string> _ListeVariable1New;
        private readonly string _indexListeVariable2New;

        public FiltreVariablesUndoRedo(FiltreVM filtreVM, FiltreVariableVM filtreEditeurVM)
        {
            this._FiltreVM = filtreVM;

            // ToList makes a copy, so later edits to Variable1 leave the saved default intact; the
            // default stays null when Variable1 is null.
            this._ListeVariable1Default = this._FiltreVM.ObjetBinded.Variable1?.ToList();
            this._indexListeVariable2Default = this._FiltreVM.ObjetBinded.Variable2;

            this._ListeVariable1New = filtreEditeurVM.GetSelecteurListe1().SelectedItems.Select(v => v.Nom).ToList();
            // When nothing is selected in the second selector, the new value is an empty string
            // rather than null.
            this._indexListeVariable2New = filtreEditeurVM.GetSelecteurListe2().SelectedItem == null ? string.Empty : filtreEditeurVM.GetSelecteurListe2().SelectedItem.Nom;
        }

        protected override void InternalDo()
        {
            // Clears and refills the existing list instead of assigning a new one; when Variable1
            // is null, nothing is written for the first variable.
            this._FiltreVM.ObjetBinded.Variable1?.Clear();
            this._FiltreVM.ObjetBinded.Variable1?.AddRange(this._ListeVariable1New);
            this._FiltreVM.ObjetBinded.Variable2 = this._indexListeVariable2New;
        }

        protected override void InternalUnDo()
        {

            this._FiltreVM.ObjetBinded.Variable1?.Clear();
            // A null default leaves the list empty after the clear.
            if (this._ListeVariable1Default != null)
            {
                this._FiltreVM.ObjetBinded.Variable1?.AddRange(this._ListeVariable1Default);
            }
            this._FiltreVM.ObjetBinded.Variable2 = this._indexListeVariable2Default;
        }

        protected override bool InternalIsUtile()
        {
            // Any difference in the second variable counts as a change, including a null default
            // against an empty new value.
            if (this._indexListeVariable2Default != this._indexListeVariable2New)
            {
                return true;
            }

            // A null default list always counts as a change, even when the new list is empty.
            if (this._ListeVariable1Default == null || this._ListeVariable1Default.Count != this._ListeVariable1New.Count)
            {
                return true;
            }

            // Lists of equal length are compared item by item in order, so the same names in
            // another order, such as [a,b] then [b,a], still count as a change.
            for (int i = 0; i < this._ListeVariable1Default.Count; i++)
            {
                var old = this._ListeVariable1Default[i];
                var new_ = this._ListeVariable1New[i];
                if (old != new_)
                {
                    return true;
                }
            }

            return false;
        }

        public override string GetLibelle()
        {
            return string.Empty;
        }
    }
}
