/*
 * Extension methods that build execution views of a Champ. ToChampFormule wraps it with its own
 * formula, aggregation and calculation, and ToEnumerableChampFormule does this lazily for a
 * sequence. ToFormuleExecution builds a FormuleExecution that also carries type and identifier.
 */
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Execution.Formule;
using MyKernel.BI.Execution.Interface;
using System.Collections.Generic;
namespace MyKernel.BI.Execution.Classe
{
    public static class ChampFormuleHelper
    {
        /// <summary>
        /// Deferred: nothing is wrapped until enumeration, and each enumeration creates new
        /// wrappers.
        /// </summary>
        public static IEnumerable<IFormuleExecutionBI<T>> ToEnumerableChampFormule<T>(this IEnumerable<T> enumerable) where T : Champ
        {
            foreach (var champ in enumerable)
            {
                yield return champ.ToChampFormule();
            }

        }

        public static IFormuleExecutionBI<T> ToChampFormule<T>(this T champ) where T : Champ
        {
            return new ChampFormuleExecutionBI<T>(champ, champ.FormuleTelbeZa, champ.Agregation, champ.Calcul);
        }
        public static IFormuleExecution ToFormuleExecution(this Champ champ)
        {
            return new FormuleExecution(champ.Calcul, champ.Type, champ.Agregation, champ.Identifiant, champ.FormuleTelbeZa);

        }

    }
}
