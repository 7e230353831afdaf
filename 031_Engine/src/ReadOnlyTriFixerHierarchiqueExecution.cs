using System.Collections.Generic;
using System.Linq;
using MyBuilder.Engine.Classe;
using MyBuilder.Engine.Interface;
using GalroVik.FW.Interface;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;

/// <summary>
/// Holds the settings of one calculated sort column, read once from its element.
/// </summary>
internal sealed class ChampTriDescriptor(IMyIndex<IChampTriAvecCalcul> x)
{
#if AUTRE_VERSION_REPORT
    private readonly bool TriParConcat = ((IReadOnlyChampTriHierarchique)x.Element).TypeTri == EnumTri.Concaténation;
    private readonly bool Compteur = ((ICalculBI)x.Element).Calcul == EnumCalcul.Évaluer;
#endif
    private readonly EnumChamp type = ((IReadOnlyChampType)x.Element).Type;

    private readonly ITriSurIndicateur triSurIndicateur = x.Element.GetTriSurIndicateur();

    private readonly int indexColonne = x.Index;
}

internal sealed partial class HierarchyRowComparer : IComparer<object[]>
{
    private readonly ReadOnlyTriFixerHierarchiqueExecution ctxTrier;
    private IReadOnlyNoeudFixerExecution ctxTrieurEncours;
    private readonly int profondeurEnCours;
    private readonly Dictionary<IReadOnlyNoeudFixerExecution, Dictionary<object, int>> TriDynamiqueObjectRéférenceSansCalcul;
    private readonly IReadOnlyList<IMyIndex<IReadOnlyChampTriHierarchique>> TriPermut;

    public HierarchyRowComparer(ReadOnlyTriFixerHierarchiqueExecution ctxTrier, int profondeur, IReadOnlyList<IMyIndex<IReadOnlyChampTriHierarchique>> TriPermut)
    {
        this.ctxTrier = ctxTrier;
        ctxTrieurEncours = ctxTrier.GetSource();
        profondeurEnCours = profondeur;
        this.TriPermut = TriPermut;
        TriDynamiqueObjectRéférenceSansCalcul = new Dictionary<IReadOnlyNoeudFixerExecution, Dictionary<object, int>>();

        var dynamicTriPrecis = new Dictionary<object, int>();
        // Each node's children are ranked by their position. Add throws if two children share a
        // name.
        var dynamicTriPrecisNameList = ctxTrier.GetEnfants.Select(c => c.Nom).ToList();
        for (var index = 0; index < dynamicTriPrecisNameList.Count; index++)
        {
            dynamicTriPrecis.Add(dynamicTriPrecisNameList[index], index);
        }

        // The root is stored as its own entry because the loop below covers only the flattened
        // nodes.
        TriDynamiqueObjectRéférenceSansCalcul.Add(ctxTrier.GetSource(), dynamicTriPrecis);

        foreach (var nœud in ctxTrier.GetFlattened())
        {
            dynamicTriPrecis = new Dictionary<object, int>();
            dynamicTriPrecisNameList = nœud.GetEnfants.Select(c => c.Nom).ToList();
            for (var index = 0; index < dynamicTriPrecisNameList.Count; index++)
            {
                dynamicTriPrecis.Add(dynamicTriPrecisNameList[index], index);
            }

            TriDynamiqueObjectRéférenceSansCalcul.Add(nœud, dynamicTriPrecis);
        }
    }

    public int Compare(object[]? x, object[]? y)
    {
        // Reset to the root on every call, because the previous comparison left the cursor at
        // whatever node it reached.
        ctxTrieurEncours = ctxTrier.GetSource();

        foreach (var item in GetTriPermut())
        {
            // A null cell becomes an empty string, so it compares as text instead of failing.
            var objetCompare = x[item.Index] == null ? string.Empty : x[item.Index]!.ToString();
            var objetComparé = y[item.Index] == null ? string.Empty : y[item.Index]!.ToString();

            var idxXEtY = Compare(objetCompare!, objetComparé!);

            if (idxXEtY != 0)
            {
                return idxXEtY;
            }

            // Descend only until the requested depth; the last level stays on its node for any
            // further fields.
            if (ctxTrieurEncours.Profondeur != profondeurEnCours - 1)
            {
                // Both values are equal here, so either one selects the child node by name for the
                // next sort field.
                var ctxTrieursTendance = ctxTrieurEncours.GetEnfants.GetByNomOrDefault(objetCompare!, c => c.Nom);

                if (ctxTrieursTendance == null)
                {
                    // With no child node matching the value, the rows count as equal, and the
                    // remaining sort fields are not compared.
                    return 0;
                }

                ctxTrieurEncours = ctxTrieursTendance;
            }

        }

        return 0;
    }
}
