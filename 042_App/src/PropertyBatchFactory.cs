/*
 * Builds copy-dictionary-value actions from paired lists of names and values, one action per name.
 * Both entry points construct a factory first and then read the names and values back from it, so
 * the lists the factory holds, not the arguments, decide which pairs become actions. The flag
 * helpers keep a small state: a change sets the changed flag and clears dirty, an error sets both
 * error and dirty, and dirty can also be set alone.
 */
using System.Collections.Generic;
using System.Linq;
using MyData.RUI.VueModele;
using MyData.RUI.VueModele.MyEnum;
using MyKernel.RUI.UndoRedo;

internal sealed partial class PropertyBatchFactory<T>
{
    private readonly List<string> _Names;
    private readonly List<T> _Values;
    private bool _HasError;
    private bool _HasChanged;
    private bool _IsDirty;

    internal static IEnumerable<UndoRedoBase> CreateBatch(List<string> names, EnumTypeModifictation modificationKind,
        List<T> values, ProjetDataDC projetData)
    {
        var factory = new PropertyBatchFactory<T>(names, values, modificationKind, projetData);
        // CreateBatch is an iterator: the factory is built and each action created only as the
        // result is enumerated, and values are matched to names by index.
        for (int index = 0; index < factory._Names.Count; index++)
        {
            yield return new CopierValeurDictionnaireAction<T>(factory._Names[index], modificationKind,
                                                               factory._Values[index], projetData);
        }
    }

    internal static UndoRedoBase CreateSingle(string name, EnumTypeModifictation modificationKind, T value,
        ProjetDataDC projetData)
    {
        var factory = new PropertyBatchFactory<T>(new List<string> { name }, new List<T> { value }, modificationKind,
                                                  projetData);
        // Returns null when the factory holds no name, so callers must check the result before
        // using it.
        if (factory._Names.Any())
        {
            return new CopierValeurDictionnaireAction<T>(factory._Names[0], modificationKind, factory._Values[0],
                                                         projetData);
        }
        return null;
    }

    private void OnChanged()
    {
        _HasChanged = true;
        _IsDirty = false;
    }

    private void OnError()
    {
        _HasError = true;
        _IsDirty = true;
    }

    private void OnDirty()
    {
        _IsDirty = true;
    }
}
