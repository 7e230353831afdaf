using System.Collections.Generic;

namespace MyKernel.RUI.VueModele
{
    /// <summary>
    /// Extension methods to check a whole set of rules at once.
    /// </summary>
    public static class RegleHelper
    {
        /// <summary>
        /// Vérifie toutes les règles une par une, si elles sont respectées ou non et met à jour le premier message
        /// </summary>
        public static void Verifier(this IEnumerable<RegleBase> collection)
        {
            // Runs sequentially on the caller's thread; an exception stops the remaining rules.
            foreach (var regle in collection)
            {
                regle.Verifier();
            }
        }
        /// <summary>
        /// Vérifie de façon asynchrone toutes les règles une par une, si elles sont respectées ou non et met à jour le premier message
        /// </summary>
        public static void VerifierAsync(this IEnumerable<RegleBase> collection)
        {
            // Each rule gets its own task, so the rules may finish in any order and this method
            // returns before they complete.
            foreach (var regle in collection)
            {
                regle.VerifierAsync();
            }
        }
    }
}
