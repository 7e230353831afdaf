/*
 * Project selection manager for the Cyritia view model. CreerProjetDC builds a ProjetCyritiaDC for
 * each project, and FinaliserSelectionner takes that object back and makes it the current project
 * of the shared CyritiaDC. Selecting a project and changing the source both switch the display to
 * the main view.
 */
using MyKernel.BI.BI;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Localisation;
using MyKernel.BI.Localisation.MyLocale;
using MyKernel.BI.MyManager.Classe;
using MyKernel.BI.Service.Persistance.Interface;
using MyKernel.FW.Classe.MyLocale;
using MyKernel.RUI;
using MyKernel.RUI.UndoRedo;

sealed class ProjectSelectionManager : IxbeRix.RUI.VueModele.ManagerConfigurationDataFriendsBaseVM
{
    private readonly global::IxbeRix.RUI.VueModele.CyritiaDC _cyritiaDC;
    internal ProjectSelectionManager(ManagerProjetClient managerProjetClient, global::IxbeRix.RUI.VueModele.CyritiaDC cyritiaeDC, UndoRedoManager undoRedoManager) : base(managerProjetClient, undoRedoManager)
    {
        _cyritiaDC = cyritiaeDC;
    }

    protected override IAuthentificationPersistanceMySystemCallback CreerProjetDC(SourceProjetClient sourceProjet, MyKernel.BI.BI.Classe.Projet projet)
    {
        // The cast requires the project to be a ProjetData; any other Projet type throws
        // InvalidCastException.
        return new global::IxbeRix.RUI.VueModele.ProjetCyritiaDC(_cyritiaDC, (MyData.BI.Classe.ProjetData)projet, sourceProjet);
    }

    protected override MyException.FW.Interface.IRetourAvecErreur FinaliserSelectionner(IAuthentificationPersistanceMySystemCallback projet, SourceProjetClient sourceProjet)
    {
        // The callback must be a ProjetCyritiaDC, as built by CreerProjetDC. The selected project
        // is set before the calls below use it, and the view switches last.
        _cyritiaDC.SelectedProjet = (global::IxbeRix.RUI.VueModele.ProjetCyritiaDC)projet;
        _cyritiaDC.SelectedProjet.InitialiserCommunication();
        _cyritiaDC.MettreAJourInfosUserLogged(sourceProjet);
        _cyritiaDC.EtatVisualisation = MyKernel.RUI.VueModele.MyEnum.EnumEtatVisualisationGeneral.VuePrincipale;
        // Always reports success; a failure in the calls above surfaces as an exception rather
        // than as a returned error.
        return MyException.FW.Classe.RetourAvecErreur.OperationReussie;
    }

    protected override void OnSelectedSourceChanged()
    {
        // Changing the source also returns to the main view, without touching the selected
        // project.
        _cyritiaDC.EtatVisualisation = MyKernel.RUI.VueModele.MyEnum.EnumEtatVisualisationGeneral.VuePrincipale;
    }
}
