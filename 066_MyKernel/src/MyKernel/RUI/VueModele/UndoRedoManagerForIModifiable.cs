using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele.Interface;
using System;
using System.Linq;

namespace MyKernel.RUI.VueModele
{
    /// <summary>
    /// Permet d'interagir avec une pile d'action undo redo, notamment l'ajout, la liste des actions undo, la liste des actions redo...
    /// Il est adapté pour des VMs modifiables (<see cref="UndoRedoIModifiable"/>).
    /// </summary>
    public class UndoRedoManagerForIModifiable : UndoRedoManager
    {
        /// <summary>
        /// La méthode de récupération de l'undoRedo adaptée
        /// </summary>
        private readonly Func<UndoRedoBase, UndoRedoIModifiable> _getUndoRedo;

        /// <summary>
        /// Constructeur principal de la classe.
        /// </summary>
        /// <param name="getUndoRedo">Méthode pour créer l'undo redo adapté</param>
        /// <param name="status">La StatusBar de l'application</param>
        public UndoRedoManagerForIModifiable(Func<UndoRedoBase, UndoRedoIModifiable> getUndoRedo) : this(getUndoRedo, null)
        {
        }

        public UndoRedoManagerForIModifiable(Func<UndoRedoBase, UndoRedoIModifiable> getUndoRedo, IStatusBar status) : base(status)
        {
            _getUndoRedo = getUndoRedo;
        }

        /// <summary>
        /// Ajoute une action undo et la fait en thread adéquat.
        /// Les deux actions doivent être 'UndoRedoIModifiable' pour que la fusion soit faite.
        /// <para>Lève les évènements 'Modifiable' si l'<paramref name="action"/> le nécessite.</para>
        /// </summary>
        /// <param name="action">Le 'UndoRedo' qui sera ajouté à la liste des actions undo</param>
        public override void AjouterEtDo(UndoRedoBase action)
        {
            AjouterEtDo(action, true);
        }

        /// <summary>
        /// Ajoute une action undo et la fait en thread adéquat.
        /// Les deux actions doivent être 'UndoRedoIModifiable' pour que la fusion soit faite.
        /// <para>Lève les évènements 'Modifiable' si l'<paramref name="action"/> le nécessite ET si <paramref name="isGererIModifiable"/> est à True.</para>
        /// </summary>
        /// <param name="action">Le 'UndoRedo' qui sera ajouté à la liste des actions undo</param>
        /// <param name="isGererIModifiable">Est-ce que les évènements 'Modifiable' sont gérés</param>
        public void AjouterEtDo(UndoRedoBase action, bool isGererIModifiable)
        {
            if (AnnulerList.Any())
            {
                // Only the most recent undo entry is considered for merging; older entries are
                // never merged.
                UndoRedoBase actionCurrent = AnnulerList.First().Valeur;
                // Both sides are unwrapped to their inner action so that wrapped and unwrapped
                // actions are compared on the same terms.
                UndoRedoBase actionCurrentF = (actionCurrent as UndoRedoIModifiable)?.GetUndoRedo() ?? actionCurrent;
                UndoRedoBase actionF = (action as UndoRedoIModifiable)?.GetUndoRedo() ?? action;
                if (actionCurrentF.IsFusionnable(actionF))
                {
                    // After merging, the existing entry is executed again instead of the new
                    // action, and nothing is pushed, so one undo reverts the whole merged series.
                    actionCurrentF.Fusionner(actionF);
                    actionCurrent.Do();
                    return;
                }
            }

            // An action already wrapped, or one whose Modifiable events are not handled, is pushed
            // as is; otherwise it is wrapped first so those events are raised.
            if (!isGererIModifiable || action is UndoRedoIModifiable)
            {
                base.AjouterEtDo(action);
                return;
            }

            base.AjouterEtDo(_getUndoRedo(action));
        }
    }
}
