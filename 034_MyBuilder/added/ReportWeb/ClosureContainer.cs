using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using MyBuilder.RUI.VueModele.Ribbon;
using MyKernel.RUI.VueModele;
using MyTableur.FW.FW.MyEnum;

/// <summary>
/// The chart types that the chart settings offer, family by family under the family's title, as a list that the
/// view cannot change.
/// </summary>
internal static class ClosureContainer
{
    /// <summary>
    /// Fills <paramref name="donnees"/> with one item per type (the relief variants only with <paramref name="avec3D"/>,
    /// the combined chart last with <paramref name="avecComboGraph"/>) and hands it back read-only.
    /// </summary>
    internal static IList CreerCollectionLectureSeule(List<ItemListeVM<EnumTypeGraphique>> donnees, bool avec3D, bool avecComboGraph)
    {
        donnees.AddRange(GalleryTypeGraphiqueHelper.Familles.SelectMany(f => f.Types(avec3D).Select(type => new ItemListeVM<EnumTypeGraphique>(type, type.ToString, null, f.Titre))));
        if (avecComboGraph)
            donnees.Add(new ItemListeVM<EnumTypeGraphique>(EnumTypeGraphique.ComboGraph, EnumTypeGraphique.ComboGraph.ToString, null, string.Empty));
        return new ReadOnlyCollection<ItemListeVM<EnumTypeGraphique>>(donnees);
    }
}
