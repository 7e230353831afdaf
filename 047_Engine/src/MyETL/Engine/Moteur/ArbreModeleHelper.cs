/*
 * Walks ArbreModele trees with an explicit stack instead of recursion. One method lazily yields
 * every node depth first, parents before children. The other two collect the distinct nodes
 * reachable from a set of roots while skipping an ignore set.
 */
namespace MyETL.Engine.Moteur;

public static partial class ArbreModeleHelper
{
    /// <summary>
    /// Pre-order traversal. For roots A (children B, C) and D, the yield order is A, B, C, D. A
    /// node reachable through two parents is yielded once per path.
    /// </summary>
    public static IEnumerable<ArbreModele> EnumererArbreModele( this IEnumerable<ArbreModele> arbre )
    {
        var stack = new Stack<IEnumerator<ArbreModele>>();
        stack.Push( arbre.GetEnumerator() );
        while( stack.Count > 0 )
        {
            var enumerator = stack.Pop();
            if( !enumerator.MoveNext() )
            {
                enumerator.Dispose();
                continue;
            }

            var current = enumerator.Current;
            // The parent enumerator goes back on the stack before the child one, so the next
            // sibling is resumed only after all children are done.
            stack.Push( enumerator );
            yield return current;
            stack.Push( current.ModelesEnfant.GetEnumerator() );
        }
    }

    /// <summary>
    /// Ignored nodes are neither collected nor descended into, whether they are roots or children.
    /// The result is a set, so no visiting order is kept.
    /// </summary>
    public static HashSet<ArbreModele> EnumererDistinctArbreModele( this HashSet<ArbreModele> elementsRacine
        , HashSet<ArbreModele>? elementsAIgnorer = null )
    {
        elementsAIgnorer ??= new HashSet<ArbreModele>();
        var stack = new Stack<ArbreModele>();
        var listeDistincte = new HashSet<ArbreModele>();

        foreach( var item in elementsRacine )
        {
            if( !elementsAIgnorer.Contains( item ) )
                stack.Push( item );
        }

        while( stack.Count > 0 )
        {
            var element = stack.Pop();
            // An already-visited node is not expanded again, so shared subtrees are walked once
            // and a cycle ends.
            if( !listeDistincte.Add( element ) )
                continue;
            foreach( var enfant in element.ModelesEnfant )
            {
                if( !elementsAIgnorer.Contains( enfant ) )
                    stack.Push( enfant );
            }
        }

        return listeDistincte;
    }
    
    /// <summary>
    /// Runs the same stack walk, duplicate check and ignore rules as EnumererDistinctArbreModele
    /// and returns a HashSet as well.
    /// </summary>
    public static HashSet<ArbreModele> EnumererDistinctArbreModeleOrdonned(this HashSet<ArbreModele> elementsRacine, HashSet<ArbreModele>? elementsAIgnorer = null )
    {
        elementsAIgnorer ??= new HashSet<ArbreModele>();
        var stack = new Stack<ArbreModele>();
        var listeDistincte = new HashSet<ArbreModele>();

        foreach( var item in elementsRacine )
        {
            if( !elementsAIgnorer.Contains( item ) )
                stack.Push( item );
        }

        while( stack.Count > 0 )
        {
            var element = stack.Pop();
            if( !listeDistincte.Add( element ) )
                continue;
            foreach( var enfant in element.ModelesEnfant )
            {
                if( !elementsAIgnorer.Contains( enfant ) )
                    stack.Push( enfant );
            }
        }

        return listeDistincte;
    }
}
