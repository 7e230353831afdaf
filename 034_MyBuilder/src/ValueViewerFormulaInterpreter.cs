/*
 * A formula interpreter for a value viewer. It only reads formulas: CreerUndoRedoPourCreation
 * throws, and execution is light. The first field list is turned off. The second list's values
 * command is enabled only when exactly one field is selected, and running it passes that field's
 * bound Champ to the action supplied to the constructor.
 */
using System;
using System.Linq;
using MyKernel.RUI.VueModele.Helper;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.Moteur.MyEnum;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Interface;
using MyKernel.RUI.UndoRedo;
using System.Collections.ObjectModel;

internal sealed class ValueViewerFormulaInterpreter : InterpreteurFormuleChampBaseDC
{
    #region Fields

    private readonly Action<Champ> _editerLeChampParametreAction;

    #endregion

    #region Constructors

    public ValueViewerFormulaInterpreter(Action<Champ> editerLeChampParametreAction, IProprieteChampCalculedVM<Champ> vm, IModeleSource iModeleSource, ElementsTableur elementsTableur, IReadOnlyTableCorrespondanceOwner readOnlyTableCorrespondanceOwner)
        : base(vm, true, true, iModeleSource, null, true, readOnlyTableCorrespondanceOwner, elementsTableur, false, true)
    {
        _editerLeChampParametreAction = editerLeChampParametreAction;

        // Both run after the base constructor and after the action is stored.
        AjouterTableCorrespondance();
        InitialiserZone();
    }

    #endregion

    #region Properties

    /// <summary>
    /// A null first field list goes together with VoirValeursChamps1CanExecute always returning
    /// false.
    /// </summary>
    public override ObservableCollection<SelectedChampBaseVM> Champs1 => null;

    #endregion

    protected override bool VoirValeursChamps1CanExecute()
    {
        return false;
    }

    protected override void VoirValeursChamps1Execute()
    {
    }

    protected override bool VoirValeursChamps2CanExecute()
    {
        // Exactly one selected field is required. For example, two selected fields give false.
        // Execute then takes the first selected field.
        return Champs2 is not null && Champs2.EnumererArbre().OfType<SelectedChampVM>().Count(x => x.IsSelected) == 1;
    }

    protected override void VoirValeursChamps2Execute()
    {
        var selectedVM = Champs2.EnumererArbre().OfType<SelectedChampVM>().First(x => x.IsSelected);

        _editerLeChampParametreAction(selectedVM.ObjetBinded);
    }

    /// <summary>
    /// The formula is only read here, never created.
    /// </summary>
    public override UndoRedoBase CreerUndoRedoPourCreation() => throw new NotSupportedException();

    /// <summary>
    /// The interpreter always asks for the Light execution type.
    /// </summary>
    protected override EnumTypeExecution GetTypeExecution()
    {
        return EnumTypeExecution.Light;
    }
}
