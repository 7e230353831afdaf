using System.Collections.Generic;
using MyData.RUI.VueModele;
using MyData.RUI.VueModele.MyEnum;

/// <summary>
/// Keeps the names that the project's dictionary holds, each with the value at its index: a copy action works on an
/// existing entry only.
/// </summary>
internal sealed partial class PropertyBatchFactory<T>
{
    private PropertyBatchFactory(List<string> names, List<T> values, EnumTypeModifictation modificationKind, ProjetDataDC projetData)
    {
        _Names = new List<string>();
        _Values = new List<T>();
        for (int index = 0; index < names.Count; index++)
        {
            if (projetData.ObjetBinded.Dictionnaire.Contains(names[index]))
            {
                _Names.Add(names[index]);
                _Values.Add(values[index]);
            }
        }
    }
}
