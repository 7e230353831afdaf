/*
 * Extends the SMTP server undo step so that applying or reverting it also re-checks the SMTP
 * validity rule and marks the project as changed.
 */
using MyAdministrator.RUI.VueModele;

internal sealed class SmtpSettingsUndoRedo : ServeurSmtpUndoRedo
{
    private readonly ProgrammationVM _ProgrammationVM;
    private readonly ProjetAdministratorDC _ProjetAdministratorDC;

    public SmtpSettingsUndoRedo(ProgrammationVM programmationVM, SmtpServerEditor environnementDCProgression, ProjetAdministratorDC projetAdministratorDC) : base(environnementDCProgression, projetAdministratorDC.ObjetBinded)
    {
        _ProgrammationVM = programmationVM;
        _ProjetAdministratorDC = projetAdministratorDC;
    }

    protected override void InternalDo()
    {
        base.InternalDo();

        // The base change runs first so that the rule is checked against the new settings.
        _ProgrammationVM.RegleSMTPValide.Verifier();
        _ProjetAdministratorDC.ChangeProjet(true);
    }

    protected override void InternalUnDo()
    {
        base.InternalUnDo();

        _ProgrammationVM.RegleSMTPValide.Verifier();
        _ProjetAdministratorDC.ChangeProjet(true);
    }
}
