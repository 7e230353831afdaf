namespace MyBuilder.RUI.VueModele.Interface
{
    /// <summary>
    /// VueModele pour affecter une couleur à un champ normal (cellule ou lisitng) ou pour les élements d'un podium.
    /// </summary>
    public interface IFormatPodiumVM
    {
        /// <summary>
        /// Gives an undo/redo entry for a colour change, to be created before the change is
        /// applied.
        /// </summary>
        MyKernel.RUI.UndoRedo.UndoRedoBase CreerUndoRedoPourModification();
    }
}
