/*
 * Lazily merges two sequences into one, the way a full outer join pairs rows, and hands each pair
 * to the IFusionneur to build a result. Both enumerators advance in step, driven by the
 * fusionneur's Compare at the given niveau. When an item has no partner, it is paired with a blank
 * item from CreerItemVierge for the missing side. Equal keys are matched only when both inputs are
 * ordered consistently with Compare.
 */
using MyKernel.BI.Moteur.Interface;
using System.Collections.Generic;

namespace MyKernel.Engine.Moteur
{
    public static class MoteurFusion
    {
        /// <summary>
        /// Nothing runs until the result is enumerated, and both enumerators are disposed when that
        /// enumeration ends or is abandoned.
        /// </summary>
        internal static IEnumerable<U> Fusionner<T, U>(IEnumerable<T> gauche, IEnumerable<T> droite, IFusionneur<T, U> fusionneur, int niveau) where T : class
        {
            using IEnumerator<T> enumerateurGauche = gauche.GetEnumerator();
            using IEnumerator<T> enumerateurDroite = droite.GetEnumerator();
            // Each flag is true once its side is exhausted, so empty inputs end the loop at once.
            bool finGauche = !enumerateurGauche.MoveNext();
            bool finDroite = !enumerateurDroite.MoveNext();
            while (true)
            {
                if (finGauche == true && finDroite == true)
                {
                    break;
                }
                T itemGauche;
                T itemDroite;
                if (finGauche == false)
                {
                    itemGauche = enumerateurGauche.Current;
                }
                else
                {
                    itemGauche = null;
                }
                if (finDroite == false)
                {
                    itemDroite = enumerateurDroite.Current;
                }
                else
                {
                    itemDroite = null;
                }
                // A missing left item means the right item is emitted alone, and only the right
                // side advances.
                if (itemGauche == null)
                {
                    yield return fusionneur.Construire(fusionneur.CreerItemVierge(niveau, isGauche: true), itemDroite);
                    finDroite = !enumerateurDroite.MoveNext();
                    continue;
                }
                if (itemDroite == null)
                {
                    yield return fusionneur.Construire(itemGauche, fusionneur.CreerItemVierge(niveau, isGauche: false));
                    finGauche = !enumerateurGauche.MoveNext();
                    continue;
                }
                // Example: left keys 1,3 and right keys 2,3 yield (1, blank), then (blank, 2),
                // then (3, 3).
                int comparaison = fusionneur.Compare(itemGauche, itemDroite, niveau, EnumFusionZalralin.GaucheEtDroite);
                if (comparaison == 0)
                {
                    // A match consumes one item from each side.
                    yield return fusionneur.Construire(itemGauche, itemDroite);
                    finGauche = !enumerateurGauche.MoveNext();
                    finDroite = !enumerateurDroite.MoveNext();
                }
                else if (comparaison < 0)
                {
                    yield return fusionneur.Construire(itemGauche, fusionneur.CreerItemVierge(niveau, isGauche: false));
                    finGauche = !enumerateurGauche.MoveNext();
                }
                else
                {
                    yield return fusionneur.Construire(fusionneur.CreerItemVierge(niveau, isGauche: true), itemDroite);
                    finDroite = !enumerateurDroite.MoveNext();
                }
            }
        }
    }
}
