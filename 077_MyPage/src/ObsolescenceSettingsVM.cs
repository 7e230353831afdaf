/*
 * View model for the obsolescence-popup preference. The constructor keeps the client project
 * manager and loads its properties from that manager's Preference. Creation and modification both
 * produce a PreferenceUndoAction bound to this view model and the manager.
 */
using MyCore.FW.Helper;
using MyKernel.BI.MyManager.Classe;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;

internal sealed partial class ObsolescenceSettingsVM : ProprieteVueModeleDCBase
{
    internal ObsolescenceSettingsVM(ManagerProjetClient managerProjetClient, UndoRedoManager undoRedoManager) : 
        base(false, undoRedoManager)
    {
        m_managerProjetClient = managerProjetClient;
        chargerProprietes(managerProjetClient.Preference);
    }
    
    public bool IsAfficherPopupObsolescence
    {
        get => m_isAfficherPopupObsolescence;
        set
        {
            // The value is stored without comparison, so each assignment raises a change.
            m_isAfficherPopupObsolescence = value;
            OnPropertyChanged(s_proprieteIsAfficherPopupObsolescence);
        }
    }

    /// <summary>
    /// Creation reuses the modification path, so both produce the same kind of action.
    /// </summary>
    public override UndoRedoBase CreerUndoRedoPourCreation() =>
        CreerUndoRedoPourModification();

    public override UndoRedoBase CreerUndoRedoPourModification() =>
        new PreferenceUndoAction(this, m_managerProjetClient);

    private readonly ManagerProjetClient m_managerProjetClient;
    private bool m_isAfficherPopupObsolescence;

    private static readonly string s_proprieteIsAfficherPopupObsolescence =
        ReflexionHelper<ObsolescenceSettingsVM>.GetNomMembreAvecAjout(o => o.IsAfficherPopupObsolescence);
}
