/*
 * Applies the choices made in the join editing dialog to a join as one undoable step. The
 * constructor captures the join's warning-hiding flag before and after the change, along with the
 * project's index names at that moment. It then queues sub actions for the two fields' index
 * settings and for the property changes the dialog collected. InternalDo and InternalUnDo only set
 * the warning flag back and forth. Both post steps run EffectuerOperationsPostDoUnDo after the
 * base handling.
 */
using MyKernel.RUI.VueModele;
using System.Collections.Generic;
using System.Linq;
using MyData.RUI.VueModele;
using MyKernel.BI.BI.Classe;
using MyKernel.RUI.UndoRedo;
using MyTranslation.FW;
using MyKernel.BI.BI.MyEnum;

internal sealed partial class JointureIndexAction : UndoRedoBase
{
    private readonly JointureVM _JointureVM;
    private readonly ConstructionModeleVM _ConstructionModeleVM;
    private readonly List<string> _ListeIndexAvantAction;
    private readonly bool _IsMasquerAvertissementAvant;
    private readonly bool _IsMasquerAvertissementApresAction;

    public JointureIndexAction(JointureVM pJointureVM, JointureEditVM pJointureIndexationDialogVM,
                               ConstructionModeleVM pConstructionModeleVM)
    {
        _JointureVM = pJointureVM;
        _ConstructionModeleVM = pConstructionModeleVM;
        _IsMasquerAvertissementAvant = pJointureVM.ObjetBinded.IsMasquerAvertissement;
        _IsMasquerAvertissementApresAction = pJointureIndexationDialogVM.IsMasquerAvertissement;
        // The project's index names are copied to a list here, before any sub action has run.
        _ListeIndexAvantAction = _ConstructionModeleVM.ProjetDataDC.ObjetBinded.RecuperNomsIndexProjet().ToList();

        //Champ 1
        var lIsOldKey1 = (pJointureIndexationDialogVM.SelectedIndex1.Valeur == EnumIndexChamp.Index);
        var lIsOldKey2 = (pJointureIndexationDialogVM.SelectedIndex1.Valeur == EnumIndexChamp.ClePrimaire);

        AjouterActionsIndexChamp(_JointureVM.Champ1, lIsOldKey1, lIsOldKey2);

        //Champ 2
        var lIsOldKey3 = (pJointureIndexationDialogVM.SelectedIndex2.Valeur == EnumIndexChamp.Index);
        var lIsOldKey4 = (pJointureIndexationDialogVM.SelectedIndex2.Valeur == EnumIndexChamp.ClePrimaire);

        AjouterActionsIndexChamp(_JointureVM.Champ2, lIsOldKey3, lIsOldKey4);

        // The dialog's property changes are queued after the index steps. A null ChangerProp adds
        // none.
        if (pJointureIndexationDialogVM.ChangerProp != null)
        {
            foreach (var ligne in pJointureIndexationDialogVM.ChangerProp)
            {
                AddSousAction(ligne);
            }
        }
    }

    protected override void InternalDo()
    {
        _JointureVM.ObjetBinded.IsMasquerAvertissement = _IsMasquerAvertissementApresAction;
    }

    protected override void InternalPostDo()
    {
        base.InternalPostDo();

        EffectuerOperationsPostDoUnDo();
    }

    protected override void InternalUnDo()
    {
        _JointureVM.ObjetBinded.IsMasquerAvertissement = _IsMasquerAvertissementAvant;
    }

    protected override void InternalPostUnDo()
    {
        base.InternalPostUnDo();

        EffectuerOperationsPostDoUnDo();
    }

    protected override bool InternalIsUtile()
    {
        return true;
    }

    public override string GetLibelle()
    {
        return string.Format(Traduction.rs_IndexerLesChampsXetY, _JointureVM.Champ1.Nom, _JointureVM.Champ2.Nom);
    }

}
