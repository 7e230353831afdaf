/*
 * Records the deletion of a programmation as an undoable action. Do removes the view model from
 * the manager's list and its bound object from the administrator project, then clears the
 * selection. When saving is requested, Do also deletes the stored copy through the persistence
 * object passed in. UnDo adds both objects back, selects the restored item and, when saving,
 * writes it again. Each direction ends by notifying that the programmation count changed.
 */
using MyAdministrator.RUI.VueModele;
using MyKernel.BI.Persistance.Classe;
using MyKernel.BI.Persistance.MyEnum;
using MyKernel.RUI.UndoRedo;
using System.Collections.Generic;

internal sealed class SuppressionProgrammationUndoRedo : UndoRedoBase
{
    #region Constructeur
    internal SuppressionProgrammationUndoRedo(ProgrammationVM programmationVm, GestionProgrammationVM gestionProgrammationVm,
        PersistanceMySystemClientProgramation persistanceMySystemClientProgramation, bool isSauvegarder)
    {
        _programmationVm = programmationVm;
        _gestionProgrammationVm = gestionProgrammationVm;
        _persistanceMySystemClientProgramation = persistanceMySystemClientProgramation;
        _isSauvegarder = isSauvegarder;
    }
    #endregion

    #region Membres

    private readonly ProgrammationVM _programmationVm;
    private readonly GestionProgrammationVM _gestionProgrammationVm;
    private readonly PersistanceMySystemClientProgramation _persistanceMySystemClientProgramation;
    private readonly bool _isSauvegarder;

    #endregion

    protected override void InternalDo()
    {
        _gestionProgrammationVm.Programmations.Remove(_programmationVm);
        // The selection is cleared rather than moved to a neighbour, and UnDo later reselects the
        // restored item.
        _gestionProgrammationVm.SelectedProgrammation = null;
        _gestionProgrammationVm.GetProjetAdministrateur().Programmations.Remove(_programmationVm.ObjetBinded);
        if (_isSauvegarder)
        {
            _persistanceMySystemClientProgramation.SupprimerProgrammation(_programmationVm.ObjetBinded);
        }
        _gestionProgrammationVm.NotifyNombreProgrammationsChanged();
    }
    protected override void InternalUnDo()
    {
        // The item is re-added with Add, not inserted at its former index.
        _gestionProgrammationVm.Programmations.Add(_programmationVm);
        _gestionProgrammationVm.SelectedProgrammation = _programmationVm;
        _gestionProgrammationVm.GetProjetAdministrateur().Programmations.Add(_programmationVm.ObjetBinded);
        if (_isSauvegarder)
        {
            // The restore writes with false as the second argument, whereas the addition action
            // passes true.
            _persistanceMySystemClientProgramation.EnregistrerProgrammation(_programmationVm.ObjetBinded, false, EnumTypeStockageFichier.Binaire);
        }
        _gestionProgrammationVm.NotifyNombreProgrammationsChanged();
    }
    protected override bool InternalIsUtile() => true;

    /// <summary>
    /// The undo label includes the programmation's name.
    /// </summary>
    public override string GetLibelle() => string.Format(MyTranslation.FW.Traduction.rs_SupprimerLaProgrammationX, _programmationVm.Nom);
}
