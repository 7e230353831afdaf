using System.Collections.Generic;

namespace MyKernel.BI.Execution.Classe
{
    public sealed partial class Enregistrement
    {
        /// <summary>
        /// Valeurs de l'enregistrement.
        /// </summary>
        public IReadOnlyList<object> Valeurs => table;

        /// <summary>
        /// Position d'un champ SQL ou tableur que le filtre where a lu (son seul appelant) : rien n'est effacé, la valeur lue
        /// reste, car le calcul utilise ces valeurs telles qu'elles sont dans l'enregistrement et ne les relit pas.
        /// </summary>
        internal void ReinitialiserRetour(int index)
        {
        }
    }
}
