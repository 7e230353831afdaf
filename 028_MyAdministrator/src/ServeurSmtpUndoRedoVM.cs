using MyAdministrator.RUI.VueModele;
using MyKernel.RUI.UndoRedo;

/// <summary>
/// Éditeur du serveur SMTP du projet avec gestion de l'annulation
/// </summary>
internal sealed class ServeurSmtpUndoRedoVM : SmtpServerEditor
{
    private readonly ProgrammationVM programmation;
    private readonly ProjetAdministratorDC projet;

    /// <summary>
    /// Edits the project's SMTP server object directly, and undo and redo go through the given
    /// manager.
    /// </summary>
    public ServeurSmtpUndoRedoVM(ProgrammationVM programmation, ProjetAdministratorDC projet, UndoRedoManager undoRedoManager) : base(projet.ObjetBinded.ServeurSMTP, undoRedoManager)
    {
        this.programmation = programmation;
        this.projet = projet;
    }

    /// <summary>
    /// Each modification records an undo step that also carries the scheduling view-model and the
    /// project.
    /// </summary>
    public override UndoRedoBase CreerUndoRedoPourModification() => new SmtpSettingsUndoRedo(programmation, this, projet);

    /// <summary>
    /// The project's server is only ever edited, so a creation records the same step.
    /// </summary>
    public override UndoRedoBase CreerUndoRedoPourCreation() => CreerUndoRedoPourModification();
}
