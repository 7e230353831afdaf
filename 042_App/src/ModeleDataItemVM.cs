/*
 * An item view model for model data that adds one thing to the base item setup: a circular
 * reference rule built from itself, the project data and the global selector.
 */
using MyData.RUI.VueModele;
using MyData.RUI.VueModele.Interface;
using GalroVik.RUI.VueModele.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.RUI.UndoRedo;

internal sealed class ModeleDataItemVM : ItemModeleDataVM
{
    private readonly CircularReferenceRule _CircularReferenceRule;
    
    internal ModeleDataItemVM(Modele pModele, ProjetDataDC? pProjetDataDC, UndoRedoManager pUndoRedoManager, IDossierVM<Dossier> pDossierVM, ISelecteur? pSelecteurGlobal) : base(pModele, pProjetDataDC, pUndoRedoManager, pDossierVM, pSelecteurGlobal)
    {
        _CircularReferenceRule = new CircularReferenceRule(this, pProjetDataDC, pSelecteurGlobal);
    }
}
