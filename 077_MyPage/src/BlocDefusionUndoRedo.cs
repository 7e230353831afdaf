/*
 * Unmerges cells as soon as the object is constructed, by calling defusionnerBloc on each block in
 * the given arrangement. InternalDo and InternalUnDo do nothing. The label is singular or plural
 * depending on how many blocks were passed.
 */
using System.Collections.Generic;
using System.Linq;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;
using MyPage.RUI.VueModele;
using MyPage.RUI.VueModele.Interface;
using MyTranslation.FW;

internal sealed partial class BlocDefusionUndoRedo : UndoRedoBase
{
    private readonly bool m_isMulti;

    internal BlocDefusionUndoRedo(
        MyObservableBlocsCollection blocs,
        IEnumerable<BlocVM> blocsArrangement,
        SelecteurMultiple<IBlocVM> selecteurBlocs)
    {
        // The sequence is turned into a list once, so the count and the unmerge loop both use the
        // same items.
        var listeBlocs = blocsArrangement.ToList();
        // Two or more blocks select the plural label; a single block selects the singular one.
        m_isMulti = listeBlocs.Count > 1;
        listeBlocs.ForEach(bloc => defusionnerBloc(blocs, bloc, selecteurBlocs));
    }

    protected override void InternalDo()
    {
    }

    protected override void InternalUnDo()
    {
    }

    protected override bool InternalIsUtile() => true;

    public override string GetLibelle() => 
        m_isMulti ? Traduction.rs_DefusionPlusieursCellules : Traduction.rs_DefusionDUneCellule;
}
