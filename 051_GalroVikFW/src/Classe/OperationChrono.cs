using System;

namespace GalroVik.FW.Classe
{
    /// <summary>
    /// Une opération chronométrée : son nom et sa durée (écrite au journal de diagnostic par la persistance dossier de
    /// MyKernel.BI au chargement d'un projet).
    /// </summary>
    public sealed class OperationChrono
    {
        public OperationChrono(string operation, TimeSpan duree)
        {
            Operation = operation;
            Duree = duree;
        }

        public string Operation { get; }

        public TimeSpan Duree { get; }
    }
}

namespace GalroVik.FW.Helper
{
    using GalroVik.FW.Classe;

    /// <summary>
    /// Messages du journal de diagnostic choisis selon ce qu'ils rapportent.
    /// </summary>
    public static class ChoixMessageLogHelper
    {
        /// <summary>
        /// « opération : durée en millisecondes ».
        /// </summary>
        public static string TempsChargement(OperationChrono operationChrono) =>
            string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0} : {1} ms", operationChrono.Operation, (long)operationChrono.Duree.TotalMilliseconds);
    }
}
