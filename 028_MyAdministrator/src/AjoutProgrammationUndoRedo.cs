/*
 * Records the addition of a programmation as an undoable action. Do adds the view model to the
 * manager's list and its bound object to the administrator project. When saving is requested, Do
 * also selects the new item and writes it through the project's persistence. UnDo removes both
 * objects, restores the selection captured at construction and, when saving, deletes the stored
 * copy. Both directions end by notifying that the programmation count changed.
 */
using MyAdministrator.RUI.VueModele;
using MyKernel.BI.Persistance.MyEnum;
using MyKernel.RUI.UndoRedo;
using System.Collections.Generic;
using MyData.BI.Persistance.Classe;
using MyKernel.BI.Persistance.Classe;

internal sealed class AjoutProgrammationUndoRedo : UndoRedoBase
{
    #region Constructeur
    internal AjoutProgrammationUndoRedo(GestionProgrammationVM gestionProgrammationVm, ProgrammationVM programmationVm, bool isSauvegarder)
    {
        _gestionProgrammationVm = gestionProgrammationVm;
        _programmationVm = programmationVm;
        _isSauvegarder = isSauvegarder;
        // Captured here, before Do runs, so that UnDo can put back whatever was selected before
        // the addition, even null.
        _selected = _gestionProgrammationVm.SelectedProgrammation;
        programmationVm.IsInEdition = isSauvegarder;
    }
    #endregion


    #region Membres

    private readonly GestionProgrammationVM _gestionProgrammationVm;
    private readonly ProgrammationVM _programmationVm;
    private readonly bool _isSauvegarder;
    private readonly ProgrammationVM _selected;

    #endregion

    protected override void InternalDo()
    {
        _gestionProgrammationVm.Programmations.Add(_programmationVm);
        if (_isSauvegarder)
        {
            _gestionProgrammationVm.SelectedProgrammation = _programmationVm;
        }
        _gestionProgrammationVm.GetProjetAdministrateur().Programmations.Add(_programmationVm.ObjetBinded);

        // The persistence object is cast to the client programmation type, so any other
        // persistence type makes the cast throw InvalidCastException before anything is written.
        if (_isSauvegarder)
        {
            ((PersistanceMySystemClientProgramation)_gestionProgrammationVm.GetSourceProjet().PersistanceProjet.GetPersistance())
                .EnregistrerProgrammation(_programmationVm.ObjetBinded, true, EnumTypeStockageFichier.Binaire);
        }
        _gestionProgrammationVm.NotifyNombreProgrammationsChanged();
    }
    protected override void InternalUnDo()
    {
        _gestionProgrammationVm.Programmations.Remove(_programmationVm);
        // The selection is restored unconditionally, so it returns to the captured value even when
        // Do did not change it because saving was off.
        _gestionProgrammationVm.SelectedProgrammation = _selected;
        _gestionProgrammationVm.GetProjetAdministrateur().Programmations.Remove(_programmationVm.ObjetBinded);
        if (_isSauvegarder)
        {
            ((PersistanceMySystemClientProgramation)_gestionProgrammationVm.GetSourceProjet().PersistanceProjet.GetPersistance()).SupprimerProgrammation(_programmationVm.ObjetBinded);
        }
        _gestionProgrammationVm.NotifyNombreProgrammationsChanged();
    }

    protected override bool InternalIsUtile() => true;

    public override string GetLibelle() => MyTranslation.FW.Traduction.rs_AjoutUneProgrammation;
}
