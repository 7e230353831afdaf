/*
 * Groups several actions into one history entry. It does no work itself: the base class runs the
 * sub-actions in order on Do and in reverse on UnDo. An optional check runs after a successful Do
 * and after each UnDo.
 */
using MyKernel.RUI.UndoRedo;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MyKernel.RUI.UndoRedo
{
    public class UndoRedoComposite : UndoRedoBase
    {
        private readonly String? _libelle;

        private readonly Action? _verificationEnPost;

        public UndoRedoComposite(IEnumerable<UndoRedoBase>? undoredos = null, String? libelle = null, Action? verificationEnPost = null)
        {
            if (undoredos != null)
            {
                foreach (UndoRedoBase undoRedoBase in undoredos)
                {
                    // AddSousAction sets this composite as each child's parent, so rules added to
                    // a child are forwarded here.
                    this.AddSousAction(undoRedoBase);
                }
            }

            _libelle = libelle;
            this._verificationEnPost = verificationEnPost;
        }

        protected override void InternalDo()
        {
        }

        protected override void InternalUnDo()
        {
        }

        protected override void InternalPostDo()
        {
            base.InternalPostDo();
            // Runs only once all sub-actions succeeded, because the base Do skips InternalPostDo
            // after an abort.
            _verificationEnPost?.Invoke();
        }

        protected override void InternalPostUnDo()
        {
            base.InternalPostUnDo();
            _verificationEnPost?.Invoke();
        }

        protected override Boolean InternalIsUtile()
        {
            // The composite itself never counts as useful, so IsUtile is true only when some
            // sub-action is useful.
            return false;
        }

        public override String GetLibelle()
        {
            if (_libelle == null)
            {
                // Without a given label, each sub-action's prefixed label is shown on its own
                // line.
                return String.Join(Environment.NewLine, SousActions.Select(e => e.GetLibelleAvecPrefixe()));
            }

            return _libelle;
        }

        public Boolean HasSousAction()
        {
            return SousActions.Any();
        }
    }
}
