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
        /// Efface le marqueur de doublon de cette position pour qu'il soit calculé de nouveau ; la valeur reste, car un
        /// champ SQL ou tableur (ceux que le filtre where réinitialise) n'est pas relu par le calcul.
        /// </summary>
        internal void ReinitialiserRetour(int index)
        {
            if (duplicatedFlags != null)
                SetDuplicatedState(index, (false, 0));
        }
    }
}
