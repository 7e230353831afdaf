/*
 * Switches a join between active and inactive as an undoable step. The private constructor clones
 * the join twice. One clone keeps the old state; the other gets every additional filter activated
 * or, when deactivating, its type set to Simple and every filter deactivated. Do and undo pass the
 * matching clone and flag to AppliquerJointure.
 */
using System.Linq;
using MyData.RUI.VueModele;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.MyEnum;
using MyKernel.RUI.UndoRedo;

internal sealed partial class JointureTypeAction : UndoRedoBase
{
    private readonly ConstructionModeleVM _ConstructionModeleVM;
    private readonly bool _IsActif;
    private readonly JointureVM _JointureVM;
    private readonly Jointure _JointureOld;
    private readonly Jointure _JointureNew;

    private JointureTypeAction(ConstructionModeleVM constructionModeleVM, JointureVM jointureVM, bool isActif)
    {
        _ConstructionModeleVM = constructionModeleVM;
        _IsActif = isActif;
        _JointureVM = jointureVM;
        _JointureOld = Cloneur.Cloner(jointureVM.ObjetBinded);
        _JointureNew = Cloneur.Cloner(jointureVM.ObjetBinded);

        if (isActif)
        {
            // Only FiltresSupp items that are Filtre are changed; any other item is left as it is.
            foreach (var filtre in _JointureNew.FiltresSupp.Enumerer().OfType<Filtre>())
                filtre.IsActif = true;
        }
        else
        {
            _JointureNew.Type = EnumJointure.Simple;
            foreach (var filtre in _JointureNew.FiltresSupp.Enumerer().OfType<Filtre>())
                filtre.IsActif = false;
        }
    }

    protected override void InternalDo()
    {
        AppliquerJointure(_IsActif, _JointureNew);
    }

    protected override void InternalUnDo()
    {
        AppliquerJointure(!_IsActif, _JointureOld);
    }

    #region "IUndoRedo Interface"

    /// <summary>
    /// Always useful, even when the new clone already equals the old state.
    /// </summary>
    protected override bool InternalIsUtile()
    {
        return true;
    }

    public override string GetLibelle()
    {
        return string.Empty;
    }

    #endregion
}
