/*
 * Moves a programme in the programming list as an undoable action. Do moves the view-model
 * collection from j to i, and undo moves it from i back to j. Each step refreshes the view and
 * marks the model modified before it hands over to the base position logic.
 */
using MyAdministrator.RUI.VueModele;
using MyKernel.BI.BI.Interface;
using MyKernel.RUI.UndoRedo;
using static MyTranslation.FW.Traduction;

internal sealed class ProgrammeMoveUndoRedo : UndoRedoPosition<IProgrammable>
{
    #region Fields

    private readonly ProgrammationVM _vm;

    private readonly int i;

    private readonly int j;

    #endregion Fields

    #region Constructors

    /// <summary>
    /// The base class gets j before i, together with the bound programme list and the group's
    /// value.
    /// </summary>
    internal ProgrammeMoveUndoRedo(ProgrammationVM vm, NommableValeurArbreProgrammeVM groupe, int i, int j) : base(j, i, vm.ObjetBinded.Programmes, groupe.Valeur)
    {
        _vm = vm;
        this.i = i;
        this.j = j;
    }

    #endregion Constructors

    #region Methods

    protected override void InternalDo()
    {
        _vm.Programmes.Move(j, i);
        _vm.RafraichirVue();
        _vm.SetIsModified(true);
        base.InternalDo();
    }

    protected override void InternalUnDo()
    {
        _vm.Programmes.Move(i, j);
        _vm.RafraichirVue();
        _vm.SetIsModified(true);
        base.InternalUnDo();
    }

    public override string GetLibelle()
    {
        return rs_DeplacerProgrammes;
    }

    #endregion Methods
}
