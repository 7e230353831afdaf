/*
 * Undoable action that flips a filter group's logical operator between And and Or. It then tells
 * every displayed filter in the group's tree to refresh its map properties.
 */
using System.Linq;
using MyKernel.BI.BI.MyEnum;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele.Interface;
using MyCore.FW.Helper;
using MyKernel.RUI.VueModele;

/// <summary>Classe <c>ToggleOperatorAction</c> Commande de chagement d'un groupe de filtre.</summary>
/// <remarks>Permet de basculer un groupe entre AND et OR.</remarks>
/// <param name="_groupeVM">Groupe de filtre source.</param>
internal sealed class ToggleOperatorAction : MyKernel.RUI.UndoRedo.UndoRedoBase
{
    private readonly MyKernel.RUI.VueModele.FiltreGroupeVM groupeVM;

    internal ToggleOperatorAction(MyKernel.RUI.VueModele.FiltreGroupeVM _groupeVM)
    {
        this.groupeVM = _groupeVM;
    }

    protected override void InternalDo()
    {
        // Any operator other than And becomes And.
        if (this.groupeVM.GetOperateur() == MyKernel.BI.BI.MyEnum.EnumOperateurLogique.And)
        {
            this.groupeVM.SetOperateur(MyKernel.BI.BI.MyEnum.EnumOperateurLogique.Or);
        }
        else
        {
            this.groupeVM.SetOperateur(MyKernel.BI.BI.MyEnum.EnumOperateurLogique.And);
        }

        // Every FiltreAfficheVM in ArbreAvecAffiche gets NotifyPropertyForMap after the switch;
        // OfType skips all other items.
        this.groupeVM.ArbreAvecAffiche.OfType<MyKernel.RUI.VueModele.FiltreAfficheVM>().ForEach(_filtreVM => _filtreVM.NotifyPropertyForMap());
    }

    protected override void InternalUnDo()
    {
        // Undo reruns the toggle: going from And to Or and back gives the starting operator.
        this.InternalDo();
    }

    protected override bool InternalIsUtile()
    {
        return true;
    }

    public override string GetLibelle()
    {
        return MyTranslation.FW.Traduction.rs_ChangerOperateurANDOR;
    }
}
