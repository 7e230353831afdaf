using GalroVik.FW.Classe;
using MyAdministrator.RUI.VueModele;
using MyKernel.BI.Persistance.Classe;
using MyKernel.RUI.UndoRedo;
using MyTranslation.FW;

/// <summary>
/// Renames a programmation on the server and in the list; undo gives it back its former name the same way.
/// </summary>
internal sealed class RenommerProgrammationUndo : UndoRedoBase
{
    private readonly GestionProgrammationVM _gestionProgrammationVm;
    private readonly ProgrammationVM _programmationVm;
    private readonly PersistanceMySystemClientProgramation _persistance;
    private readonly string _ancienNom;
    private readonly string _nouveauNom;

    internal RenommerProgrammationUndo(GestionProgrammationVM gestionProgrammationVm, ProgrammationVM programmationVm, string nouveauNom, PersistanceMySystemClientProgramation persistance)
    {
        _gestionProgrammationVm = gestionProgrammationVm;
        _programmationVm = programmationVm;
        _persistance = persistance;
        _ancienNom = programmationVm.Nom;
        _nouveauNom = nouveauNom;
    }

    protected override void InternalDo() => Renommer(_ancienNom, _nouveauNom);

    protected override void InternalUnDo() => Renommer(_nouveauNom, _ancienNom);

    private void Renommer(string ancienNom, string nouveauNom)
    {
        var retour = _persistance.RenommerProgrammation(ancienNom, nouveauNom, _programmationVm.ObjetBinded.Identifiant);
        if (!retour.IsOperationReussie)
        {
            Prompt.ShowRetourAvecErreur(retour);
            return;
        }
        _programmationVm.Nom = nouveauNom;
        _programmationVm.IsInEdition = false;
        _gestionProgrammationVm.NotifyNombreProgrammationsChanged();
    }

    protected override bool InternalIsUtile() => _ancienNom != _nouveauNom;

    public override string GetLibelle() => Traduction.rs_Programmation;
}
