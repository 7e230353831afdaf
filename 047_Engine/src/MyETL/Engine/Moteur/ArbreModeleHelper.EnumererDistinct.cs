using MyKernel.BI.BI.Interface;

namespace MyETL.Engine.Moteur;

public static partial class ArbreModeleHelper
{
    /// <summary>
    /// Depth-first walk over the trees; it yields each node once, even when several paths or a
    /// cycle in ModelesEnfant reach it.
    /// </summary>
    public static IEnumerable<ArbreModele> EnumererDistinctArbreModele(HashSet<ArbreModele> termes)
    {
        var treeStack = new Stack<ArbreModele>(termes);
        var visites = new HashSet<ArbreModele>();
        while (treeStack.Count > 0)
        {
            var node = treeStack.Pop();
            if (!visites.Add(node))
                continue;
            // Lazy: nothing is walked until the caller enumerates.
            yield return node;
            foreach (var child in node.ModelesEnfant)
            {
                treeStack.Push(child);
            }
        }
    }
}
