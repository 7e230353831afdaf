/*
 * Undo/redo step that moves a dashboard or dashboard folder to another group. The constructor
 * stores the target group and reads the item's current parent as the group to return to. Do and
 * UnDo both call AjouterDashboardSelonGroupeVMActuel, with the target group and the old group
 * respectively. The label says "folder" when the moved item is a DashboardGroupeVM and "dashboard"
 * otherwise.
 */
using VelmeRex.BI.Classe;
using VelmeRex.BI.Export;
using VelmeRex.BI.Helper;
using MyCore.FW.Helper;
using MyException.FW.Classe;
using GalroVik.RUI;
using GalroVik.RUI.Factory;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.UserInterface;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Regle;
using MyPage.RUI.VueModele;
using MyPage.RUI.VueModele.Interface;
using MyPage.RUI.VueModele.MyDashboardVM;
using MyPage.RUI.VueModele.VueReport;
using MyTranslation.FW;
using MyBuilder.Engine.MyEnum;

internal partial class MoveDashboardUndo : UndoRedoBase
{
    private readonly IDashboardBaseVM<DashboardBase> DashboardPrecedentVM;
    private readonly DashboardGroupeVM GroupeVM;
    private readonly ProjetPageDC _editeurDashboardDC;
    private readonly DashboardGroupeVM _ancienGroupe;

    public MoveDashboardUndo(IDashboardBaseVM<DashboardBase> dashboardVM,
        DashboardGroupeVM groupeVM, ProjetPageDC editeurDashboardDC)
    {
        DashboardPrecedentVM = dashboardVM;
        GroupeVM = groupeVM;
        _editeurDashboardDC = editeurDashboardDC;
        // The parent is read when the step is built, before any move. This is what lets UnDo send
        // the item back to where it was.
        _ancienGroupe = DashboardPrecedentVM.Parent;
    }

    protected override void InternalDo()
    {
        AjouterDashboardSelonGroupeVMActuel(GroupeVM);
    }

    protected override async void InternalUnDo()
    {
        AjouterDashboardSelonGroupeVMActuel(_ancienGroupe);
    }

    protected override bool InternalIsUtile()
    {
        return true;
    }

    public override string GetLibelle()
    {
        if (DashboardPrecedentVM is DashboardGroupeVM)
            return string.Format(Traduction.rs_DeplacerLeDossierX, DashboardPrecedentVM.Nom);
        return string.Format(Traduction.rs_DeplacerLeDashboardX, DashboardPrecedentVM.Nom);
    }
}
