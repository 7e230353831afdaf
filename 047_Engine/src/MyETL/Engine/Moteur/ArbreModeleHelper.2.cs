using MyKernel.BI.BI.Interface;

namespace MyETL.Engine.Moteur;

public static partial class ArbreModeleHelper
{
    /// <summary>
    /// Depth-first walk over the trees; it yields a node once per path that reaches it, so shared
    /// nodes come out several times, and a cycle in ModelesEnfant would never end.
    /// </summary>
    public static IEnumerable<ArbreModele> EnumererDistinctArbreModele(HashSet<ArbreModele> termes)
    {
        var treeStack = new Stack<ArbreModele>(termes);
        while (treeStack.Count > 0)
        {
            var node = treeStack.Pop();
            // Lazy: nothing is walked until the caller enumerates.
            yield return node;
            foreach (var child in node.ModelesEnfant)
            {
                treeStack.Push(child);
            }
        }
    }
}
