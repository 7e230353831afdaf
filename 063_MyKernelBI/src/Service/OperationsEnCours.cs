/*
 * Carries a message and a list of running tasks through data contract serialization under the
 * names RunningOperations, RunningTasks and Message, and exposes both read-only.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace MyKernel.BI.Service
{
    [DataContract(Name = "RunningOperations", Namespace = "TelbeZa.DataContract")]
    public sealed class OperationsEnCours
    {
        [DataMember(Name = "RunningTasks")]
        private readonly List<TacheEnCours> listeTaches;

        [DataMember(Name = "Message")] private readonly string messageOperations;

        public OperationsEnCours(string message, List<TacheEnCours> tachesEnCours)
        {
            messageOperations = message;
            // The caller's list is kept by reference, so later changes the caller makes to it show
            // through TachesEnCours and the counts.
            listeTaches = tachesEnCours;
        }

        /// <summary>
        /// Aucune opération en cours
        /// </summary>
        public static readonly OperationsEnCours AucuneOperations =
            new OperationsEnCours(string.Empty, new List<TacheEnCours>());

        /// <summary>
        /// Une tache est en cours
        /// </summary>
        public bool IsOperationEnCours
        {
            // A null list, as from a constructor call with null, counts as no operation running.
            get { return listeTaches != null && listeTaches.Count > 0; }
        }

        /// <summary>
        /// Nombre d'opérations en cours
        /// </summary>
        public int NombreOperations
        {
            // A null list gives 0 instead of throwing.
            get { return listeTaches?.Count ?? 0; }
        }

        public string Message
        {
            get { return messageOperations; }
        }

        /// <summary>
        /// Liste des tâches en cours 
        /// </summary>
        public IReadOnlyList<TacheEnCours> TachesEnCours
        {
            // Returns null when the stored list is null.
            get { return listeTaches; }
        }
    }
}
