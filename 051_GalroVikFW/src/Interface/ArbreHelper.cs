/*
 * Walks trees of composites, where each group enumerates as its children, and tests ancestry
 * through Parent links. Both EnumererArbre overloads go depth-first in pre-order by recursing into
 * each group, so every element comes before its descendants and siblings keep their list order.
 * EnumererArbrePerformant visits the same elements with one explicit stack instead of nested
 * iterators, which changes the order. A null list yields nothing.
 */
using System.Collections.Generic;
using System.Threading;

namespace GalroVik.FW.Interface
{
    public static class ArbreHelper
    {
        public static IEnumerable<C> EnumererArbre<C, G, L>(this IEnumerable<C> liste)
            where C : class, IMyComposite<C, G, L>
            where G : class, IMyGroupe<C, G, L>
            where L : class, IReadOnlyList<C>
        {
            if (liste != null)
            {
                foreach (var element in liste)
                {
                    yield return element;
                    if (element is G groupe)
                        foreach (var enfant in groupe.EnumererArbre<C, G, L>())
                            yield return enfant;
                }
            }
        }

        public static IEnumerable<C> EnumererArbre<C, G, L>(this IEnumerable<C> liste, CancellationToken? cancellationToken)
            where C : class, IMyComposite<C, G, L>
            where G : class, IMyGroupe<C, G, L>
            where L : class, IReadOnlyList<C>
        {
            if (liste != null)
            {
                foreach (var element in liste)
                {
                    cancellationToken?.ThrowIfCancellationRequested();
                    yield return element;
                    if (element is G groupe)
                        foreach (var enfant in groupe.EnumererArbre<C, G, L>())
                        {
                            cancellationToken?.ThrowIfCancellationRequested();
                            yield return enfant;
                        }
                }
            }
        }

        public static IEnumerable<C> EnumererArbrePerformant<C, G, L>(this IEnumerable<C> liste, CancellationToken? cancellationToken = null)
            where C : class, IMyComposite<C, G, L>
            where G : class, IMyGroupe<C, G, L>
            where L : class, IReadOnlyList<C>
        {
            if (liste != null)
            {
                // Stack(liste) pushes in list order, so the last element pops first. For example,
                // [A, B] with A holding [a1, a2] yields B, A, a2, a1.
                var stack = new Stack<C>(liste);

                while (stack.Count > 0)
                {
                    cancellationToken?.ThrowIfCancellationRequested();

                    var c = stack.Pop();
                    yield return c;

                    if (c is G g)
                    {
                        // Only the group's direct children are pushed; any group among them is
                        // expanded when popped.
                        foreach (var toPush in (IEnumerable<C>)g)
                            stack.Push(toPush);
                    }
                }
            }
        }

        public static bool IsAncestorOf(this IMyGroupe groupe, IMyComposite composite)
        {
            // The walk starts at the composite itself, so a group counts as its own ancestor; a
            // null composite gives false.
            for (var obj = composite; obj != null; obj = obj.Parent) if (ReferenceEquals(obj, groupe)) return true;
            return false;
        }
    }
}
