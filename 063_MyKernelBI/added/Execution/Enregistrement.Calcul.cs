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
        /// Efface la valeur calculée à cette position pour qu'elle soit calculée de nouveau.
        /// </summary>
        internal void ReinitialiserRetour(int index) => table[index] = null;
    }
}
