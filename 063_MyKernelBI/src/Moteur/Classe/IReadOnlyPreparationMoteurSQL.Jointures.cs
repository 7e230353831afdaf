using System.Collections.Generic;
using MyKernel.BI.BI.Classe;

namespace MyKernel.BI.Moteur.Classe
{
    public partial interface IReadOnlyPreparationMoteurSQL
    {
        /// <summary>
        /// Les jointures entre les tables de la préparation (PreparationMoteurSQL les tient), que MoteurSQL écrit.
        /// </summary>
        IReadOnlyList<Jointure> Jointures { get; }
    }
}
